/*
 * Exposes the accounting, usage and status request builders from DesignJetDefinition through
 * IDesignJetWithWakeup. Callers get per-host request factories without referring to the static
 * class, and no logic is added here.
 */
using System;
using System.Net.Http;
using TalraTra.HPLFP.Definition;
using TalraTra.HPLFP.Interfaces;

namespace TalraTra.HPLFP;

internal class DesignJetWithWakeup : IDesignJetWithWakeup
{
    public Func<LfpHost, HttpRequestMessage> Accounting(DateRange dateRange, HttpProtocol protocol)
        => DesignJetDefinition.AccountingMessage(dateRange, protocol);

    public Func<LfpHost, HttpRequestMessage> Usage(HttpProtocol protocol)
        => DesignJetDefinition.UsageMessage(protocol);

    public Func<LfpHost, HttpRequestMessage> Status(HttpProtocol protocol)
        => DesignJetDefinition.StatusMessage(protocol);
}
