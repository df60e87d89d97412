using Microsoft.Extensions.Logging;
using TalraTra.Client.Modules.Printers;
using TalraTra.Common.Services.Definition;

namespace TalraTra.Client.Modules.Snmp;

/// <summary>
/// One EmbeddedSnmpProxy per stored walk, with the agent's MAC-from-MIB service.
/// </summary>
public class EmbeddedSnmpProxyFactory : IEmbeddedSnmpProxyFactory
{
    private readonly ITryGetMacFromMibService tryGetMacFromMibService;

    public EmbeddedSnmpProxyFactory(ITryGetMacFromMibService tryGetMacFromMibService)
    {
        this.tryGetMacFromMibService = tryGetMacFromMibService;
    }

    public IEmbeddedSnmpProxy Create(IDictionary<string, string> embeddedWalk, IPrintersService printerService, ILogger<EmbeddedSnmpProxy> logger = null)
        => new EmbeddedSnmpProxy(embeddedWalk, printerService, tryGetMacFromMibService, logger);
}
