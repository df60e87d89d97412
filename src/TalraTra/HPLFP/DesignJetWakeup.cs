/*
 * Supplies the wake-up settings that an IWakeUp consumer reads: the body test and wake-up request
 * from DesignJetDefinition, a 2-second pause between checks and a 120-second overall limit.
 */
using System;
using TalraTra.HPLFP.Definition;
using TalraTra.HPLFP.Interfaces;
using System.Net.Http;

namespace TalraTra.HPLFP;

internal class DesignJetWakeup : IWakeUp
{
    public Func<string, bool> NeedWakeupBasedOnBody => DesignJetDefinition.NeedWakeup();

    public Func<LfpHost, HttpRequestMessage> CreateWakeupMessage(HttpProtocol protocol)
        => DesignJetDefinition.WakeUp(protocol); 

    public TimeSpan WaitBetweenWakeUpCheck => TimeSpan.FromSeconds(2);

    public TimeSpan TotalWaitOnWakeUp => TimeSpan.FromSeconds(120);
}
