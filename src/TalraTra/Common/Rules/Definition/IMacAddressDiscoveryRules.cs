/*
 * Exposes MAC address rules in ascending Id order; the implementation shown sorts them on each
 * call.
 */
using System.Collections.Generic;

namespace TalraTra.Common.Rules.Definition;

public interface IMacAddressDiscoveryRules
{
    IEnumerable<IMacAddressDiscoveryRule> OrderById();
}
