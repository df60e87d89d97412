/*
 * Identifies a printer's brand, model, serial number and system name from one set of SNMP results,
 * guided by brand discovery rules. FindPrinterByRules gets the MAC through the injected delegate
 * and picks a brand rule by that MAC, or else by a brand name found in the common rule's model
 * values. It confirms the brand through the rule's discovery OIDs. GetModel then reads and trims
 * the model string, and the model rule matched exactly or by wildcard names the OIDs for serial
 * number and system name.
 */
using System.Text.RegularExpressions;

using TalraTra.Common.Rules.Definition;
using TalraTra.Common.Services.Definition;

using SyriVik.Snmp;
using SyriVik.Snmp.Command;

namespace TalraTra.Common.Services
{
    /// <summary>
    /// Service class that use snmp data and rules to identify a printer.
    /// </summary>
    internal class FindPrinterByRuleService : IFindPrinterByRuleService
    {
        private readonly IBrandDiscoveryRules _BrandDiscoveryRules;
        private readonly Func<ISnmpCommandPerformer.ISnmpCommandsResult, MacAddress> _FindMac;
        /// <summary>
        /// Every SNMP lookup in this class reads from this one result object, and the MAC delegate
        /// receives it too.
        /// </summary>
        private readonly ISnmpCommandPerformer.ISnmpCommandsResult _SnmpCommandsResult;

        public FindPrinterByRuleService(
            IBrandDiscoveryRules brandDiscoveryRules,
            Func<ISnmpCommandPerformer.ISnmpCommandsResult, MacAddress> findMac,
            ISnmpCommandPerformer.ISnmpCommandsResult snmpCommandsResult)
        {
            _BrandDiscoveryRules = brandDiscoveryRules;
            _FindMac = findMac;
            _SnmpCommandsResult = snmpCommandsResult;
        }

        /// <summary>
        /// Reduces a raw Xerox model string to its name: "ColorQube 8570 v1.2" matches up to "v1",
        /// loses the "v1" and yields "ColorQube 8570". Without a version marker it cuts at the
        /// first ';', else the first ',', else the first '-', and otherwise returns the input
        /// unchanged.
        /// </summary>
        private static string GetXeroxModel(string modelRaw)
        {
            Regex findVersionPattern = new Regex(@"^.+(?<version>v[\.\d\s])", RegexOptions.IgnoreCase);

            var groups = findVersionPattern.Match(modelRaw).Groups;
            if (groups.Count > 1)
            {
                // Text after the version marker is outside the match, so it is dropped, and commas
                // and semicolons are stripped too.
                return groups[0].Value
                    .Replace(groups["version"].Value, "")
                    .Replace(",", "")
                    .Replace(";", "")
                    .Trim();
            }

            if (modelRaw.IndexOf(';') > -1)
            {
                return modelRaw.Substring(0, modelRaw.IndexOf(';')).Trim();
            }
            if (modelRaw.IndexOf(',') > -1)
            {
                return modelRaw.Substring(0, modelRaw.IndexOf(',')).Trim();
            }
            if (modelRaw.IndexOf('-') > -1)
            {
                return modelRaw.Substring(0, modelRaw.IndexOf('-')).Trim();
            }
            return modelRaw;
        }

        /// <summary>
        /// Builds a Printronix code from two values: the model gives the prefix P7X or P8X and the
        /// speed gives the suffix, so "P8000" with speed "1500 ipm" yields (true, "P8X15"). A model
        /// naming neither series returns false at once. A missing model leaves the prefix empty, so
        /// the speed alone still succeeds.
        /// </summary>
        private (bool, string) PrintronixTryGetModel()
        {
            string modelCode = string.Empty;
            string model = _SnmpCommandsResult.Get(Oid.Create("1.3.6.1.4.1.2699.1.2.1.2.1.1.3.0"))?.AsString();
            if (!string.IsNullOrEmpty(model))
            {
                if (model.ToUpper().Contains("P7000"))
                {
                    modelCode = "P7X";
                }
                else if (model.ToUpper().Contains("P8000"))
                {
                    modelCode = "P8X";
                }
                else
                {
                    return (false, modelCode);
                }
            }

            string speed = _SnmpCommandsResult.Get(Oid.Create("1.3.6.1.4.1.2699.1.2.1.2.1.1.2.0"))?.AsString();
            if (!string.IsNullOrEmpty(speed))
            {
                switch (speed)
                {
                    // The trailing space keeps values such as "5000" from matching here, while
                    // "500B" may appear anywhere in the text.
                    case string s when s.StartsWith("500 ") || s.Contains("500B"):
                        modelCode += "05";
                        return (true, modelCode);
                    case string s when s.StartsWith("1000"):
                        modelCode += "10";
                        return (true, modelCode);
                    case string s when s.StartsWith("1500"):
                        modelCode += "15";
                        return (true, modelCode);
                    case string s when s.StartsWith("2000"):
                        modelCode += "20";
                        return (true, modelCode);
                }
                // An unrecognised or missing speed returns false, so GetModel falls back to the
                // plain OID lookup.
                return (false, modelCode);
            }
            else
            {
                return (false, modelCode);
            }
        }

