using System.Net;
using System.Net.Sockets;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Client.Modules.Snmp.PridaNor.Abstraction;
using TalraTra.Snmp.IO.Definition.Address;

namespace TalraTra.Client.Modules.Snmp.PridaNor;

/// <summary>
/// Host name resolution bounded by a timeout: the given one, else the discovery timeout of the
/// basis, else 5 s.
/// </summary>
public class DnsLookup : IDnsLookup
{
    private const int DefaultTimeout = 5000;

    public async Task<bool> Verify(string dnsName, CancellationToken ct)
    {
        try
        {
            return (await GetHostEntryAsync(dnsName, ct)).AddressList.Length > 0;
        }
        catch (Exception ex) when (ex is SocketException or OperationCanceledException && !ct.IsCancellationRequested)
        {
            return false;
        }
    }

    public async Task<IPHostEntry> GetHostEntryAsync(string dnsName, CancellationToken ct, DiscoveryBasis discoveryBasis = null, int? timeout = null)
    {
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
        cts.CancelAfter(timeout ?? discoveryBasis?.Timeouts.Discovery ?? DefaultTimeout);
        return await Dns.GetHostEntryAsync(dnsName.Trim(), cts.Token);
    }
}

/// <summary>
/// Resolves the configuration's host names; a name that does not resolve is logged and left out.
/// </summary>
public class DnsLookupBatch : IDnsLookupBatch
{
    private readonly IDnsLookup dnsLookup;
    private readonly ILogger<DnsLookupBatch> logger;

    public DnsLookupBatch(IDnsLookup dnsLookup, ILogger<DnsLookupBatch> logger = null)
    {
        this.dnsLookup = dnsLookup;
        this.logger = logger ?? new NullLogger<DnsLookupBatch>();
    }

    public async Task<IEnumerable<SnmpAddress>> Lookup(IEnumerable<string> dnsNames, DiscoveryBasis discoveryBasis, CancellationToken ct)
    {
        var addresses = new List<SnmpAddress>();
        foreach (var dnsName in dnsNames)
        {
            try
            {
                var entry = await dnsLookup.GetHostEntryAsync(dnsName, ct, discoveryBasis);
                if (entry.AddressList.OrderBy(a => a.AddressFamily == AddressFamily.InterNetwork ? 0 : 1).FirstOrDefault() is { } address)
                {
                    addresses.Add(SnmpAddress.Create(address));
                }
            }
            catch (Exception ex) when (ex is SocketException or OperationCanceledException && !ct.IsCancellationRequested)
            {
                logger.LogWarning("Host name not resolved - hostname: {hostname}: {message}", dnsName, ex.Message);
            }
        }

        return addresses;
    }
}
