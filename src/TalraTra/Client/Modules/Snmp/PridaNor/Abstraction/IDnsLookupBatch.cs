/*
 * Resolves many DNS names under one DiscoveryBasis into SnmpAddress values, the same element type
 * IDiscoverPrinterBatchService takes as its address ranges.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.IO.Definition.Address;

namespace TalraTra.Client.Modules.Snmp.PridaNor.Abstraction;

/// <summary>
/// DnsLookupBatch
/// </summary>
public interface IDnsLookupBatch
{
    Task<IEnumerable<SnmpAddress>> Lookup(IEnumerable<string> dnsNames, DiscoveryBasis discoveryBasis, CancellationToken ct);
}
