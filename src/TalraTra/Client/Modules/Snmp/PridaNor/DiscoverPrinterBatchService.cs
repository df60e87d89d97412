using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Client.Modules.Snmp.PridaNor.Abstraction;
using TalraTra.Snmp.IO.Definition.Address;

namespace TalraTra.Client.Modules.Snmp.PridaNor;

/// <summary>
/// Probes the addresses in parallel, at most the configuration's degree of parallelism at a time;
/// an address whose probe fails is logged and the others go on.
/// </summary>
public class DiscoverPrinterBatchService : IDiscoverPrinterBatchService
{
    private readonly ILogger<DiscoverPrinterBatchService> logger;

    public DiscoverPrinterBatchService(ILogger<DiscoverPrinterBatchService> logger = null)
    {
        this.logger = logger ?? new NullLogger<DiscoverPrinterBatchService>();
    }

    public Task DiscoverPrinters(DiscoveryBasis discoveryBasis, IEnumerable<SnmpAddress> ipAddressRanges,
        Func<SnmpAddress, CancellationToken, Task<DiscoveryPrinter>> discoverPrinter, CancellationToken ct)
    {
        var options = new ParallelOptions { MaxDegreeOfParallelism = discoveryBasis.MaxDegreeOfParallelism, CancellationToken = ct };
        return Parallel.ForEachAsync(ipAddressRanges, options, async (address, token) =>
        {
            try
            {
                await discoverPrinter(address, token);
            }
            catch (Exception ex) when (!token.IsCancellationRequested)
            {
                logger.LogError(ex, "Discovery of {address} failed", address);
            }
        });
    }
}
