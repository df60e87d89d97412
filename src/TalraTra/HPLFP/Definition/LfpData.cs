/*
 * Bundles one collection's status, usage and accounting records; the Create factories return null
 * unless every part is present, while EMPTY gives a ready non-null placeholder.
 */
namespace TalraTra.HPLFP.Definition
{
    public sealed record LfpData(
        LfpStatus Status,
        LfpUsage Usage,
        HashSet<LfpAccounting> Accountings
        )
    {


        private static readonly HashSet<LfpAccounting> EMPTY_Accountings = [];

        public static readonly LfpData EMPTY = new LfpData(
            LfpStatus.EMPTY,
            LfpUsage.EMPTY,
            EMPTY_Accountings
        );

        public static LfpData? Create(
            LfpStatus status,
            LfpUsage usage)
        {
            // Delegates with an empty accounting collection, so the result is non-null only when
            // both status and usage are.
            return Create(status, usage, []);
        }


        public static LfpData? Create(
            LfpStatus? status,
            LfpUsage? usage,
            IEnumerable<LfpAccounting>? accountings
            )
        {
            // Copies the accountings into a new HashSet, so records with equal content and hash
            // collapse into one and later changes to the source leave this instance untouched.
            return (status != null && usage != null && accountings != null)
                ? new LfpData(status, usage, [.. accountings])
                : null;
        }
    }

}
