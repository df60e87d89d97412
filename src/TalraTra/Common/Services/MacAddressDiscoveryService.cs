using TalraTra.Common.Rules.Definition;
using TalraTra.Common.Services.Definition;

using SyriVik.Snmp;
using SyriVik.Snmp.Command;

namespace TalraTra.Common.Services
{
    /// <summary>
    /// A service class to query the printer on snmp for a MAC Address using the rules.  
    /// </summary>
    internal class MacAddressDiscoveryService : IMacAddressDiscoveryService
    {
        /// <summary>
        /// Builds the snmp commands that are needed to complete a mac address request.
        /// </summary>
        /// <param name="macRule"></param>
        /// <returns></returns>
        public IEnumerable<ISnmpCommandPerformer.ISnmpCommand> GetSnmpCommands(IMacAddressDiscoveryRule macRule)
        {
            // The search path comes first so that it can be walked before the destination OIDs are
            // read.
            if (!string.IsNullOrWhiteSpace(macRule.OidToSearchPath))
            {
                yield return new SnmpCommand(Oid.Create(macRule.OidToSearchPath));
            }

            string? destination = macRule.OidToDestination;
            if (string.IsNullOrWhiteSpace(destination))
            {
                yield break;
            }

            // Several destinations are separated by ';' and each one becomes its own command.
            foreach (var dest in destination.Split(';'))
            {
                yield return new SnmpCommand(Oid.Create(dest));
            }
        }

        /// <summary>
        /// Builds the commands for a range of mac discovery rules.
        /// </summary>
        /// <param name="macAddressDiscoveryRules"></param>
        /// <returns></returns>
        public IEnumerable<ISnmpCommandPerformer.ISnmpCommand> GetSnmpCommands(IEnumerable<IMacAddressDiscoveryRule> macAddressDiscoveryRules)
        {
            return macAddressDiscoveryRules.SelectMany(GetSnmpCommands);
        }

        /// <summary>
        /// Evaluates the result of the snmp request for a given rule to see if a mac address is present.
        /// </summary>
        /// <param name="macRule"></param>
        /// <param name="snmpCommandsResult"></param>
        /// <returns></returns>
        public IEnumerable<MacAddress> GetMacAddressesForRule(IMacAddressDiscoveryRule macRule, ISnmpCommandPerformer.ISnmpCommandsResult snmpCommandsResult)
        {
            var oidSearchPath = Oid.Create(macRule.OidToSearchPath);
            var found = snmpCommandsResult.Walk(oidSearchPath);
            if (!found.Any())
            {
                yield break;
            }

            if (macRule.OidToSearchValues.Length > 0)
            {
                // Values that do not parse as integers count as 0, so 0 in the search values
                // matches them, and the sort below orders them as 0.
                List<ISnmpVariable> variables = found.Where(v => macRule.OidToSearchValues.Contains(v.AsString().TryGetIntOrDefault()))
                    .OrderBy(v => v.AsString().TryGetIntOrDefault())
                    .ToList();

                // The first walked entry is always tried as well, even when it is already in the
                // list or no value matched.
                variables.Add(found.First());

                foreach (var v in variables)
                {
                    // The destination is indexed by the last arc of the matched entry's OID; for
                    // example a match at "...2.5" reads "<destination>.5".
                    var destination = $"{macRule.OidToDestination}.{v.ToDottedString().Split('.').Last()}";

                    ISnmpVariable? variable = snmpCommandsResult.Get(Oid.Create(destination));

                    if (variable is not null && variable.IsMacAddress())
                    {
                        yield return variable.ToMacAddress();
                    }
                }
            }
            else if(macRule.OidToDestination is not null)
            {
                string[] destinations = macRule.OidToDestination.Split(';');
                foreach (var dest in destinations)
                {
                    IEnumerable<ISnmpVariable> walked = snmpCommandsResult.Walk(Oid.Create(dest));
                    foreach (var walkedVariable in walked)
                    {
                        if (walkedVariable.IsMacAddress())
                        {
                            yield return walkedVariable.ToMacAddress();
                        }
                    }
                }
            }
        }
    }
}
