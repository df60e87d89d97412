using TalraTra.HPLFP;
using TalraTra.HPLFP.Definition;

namespace TalraTra.Client.Tests;

public class HpLfpTests
{
    [Fact]
    public void Date_range_is_split_into_chunks_and_the_last_one_is_clamped()
    {
        var splitter = new DateRangeSplitter(daysPerRange: 4);

        var ranges = splitter.SplitDateRange(new DateRange(new DateOnly(2024, 1, 1), new DateOnly(2024, 1, 10))).ToList();

        Assert.Equal(
            [
                new DateRange(new DateOnly(2024, 1, 1), new DateOnly(2024, 1, 5)),
                new DateRange(new DateOnly(2024, 1, 5), new DateOnly(2024, 1, 9)),
                new DateRange(new DateOnly(2024, 1, 9), new DateOnly(2024, 1, 11)),
            ],
            ranges);
    }
}
