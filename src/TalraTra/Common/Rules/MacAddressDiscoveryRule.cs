/*
 * Settable rule data made of an Id, an OID search path, integer search values and a destination
 * OID.
 */
using TalraTra.Common.Rules.Definition;

namespace TalraTra.Common.Rules;

public class MacAddressDiscoveryRule : IMacAddressDiscoveryRule
{
    public MacAddressDiscoveryRule()
    {
        // The parameterless form starts with an empty value array, not null, and the string
        // properties stay null until set.
        OidToSearchValues = [];
    }

    public MacAddressDiscoveryRule(int Id, string OidToSearchPath, int[] OidToSearchValues, string OidToDestination)
    {
        this.Id = Id;
        this.OidToSearchPath = OidToSearchPath;
        this.OidToSearchValues = OidToSearchValues;
        this.OidToDestination = OidToDestination;
    }

    public int Id { get; set; }

    public string OidToSearchPath { get; set; }

    public int[] OidToSearchValues { get; set; }

    public string OidToDestination { get; set; }
}
