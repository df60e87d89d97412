/*
 * Declares an override rule that pairs a brand name with its own discovery OIDs.
 */
namespace TalraTra.Common.Rules.Definition;

public interface IModelOverridesDiscoveryRule
{
    string Brand { get; }
    string[] DiscoveryOids { get; }
}
