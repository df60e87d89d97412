
/*
 * Immutable records holding discovery rules: per-model serial-number and system-name OIDs,
 * per-brand override OIDs, and extended OID commands.
 */
namespace TalraTra.Common.Rules.Definition;

public record ModelDiscoveryRule(int Id, string Model, string[] SerialNumberOids,
                                 string[] SystemNameOids) : IModelDiscoveryRule;

public record ModelOverridesDiscoveryRule(string Brand, string[] DiscoveryOids) : IModelOverridesDiscoveryRule;

public record ExtendedDiscoveryRuleOidCommand(string Oid, string CommandType, string Rule);

public record ExtendedDiscoveryRules(ExtendedDiscoveryRuleOidCommand[] OidCommands)
{
    /// <summary>
    /// Creating it with no arguments gives an empty, non-null OidCommands array.
    /// </summary>
    public ExtendedDiscoveryRules() : this(System.Array.Empty<ExtendedDiscoveryRuleOidCommand>())
    {
    }
}
