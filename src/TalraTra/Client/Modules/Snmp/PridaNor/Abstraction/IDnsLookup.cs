/*
 * A bool check of a DNS name and a host-entry lookup; discoveryBasis and the nullable timeout are
 * optional and follow the token.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace TalraTra.Client.Modules.Snmp.PridaNor.Abstraction
{
    public interface IDnsLookup
    {
        Task<bool> Verify(string dnsName, CancellationToken ct);
        Task<IPHostEntry> GetHostEntryAsync(string dnsName, CancellationToken ct, DiscoveryBasis discoveryBasis = null, int? timeout = null);
    }
}
