/*
 * Builds the accounting date range to request, always ending at now.
 */
using System;
using TalraTra.HPLFP.Definition;
using TalraTra.HPLFP.Interfaces;

namespace TalraTra.HPLFP;

internal class AccountingDateRangeExtender : IAccountingDateRangeExtender
{
    private readonly DateOnly _FirstDate;

    public AccountingDateRangeExtender(DateOnly firstDate)
    {
        _FirstDate = firstDate;
    }

    public DateRange Extend(DateOnly? lastCollected, DateOnly now)
    {
        // With no earlier collection the range starts at the configured first date; otherwise it
        // starts one day before the last collected date, so day 10 gives a start of day 9.
        DateOnly start = lastCollected == null ? _FirstDate : lastCollected.Value.AddDays(-1);
        return new DateRange(start, now);
    }
}
