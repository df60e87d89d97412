/*
 * Runs tests against one SnmpAddress with generic credentials, overloaded to take either a
 * DiscoveryBasis or a CustomerConfiguration; both overloads return the IpTesterResult that
 * ISnmpProxy.TryGetBrandAndModel accepts.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.IO.Definition.Address;
using TalraTra.Client.Modules.Credentials;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;

namespace TalraTra.Client.Modules.Snmp.PridaNor;


public interface IIpTesterAsync
{
    Task<IpTesterResult> RunAllTests(SnmpAddress ipAddress, DiscoveryBasis discoveryBasis, List<Credential> genericCredentials, CancellationToken ct);
    Task<IpTesterResult> RunAllTests(SnmpAddress ipAddress, CustomerConfiguration customerConfiguration, List<Credential> genericCredentials, CancellationToken ct);
}
