/*
 * Holds a pair of dates, and its Create factory never yields an End earlier than Start.
 */
namespace TalraTra.HPLFP.Definition
{
    public readonly record struct DateRange(DateOnly Start, DateOnly End)
    {
        public static DateRange Create(DateOnly start, DateOnly end)
        {
            // An end earlier than the start is replaced by the start, so the range collapses to
            // the single date Start.
            return new DateRange(start, end < start ? start : end);
        }
    }
}
