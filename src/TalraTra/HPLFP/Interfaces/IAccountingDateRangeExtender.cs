/*
 * Declares how a DateRange is built from an optional last-collected date and today.
 */
using TalraTra.HPLFP.Definition;
using System;

namespace TalraTra.HPLFP.Interfaces
{
    internal interface IAccountingDateRangeExtender
    {
        DateRange Extend(DateOnly? lastCollected, DateOnly now);
    }
}
