/*
 * Describes a wake-up policy: a body test meaning the device sleeps, a wake-up request factory,
 * and the poll interval and total time limit WakeUpHandler applies.
 */
using TalraTra.HPLFP.Definition;
using System;
using System.Net.Http;

namespace TalraTra.HPLFP.Interfaces
{
    internal interface IWakeUp
    {
        Func<string, bool> NeedWakeupBasedOnBody { get;}
        Func<LfpHost, HttpRequestMessage> CreateWakeupMessage(HttpProtocol protocol);
        TimeSpan WaitBetweenWakeUpCheck { get; }

        TimeSpan TotalWaitOnWakeUp { get; }
    }
}
