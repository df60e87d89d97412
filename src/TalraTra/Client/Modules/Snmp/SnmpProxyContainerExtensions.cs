using Microsoft.Extensions.DependencyInjection;
using TalraTra.Client.Modules.Snmp.PridaNor;
using TalraTra.Client.Modules.Snmp.PridaNor.Abstraction;

namespace TalraTra.Client.Modules.Snmp;

public static class SnmpProxyContainerExtensions
{
    /// <summary>
    /// The SNMP proxy and what discovery runs on; needs the SNMP library and the MAC-from-MIB service.
    /// </summary>
    public static void AddSnmpProxyComponents(this IServiceCollection services)
    {
        services.AddSingleton<ISnmpProxy, SnmpProxy>();
        services.AddSingleton<ISnmpOperationsService, SnmpOperationsService>();
        services.AddSingleton<IIpTesterAsync, IpTesterAsync>();
        services.AddSingleton<IDnsLookup, DnsLookup>();
        services.AddSingleton<IDnsLookupBatch, DnsLookupBatch>();
        services.AddSingleton<IDiscoverPrinterBatchService, DiscoverPrinterBatchService>();
    }
}
