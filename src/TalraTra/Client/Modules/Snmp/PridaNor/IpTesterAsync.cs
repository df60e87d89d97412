using System.Net.NetworkInformation;
using System.Net.Sockets;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.Credentials;
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.IO.Definition.Address;

namespace TalraTra.Client.Modules.Snmp.PridaNor;

/// <summary>
/// The tests of one address: a ping (unless the configuration disables it), the allowed TCP
/// ports, then SNMP with each allowed protocol and each generic credential (discovery timeout and
/// retries) until one answers sysDescr or sysObjectID.
/// </summary>
public class IpTesterAsync : IIpTesterAsync
{
    private static readonly SnmpOid[] ProbeOids = SnmpOid.Factory.CreateList(new[] { "1.3.6.1.2.1.1.1.0", "1.3.6.1.2.1.1.2.0" }).ToArray();
    private static readonly string[] AllProtocols = { "V2C", "V1", "V3" };

    private readonly ISnmpLibService snmpLibService;
    private readonly ILogger<IpTesterAsync> logger;

    public IpTesterAsync(ISnmpLibService snmpLibService, ILogger<IpTesterAsync> logger = null)
    {
        this.snmpLibService = snmpLibService;
        this.logger = logger ?? new NullLogger<IpTesterAsync>();
    }

    public Task<IpTesterResult> RunAllTests(SnmpAddress ipAddress, DiscoveryBasis discoveryBasis, List<Credential> genericCredentials, CancellationToken ct)
        => RunAllTests(ipAddress, discoveryBasis.CustomerConfiguration, genericCredentials, ct);

    public async Task<IpTesterResult> RunAllTests(SnmpAddress ipAddress, CustomerConfiguration customerConfiguration, List<Credential> genericCredentials, CancellationToken ct)
    {
        var ip = ipAddress.ToStringValue();
        var settings = customerConfiguration.DiscoverySettings;
        var timeouts = customerConfiguration.TimeoutSettings;
        if (!settings.DisablePing && !await Ping(ipAddress, timeouts.Ping ?? 1000))
        {
            logger.LogDebug("No ping answer - ipaddress: {ip}", ip);
            return new IpTesterResult(ip, null, null, Array.Empty<int>());
        }

        var ports = await OpenPorts(ipAddress, settings.AllowedPorts ?? Array.Empty<int>(), timeouts.PortScan ?? 1000, ct);

        // Discovery reads with the discovery timeout and retries.
        var discoveryConfiguration = customerConfiguration with
        {
            TimeoutSettings = timeouts with { Get = timeouts.Discovery ?? timeouts.Get, GetRetryStrategy = timeouts.DiscoveryRetryStrategy }
        };
        var protocols = settings.AllowedSnmpProtocols is { Length: > 0 } allowed ? allowed : AllProtocols;
        foreach (var protocol in protocols)
        {
            foreach (var credential in genericCredentials ?? new List<Credential>())
            {
                if (ToProtocolSettings(protocol, credential) is not { } protocolSettings)
                {
                    continue;
                }

                var common = discoveryConfiguration.GetCommonParm(ip, protocolSettings);
                bool online;
                try
                {
                    online = await snmpLibService.IsPrinterOnline(new ISnmpLibService.IsPrinterOnlineParm(common, ProbeOids), ct);
                }
                catch (ArgumentException e)
                {
                    // A v3 credential naming an unknown protocol is not used; the next one is tried.
                    logger.LogError(e, "Credential not usable - ipaddress: {ip}, {protocol}", ip, protocolSettings.ErrorName);
                    continue;
                }

                if (online)
                {
                    logger.LogDebug("SNMP answer - ipaddress: {ip}, {protocol}", ip, protocolSettings.ErrorName);
                    return new IpTesterResult(ip, protocolSettings, credential, ports);
                }
            }
        }

        return new IpTesterResult(ip, null, null, ports);
    }

    /// <summary>
    /// The credential's settings for the protocol, null when it holds none for that version.
    /// </summary>
    private static IProtocolSettings? ToProtocolSettings(string protocol, Credential credential)
    {
        var isV3 = protocol.Trim().ToUpperInvariant() is "V3" or "3";
        if (isV3 ? string.IsNullOrEmpty(credential.CredentialsV3?.Username) : credential.CredentialsV2 == null)
        {
            return null;
        }

        var v3 = credential.CredentialsV3;
        return ProtocolSettings.Factory.Create(protocol, credential.CredentialsV2?.Community, v3?.AuthenticationPassword, v3?.AuthenticationProtocol,
            v3?.PrivacyPassword, v3?.PrivacyProtocol, v3?.Username, v3?.ContextName);
    }

    private async Task<bool> Ping(SnmpAddress ipAddress, int timeout)
    {
        try
        {
            using var ping = new Ping();
            return (await ping.SendPingAsync(ipAddress.Value, timeout)).Status == IPStatus.Success;
        }
        catch (PingException ex)
        {
            logger.LogWarning("Ping not possible, SNMP tried anyway - ipaddress: {ip}: {message}", ipAddress, ex.Message);
            return true;
        }
    }

    private static async Task<int[]> OpenPorts(SnmpAddress ipAddress, int[] ports, int timeout, CancellationToken ct)
    {
        var open = await Task.WhenAll(ports.Select(async port =>
        {
            using var client = new TcpClient(ipAddress.Value.AddressFamily);
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
            cts.CancelAfter(timeout);
            try
            {
                await client.ConnectAsync(ipAddress.Value, port, cts.Token);
                return port;
            }
            catch (Exception ex) when (ex is SocketException or OperationCanceledException && !ct.IsCancellationRequested)
            {
                return 0;
            }
        }));
        return open.Where(p => p != 0).ToArray();
    }
}
