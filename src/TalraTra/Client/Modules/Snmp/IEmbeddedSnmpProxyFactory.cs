/*
 * Creates an IEmbeddedSnmpProxy from a walk map and a printers service; the logger is optional and
 * defaults to null.
 */
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using TalraTra.Client.Modules.Printers;

namespace TalraTra.Client.Modules.Snmp;

public interface IEmbeddedSnmpProxyFactory
{
    IEmbeddedSnmpProxy Create(IDictionary<string, string> embeddedWalk, IPrintersService printerService, ILogger<EmbeddedSnmpProxy> logger = null);
}
