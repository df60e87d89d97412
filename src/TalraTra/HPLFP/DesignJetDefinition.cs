/*
 * Builds the HTTP requests that read a large-format printer's embedded web pages: the accounting,
 * usage and status XML, plus a wake-up POST. Each builder returns a function of the host, so a new
 * HttpRequestMessage is created on every invocation. HttpClient does not accept the same message
 * instance twice. The protocol only switches the URL scheme; the host part comes from
 * LfpHost.Name.
 */
using System;
using System.Net.Http;
using Microsoft.Extensions.Logging;
using TalraTra.HPLFP.Definition;

namespace TalraTra.HPLFP;

internal class DesignJetDefinition
{
    private static string UrlPrefix(HttpProtocol protocol) 
        => protocol == HttpProtocol.Https ? "https" : "http";

    /// <summary>
    /// Day and month are padded to two digits and the year is written as is. Day 3 of month 7
    /// therefore starts "03/07/".
    /// </summary>
    private static string DateTimeToParameter(DateOnly dt)
        => string.Format("{0:D2}/{1:D2}/{2}", dt.Day, dt.Month, dt.Year);

    /// <summary>
    /// Both bounds of the range go into the query string in that day/month/year form.
    /// </summary>
    private static string OpenAccountingParm(DateRange dateRange)
        => string.Format("?startDate={0}&endDate={1}", DateTimeToParameter(dateRange.Start), DateTimeToParameter(dateRange.End));

    public static Func<LfpHost, HttpRequestMessage> AccountingMessage(DateRange dateRange, HttpProtocol protocol)
        => hostIP => new HttpRequestMessage
        {
            RequestUri = new Uri($"{UrlPrefix(protocol)}://{hostIP.Name}/hp/device/webAccess/open_accounting.xml{OpenAccountingParm(dateRange)}"),
            Method = HttpMethod.Get,
        };

    public static Func<LfpHost, HttpRequestMessage> UsageMessage(HttpProtocol protocol)
        => hostIP => new HttpRequestMessage
        {
            RequestUri = new Uri($"{UrlPrefix(protocol)}://{hostIP.Name}/hp/device/webAccess/open_usage.xml"),
            Method = HttpMethod.Get,
        };

    public static Func<LfpHost, HttpRequestMessage> StatusMessage(HttpProtocol protocol)
        => hostIP => new HttpRequestMessage
        {
            RequestUri = new Uri($"{UrlPrefix(protocol)}://{hostIP.Name}/hp/device/webAccess/open_status.xml"),
            Method = HttpMethod.Get,
        };

    /// <summary>
    /// Wake-up is a POST to the device's wakeup page with a fixed form body.
    /// </summary>
    public static Func<LfpHost, HttpRequestMessage> WakeUp(HttpProtocol protocol)
        => hostIP => new HttpRequestMessage
        {
            RequestUri = new Uri($"{UrlPrefix(protocol)}://{hostIP.Name}/wakeup.htm/config"),
            Method = HttpMethod.Post,
            Content = new StringContent("WakeUp=Wake+Up"),
        };

    /// <summary>
    /// A body that lacks the Current_Printer_Configuration element is taken to mean the device
    /// still needs waking.
    /// </summary>
    public static Func<string, bool> NeedWakeup()
        => body => ! body.Contains("<Current_Printer_Configuration>");
}
