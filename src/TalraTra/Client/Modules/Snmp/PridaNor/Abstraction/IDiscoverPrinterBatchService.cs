/*
 * Batch discovery taking SnmpAddress ranges and a per-address discoverPrinter delegate; it returns
 * a plain Task, so the delegate's DiscoveryPrinter results don't come back through this method.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.IO.Definition.Address;

namespace TalraTra.Client.Modules.Snmp.PridaNor.Abstraction
{
    public interface IDiscoverPrinterBatchService
    {
        Task DiscoverPrinters(
          DiscoveryBasis discoveryBasis,
          IEnumerable<SnmpAddress> ipAddressRanges,
          Func<SnmpAddress, CancellationToken, Task<DiscoveryPrinter>> discoverPrinter,
          CancellationToken ct
        );
    }
}
