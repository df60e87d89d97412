/*
 * Splits an inclusive date range into consecutive chunks of a fixed number of days. The chunks are
 * produced lazily with yield, and the last chunk is cut short to fit the range.
 */
using System;
using System.Collections.Generic;
using TalraTra.HPLFP.Definition;
using TalraTra.HPLFP.Interfaces;

namespace TalraTra.HPLFP;

internal class DateRangeSplitter : IDateRangeSplitter
{
    private readonly int _DaysPerRange;

    public DateRangeSplitter(int daysPerRange)
    {
        // Zero or a negative value is rejected, because the loop would then never advance.
        if (daysPerRange < 1) { throw new ArgumentOutOfRangeException(nameof(daysPerRange), "Must be greater that 0"); }
        _DaysPerRange = daysPerRange;
    }

    public IEnumerable<DateRange> SplitDateRange(DateRange dateRange)
    {
        var endDatePlusOne = dateRange.End.AddDays(1);
        // End is treated as inclusive. With Start on day 1, End on day 5 and 2 days per range, the
        // pairs passed to Create are (1,3), (3,5) and (5,6). A Start later than End yields
        // nothing.
        for(var i = dateRange.Start; i < endDatePlusOne; i = i.AddDays(_DaysPerRange))
        {
            var start = i;
            var checkEnd = i.AddDays(_DaysPerRange);
            if(checkEnd > endDatePlusOne)
            {
                checkEnd = endDatePlusOne;
            }
            yield return DateRange.Create(start, checkEnd);
        }
    }
}
