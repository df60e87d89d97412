/*
 * Supplies the current time in UTC rather than local time.
 */
using System;
using TalraTra.HPLFP.Interfaces;

namespace TalraTra.HPLFP;

public class CurrentTimeProvider : ITimeProvider
{
    public DateTime Now => DateTime.UtcNow;
}
