namespace TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;

/// <summary>
/// Where and how printers are discovered and read.
/// </summary>
public record DiscoverySettings(
    string[] IpRanges,
    string[] Hostnames,
    int SnmpAlternativePort,
    int[] AllowedPorts,
    string[] AllowedSnmpProtocols,
    string OidTableVersion,
    bool UseStandardWalk,
    bool UseBulkWalkV3,
    int BulkBatchSize,
    bool DisablePing,
    bool ActivateExclusions,
    bool ActivateOverrides,
    bool AllowUnicastAndBroadcast)
{
    public static DiscoverySettings EMPTY = new(Array.Empty<string>(), Array.Empty<string>(), 0, Array.Empty<int>(),
        Array.Empty<string>(), string.Empty, false, false, 0, false, false, false, false);
}
