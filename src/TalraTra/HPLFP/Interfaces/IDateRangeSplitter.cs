/*
 * Declares splitting one DateRange into a sequence of DateRange values.
 */
using TalraTra.HPLFP.Definition;
using System.Collections.Generic;

namespace TalraTra.HPLFP.Interfaces
{
    internal interface IDateRangeSplitter
    {
        IEnumerable<DateRange> SplitDateRange(DateRange dateRange);
    }
}
