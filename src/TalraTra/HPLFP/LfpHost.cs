/*
 * Wraps a network endpoint and provides the host text used in request URLs.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;

namespace TalraTra.HPLFP;

internal class LfpHost
{
    public LfpHost(EndPoint endPoint)
    {
        EndPoint = endPoint;
    }

    private EndPoint EndPoint { get; }

    /// <summary>
    /// An IP endpoint gives its address text and a DNS endpoint gives its host name. The port is
    /// dropped in both cases, and any other endpoint type gives an empty string.
    /// </summary>
    public string Name =>
        EndPoint switch 
        {
            IPEndPoint p => p.Address.ToString(),
            DnsEndPoint p => p.Host,
            _ => string.Empty,
        };

    public override string ToString() => EndPoint.ToString() ?? string.Empty;
}
