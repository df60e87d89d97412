/*
 * Declares factories that, given a protocol and, for accounting, a date range, return functions
 * building accounting, usage and status requests for a host.
 */
using TalraTra.HPLFP.Definition;
using System;
using System.Net.Http;

namespace TalraTra.HPLFP.Interfaces
{
    internal interface IDesignJetWithWakeup
    {
        Func<LfpHost, HttpRequestMessage> Accounting(DateRange dateRange, HttpProtocol protocol);
        Func<LfpHost, HttpRequestMessage> Usage(HttpProtocol protocol);
        Func<LfpHost, HttpRequestMessage> Status(HttpProtocol protocol);
    }
}