        /// <summary>
        /// Each entry is either a plain OID or "oid,filter". The first OID present in the results
        /// supplies the raw model, and that entry's filter, if any, trims it. The result is
        /// upper-cased and is empty when no OID is present.
        /// </summary>
        private string GetModel(string deviceBrand, IEnumerable<string> modelOids)
        {
            string deviceModelRaw = string.Empty;
            string deviceModelFilter = string.Empty;
            if (deviceBrand.Equals("PRINTRONIX", StringComparison.InvariantCultureIgnoreCase))
            {
                var result = PrintronixTryGetModel();
                if (result.Item1)
                {
                    return result.Item2?.ToUpper();
                }
            }
            foreach (string deviceModelOid in modelOids)
            {
                // Reset for each entry so that the filter applied belongs to the OID that actually
                // matched.
                deviceModelFilter = string.Empty;
                string deviceModelOidSearch;
                if (deviceModelOid.Contains(','))
                {
                    deviceModelFilter = deviceModelOid.Split(',')[1];
                    deviceModelOidSearch = deviceModelOid.Split(',')[0];
                }
                else
                {
                    deviceModelOidSearch = deviceModelOid;
                }
                var modelVariable = _SnmpCommandsResult.Get(Oid.Create(deviceModelOidSearch));
                if (modelVariable is not null)
                {
                    deviceModelRaw = modelVariable.AsString();
                    break;
                }
            }

            if (!string.IsNullOrEmpty(deviceModelRaw) && !string.IsNullOrEmpty(deviceModelFilter))
            {
                // Filters take the form "R-n" (drop n characters from the right), "L-n" (drop n
                // from the left), "D-pattern" (delete regex matches) or "XEROX". For "XEROX" the
                // split yields one element, so First and Last are both "XEROX". For example,
                // "LASER 5100X" with "R-1" becomes "LASER 5100".
                string[] deviceModelFilters = deviceModelFilter.Split('-');
                if (deviceModelFilters is not null && deviceModelFilters.Any())
                {
                    string filter = deviceModelFilters.Last();
                    switch (deviceModelFilters.First())
                    {
                        case "R":
                            deviceModelRaw = deviceModelRaw.Remove(deviceModelRaw.Length - Convert.ToInt32(filter), Convert.ToInt32(filter));
                            break;
                        case "L":
                            deviceModelRaw = deviceModelRaw.Remove(0, Convert.ToInt32(filter));
                            break;
                        case "D":
                            deviceModelRaw = Regex.Replace(deviceModelRaw, filter, string.Empty, RegexOptions.IgnoreCase).Trim();
                            break;
                        case "XEROX":
                            deviceModelRaw = GetXeroxModel(deviceModelRaw);
                            break;
                    }
                }
            }
            return deviceModelRaw?.ToUpper();
        }

