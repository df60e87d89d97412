/*
 * Declares a MAC address rule: an Id used for ordering, an OID path with values to search, and a
 * destination OID.
 */
namespace TalraTra.Common.Rules.Definition;

public interface IMacAddressDiscoveryRule
{
    int Id { get; }

    string OidToSearchPath { get; }
    int[] OidToSearchValues { get; }

    string OidToDestination { get; }
}