        /// <summary>
        /// Returns null when no MAC is found, when no rule applies, or when none of the rule's
        /// discovery OIDs is present. Otherwise it returns a printer.
        /// </summary>
        public IFindPrinterByRuleService.IPrinter FindPrinterByRules()
        {
            MacAddress mac = _FindMac.Invoke(_SnmpCommandsResult);
            if (mac is null)
            {
                return null;
            }

            IBrandDiscoveryRule rule = _BrandDiscoveryRules.FindRuleForMac(mac);

            if (rule is null)
            {
                // The common rule's model OIDs are read one by one, and the text is searched for
                // known brand names. Longer names are tried first, so a name that contains a
                // shorter one wins. A match from a later OID replaces an earlier one.
                var knownRule = _BrandDiscoveryRules.FindCommon();
                if (knownRule is not null)
                {
                    foreach (var modelOid in knownRule.ModelOids)
                    {
                        string modelText = string.Empty;
                        // The empty brand skips the Printronix branch.
                        var foundModel = GetModel("", new List<string> { modelOid });
                        if (!string.IsNullOrEmpty(foundModel))
                        {
                            modelText = foundModel;
                        }
                        var matchedBrand = _BrandDiscoveryRules.All().OrderByDescending(b => b.Brand.Length).FirstOrDefault(rule => modelText.IndexOf(rule.Brand, StringComparison.InvariantCultureIgnoreCase) != -1);
                        if (matchedBrand is not null)
                        {
                            rule = matchedBrand;
                        }
                    }
                }
            }

            if (rule is null)
            {
                return null;
            }

            bool isCorrectPrinterBrand = false;
            // At least one of the rule's discovery OIDs must have a value in the results.
            foreach (string oidToCheck in rule.DiscoveryOids.ToList())
            {
                var brandOid = Oid.Create(oidToCheck);
                if (_SnmpCommandsResult.Get(brandOid) is not null)
                {
                    isCorrectPrinterBrand = true;
                    break;
                }
            }
            if (!isCorrectPrinterBrand)
            {
                return null;
            }

            string deviceModel = string.Empty;
            var deviceModelRaw = GetModel(rule.Brand, rule.ModelOids);

            if (!string.IsNullOrEmpty(deviceModelRaw))
            {
                deviceModel = deviceModelRaw;
            }

            string? serialNumber = null;
            string? systemName = null;

            // The match is case-insensitive, and an empty device model matches only a rule whose
            // model is also empty.
            ModelDiscoveryRule model = rule.ModelDiscoveryRules.FirstOrDefault(p => p.Model?.ToLower() == deviceModel.ToLower());

            if (model == default(ModelDiscoveryRule))
            {
                // Wildcard models are tried longest first and match by prefix once every '*' is
                // removed, so "P7X10" picks "P7X*" over "P*". A device model of exactly "*" takes
                // the longest wildcard.
                foreach (string wildcardModel in rule.ModelDiscoveryRules.Where(p => p.Model?.Contains("*") == true)
                                        .Select(p => p.Model)
                                        .OrderByDescending(p => p.Length))
                {
                    if (deviceModel == "*" || deviceModel.ToLower().StartsWith(wildcardModel.ToLower().Replace("*", "")))
                    {
                        model = rule.ModelDiscoveryRules.FirstOrDefault(p => p.Model?.ToLower() == wildcardModel.ToLower());
                        break;
                    }
                }
            }

            if (model != default(ModelDiscoveryRule))
            {
                // Empty OIDs are skipped, and a blank or "?" value passes the search on to the
                // next OID.
                foreach (string serialNumberSearchOid in model.SerialNumberOids.Where(p => p != string.Empty))
                {
                    var serial = _SnmpCommandsResult.Get(Oid.Create(serialNumberSearchOid));
                    if (serial is not null && AcceptableSerialNumber(serial.AsString()))
                    {
                        serialNumber = serial.AsString();
                        break;
                    }
                }

                // The system name takes the value of the first non-empty OID that has any value,
                // with no content check.
                foreach (var systemNameSearchOid in model.SystemNameOids.Where(p => p != string.Empty))
                {
                    var systemNameVariable = _SnmpCommandsResult.Get(Oid.Create(systemNameSearchOid));
                    if (systemNameVariable is not null)
                    {
                        systemName = systemNameVariable.AsString();
                        break;
                    }
                }
            }
            // Without a matching model rule, the serial number and system name stay unset, and the
            // serial falls back to the MAC value.
            return new Printer(rule.Brand, deviceModel, serialNumber ?? mac.Value, mac.Value, systemName);
        }

        private bool AcceptableSerialNumber(string serialNumber)
        {
            if (string.IsNullOrWhiteSpace(serialNumber) || serialNumber == "?")
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A simple data class that represents a printer and holds the data collected.
        /// </summary>
        /// <param name="Brand"></param>
        /// <param name="Model"></param>
        /// <param name="SerialNumber"></param>
        /// <param name="MacAddress"></param>
        private record Printer(string Brand, string Model, string? SerialNumber, string MacAddress, string? SystemName) : IFindPrinterByRuleService.IPrinter;
    }
}
