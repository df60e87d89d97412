/*
 * Works out a network device's brand, model, serial number, system name and stored printer record
 * by querying it over SNMP and matching the answers against configured discovery rules.
 * TryGetBrandAndModel is the main path. It first finds the stored printer by MAC, reading the MAC
 * from the MIB when the scan gave none. It then picks a brand rule from a customer override, the
 * MAC prefix or a probe of the shared "COMMON" rule, and reads the model, serial number and
 * extended fields with single-OID GETs. Two agent modes skip this chain and take fixed-brand
 * paths. All SNMP traffic goes through the injected snmpLibService; the GET and walk helpers are
 * also wrapped into a command performer so the MAC lookup service can query the same device.
 */
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;
using SyriVik.Snmp;
using SyriVik.Snmp.Command;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules;
using TalraTra.Client.Modules.Credentials;
using TalraTra.Client.Modules.Printers;
using TalraTra.Common.Rules;
using TalraTra.Common.Rules.Definition;
using TalraTra.Common.Services.Definition;
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.Definition.OperationResult;


#pragma warning disable CA2254
#pragma warning disable CA1509

namespace TalraTra.Client.Modules.Snmp
{
	/// <summary>
	/// Instance fields hold only the injected services and the logger; everything about a device
	/// arrives through each method's arguments.
	/// </summary>
	public abstract class SnmpProxyBase
	{
		private IPrintersService printerService;
		private readonly ITryGetMacFromMibService tryGetMacFromMibService;
		protected ISnmpLibService snmpLibService;
		private ILogger<SnmpProxyBase> logger;

		public SnmpProxyBase(ISnmpLibService snmpLibService, IPrintersService printerService, ITryGetMacFromMibService tryGetMacFromMibService, ILogger<SnmpProxyBase> logger = null)
		{
			this.snmpLibService = snmpLibService;
			// A missing logger is replaced by a NullLogger, so the many logging calls below need
			// no null checks.
			this.logger = logger ?? new Microsoft.Extensions.Logging.Abstractions.NullLogger<SnmpProxyBase>();
			this.printerService = printerService;
			this.tryGetMacFromMibService = tryGetMacFromMibService;
		}

		/// <summary>
		/// Tries each OID in order with a no-throw GET and returns the first non-null variable. An
		/// exception on one OID is logged and the loop moves on, so null comes back only after
		/// every OID has failed or returned nothing. Example: for [A, B, C], if A returns null, B
		/// throws and C answers, the result is C's value.
		/// </summary>
		public async Task<ISnmpVariable?> GetFirstOidThatReturnValueOrDefault(IEnumerable<SnmpOid> oids, ICommonParm common, CancellationToken ct)
		{
			logger.LogTrace("\tGetFirstOidThatReturnValue - " + common.AsLogMessage() + ", oid: " + string.Join(',', oids));
			foreach (var oid in oids)
			{
				try
				{
					logger.LogTrace($"\tGetFirstOidThatReturnValue (with discover credentials) - {common.AsLogMessage()}, oid: {oid}");
					if (await snmpLibService.GetOidValueNoThrow(oid, common, ct) is { } snmpVariable)
					{
						return snmpVariable;
					}
				}
				catch (Exception ex)
				{
					logger.LogError($"\tGetFirstOidThatReturnValue (with discover credentials) - {common.AsLogMessage()}, oid: {oid}, -> Exception: {ex.Message}");
				}
			}

			return default;
		}

		/// <summary>
		/// A null OID, as TryCreate gives when it produces no OID, yields an empty list without any
		/// network call.
		/// </summary>
		private async Task<IList<ISnmpVariable>> TrySnmpWalk(SnmpOid? discoveryOid, ICommonParm common, SnmpWalkOptions walkOptions, CancellationToken ct)
		{
			if (!discoveryOid.HasValue) { return Array.Empty<ISnmpVariable>(); }
			logger.LogTrace("\tTrySnmpWalk - " + common.AsLogMessage() + ", oid: " + string.Join(',', new[] { discoveryOid }));
			return await this.snmpLibService.WalkOidValueNoThrow(discoveryOid.Value, common, walkOptions, ct).ConfigureAwait(false);
		}

		/// <summary>
		/// Goes through GetFirstOidThatReturnValueOrDefault so that exceptions are logged and
		/// turned into null, the same as a missing value.
		/// </summary>
		private async Task<ISnmpVariable?> TrySnmpGet(SnmpOid? discoveryOid, ICommonParm common, CancellationToken ct)
		{
			if (!discoveryOid.HasValue) { return null; }
			return await GetFirstOidThatReturnValueOrDefault(new List<SnmpOid>() { discoveryOid.Value }, common, ct).ConfigureAwait(false);
		}

		public Task<bool> IsPrinterOnlineAsync(ICommonParm common, IEnumerable<SnmpOid> oids, CancellationToken ct)
		{
			return this.snmpLibService.IsPrinterOnline(new ISnmpLibService.IsPrinterOnlineParm(common, oids), ct);
		}

		/// <summary>
		/// For each OID it tries a GET first, and walks the same OID as a subtree only when the
		/// result is not IGetResultOk, yielding every walked variable. A failed walk is skipped
		/// silently, so an OID that answers neither request yields nothing.
		/// [EnumeratorCancellation] lets a token given through WithCancellation reach ct.
		/// </summary>
		protected async IAsyncEnumerable<ISnmpVariable> GetOrWalk(
			ICommonParm common,
			SnmpWalkOptions walkOptions,
			IEnumerable<SnmpOid> oids,
			[EnumeratorCancellation] CancellationToken ct)
		{
			foreach (var oid in oids)
			{
				logger.LogTrace($"\tSnmpGet  - {common.AsLogMessage()}, oid: {oid}");
				var oidGetResult = await snmpLibService.Get(new ISnmpLibService.GetParm(common, oid), ct).ConfigureAwait(false);
				if (oidGetResult is IGetResultOk ok)
				{
					yield return ok.Variable;
					// Stops an OID that already answered the GET from also being walked.
					continue;
				}

				// oid not found. perform walk
				logger.LogTrace("\tOid not found - Try walk");
				var walkResult = await snmpLibService.Walk(new ISnmpLibService.WalkParm(common, oid, walkOptions), ct).ConfigureAwait(false);
				if (walkResult is not IWalkResultOk walkOk)
				{
					continue;
				}

				foreach (var variable in walkOk.Variables)
				{
					yield return variable;
				}
			}
		}

		/// <summary>
		/// Returns null when there are no rules. The filter accepts a MAC only if it starts with
		/// one of the MacAddresses prefixes of any brand rule; only the prefix is upper-cased
		/// before the comparison.
		/// </summary>
		public async Task<MacAddress?> TryGetMacFromMib(Printers.Printer printer, CustomerConfiguration customerConfiguration, DiscoveryRulesConfiguration discoveryRules, CancellationToken ct)
		{
			if (discoveryRules == null)
			{
				return null;
			}

			bool FilterFunction(MacAddress deviceMac)
			{
				return discoveryRules.BrandDiscoveryRules.Any(x => x.MacAddresses.Any(y => deviceMac.Value.StartsWith(y.ToUpper())));
			}
			// Connection parameters come from the printer's stored IP and protocol, not from a
			// scan result.
			var common = customerConfiguration.GetCommonParm(printer.Environment.Ip, printer.Protocol());
			return await tryGetMacFromMibService.TryGetMacFromMibAsync(discoveryRules.MacAddressDiscoveryRules, FilterFunction, CreateCommandPerformer(common, customerConfiguration.GetWalkOptions()), ct).ConfigureAwait(false);
		}

		/// <summary>
		/// Both lookups start before either is awaited, so the two GET sequences run at the same
		/// time. Reading .Result after WhenAll does not block because both tasks have finished.
		/// </summary>
		private async Task<(string?, string?)> GetByExtendedDiscoveryRules(BrandDiscoveryRule brandRule, ICommonParm common, CancellationToken ct)
		{
			var productNumberTask = TryGetByExtendedDiscoveryRulesOrDefault(brandRule.ProductNumberDiscoveryRules, common, ct);
			var specificModelTask = TryGetByExtendedDiscoveryRulesOrDefault(brandRule.SpecificModelDiscoveryRules, common, ct);

			await Task.WhenAll(productNumberTask, specificModelTask);

			return (productNumberTask.Result, specificModelTask.Result);

		}

		/// <summary>
		/// Returns null when there are no rules or no commands. Only commands with CommandType
		/// "GET" and Rule "ReadValue" are used; all other commands are ignored.
		/// </summary>
		private async Task<string?> TryGetByExtendedDiscoveryRulesOrDefault(ExtendedDiscoveryRules? rules, ICommonParm common, CancellationToken ct)
		{
			if (rules == null || rules.OidCommands.Length == 0)
			{
				return null;
			}

			var oids = rules.OidCommands.Where(x => x.CommandType == "GET" && x.Rule == "ReadValue").Select(x => x.Oid);
			var snmpValue = await GetFirstOidThatReturnValueOrDefault(SnmpOid.Factory.CreateList(oids), common, ct);
			// The value is read as a plain string, without the hex conversion used for the model,
			// serial number and system name.
			return snmpValue != null ? snmpValue.AsString() : default;

		}

		/// <summary>
		/// The brand rule is chosen in this order: customer override, then MAC prefix, then the
		/// "COMMON" model probe. CheckOverridesDiscoveryRules may then replace it. The model and
		/// everything after it are read only when one of the brand's DiscoveryOids answers.
		/// </summary>
		public async Task<BrandAndModel> TryGetBrandAndModel(IpTesterResult device, DiscoveryRulesConfiguration discoveryRules, CustomerConfiguration customerConfiguration, CustomerOverride[] overrides, CancellationToken ct)
		{
			// The agent mode strings are compared exactly, so case matters. A matching mode
			// bypasses the whole rule chain.
			if (customerConfiguration.LocalAgentMode == "OBERON USB")
			{
				return await this.DiscoveryOberonUsb(device, discoveryRules, customerConfiguration, ct).ConfigureAwait(false);
			}
			else if (customerConfiguration.LocalAgentMode == "KODAK ALARIS")
			{
				return await this.DiscoveryKodakAlaris(device, discoveryRules, customerConfiguration, ct).ConfigureAwait(false);
			}

			// These defaults reach the result whenever a step fails. For example, with no brand
			// rule the result has brand "" and model "MODEL NOT FOUND".
			var deviceModel = "MODEL NOT FOUND";
			var deviceSerialNumber = string.Empty;
			var deviceBrand = string.Empty;
			var deviceSystemName = string.Empty;
			string? deviceProductNumber = null;
			string? deviceSpecificModel = null;
			var customerId = customerConfiguration.CustomerId;
			var detectionOids = new List<string>();
			// Passed to the lookup below so it can take the stored printer's credential when it
			// has none.
			var deviceCredential = new CredentialRef();
			// Must run before the override and MAC-prefix checks, because it can write a MAC read
			// from the MIB into device.MacAddress, and those checks read that field.
			var localPrinter = await GetLocalPrinterByGettingDeviceMacAddress(device, discoveryRules, customerConfiguration, deviceCredential, ct).ConfigureAwait(false);
			BrandDiscoveryRule? brandRule = null;
			CustomerOverride? overrideRule = null;

			// Overrides apply only when the customer has enabled them and a MAC is known. An entry
			// can match on either the device's MAC or its IP.
			if (overrides != null && customerConfiguration.DiscoverySettings.ActivateOverrides && !string.IsNullOrEmpty(device.MacAddress))
			{
				overrideRule = overrides.ToList().FirstOrDefault(o => o.MacAddressOrIpAddress == device.MacAddress || o.MacAddressOrIpAddress == device.IpAddress);

				if (overrideRule != null)
				{
					// The rule's Brand is upper-cased but the override's Brand is used as is, so
					// an override brand matches only if written in upper case. If no rule matches,
					// brandRule stays null and the MAC-prefix lookup still runs.
					brandRule = discoveryRules.BrandDiscoveryRules?.FirstOrDefault(m => m.Brand.ToUpper() == overrideRule.Brand);
					logger.LogDebug($"Brand Overrided - customerid: {customerId}, ipaddress: {device.IpAddress}, macaddress: {device.MacAddress}, brand: {overrideRule.Brand}");
				}
			}

			if (!string.IsNullOrEmpty(device.MacAddress) && brandRule == null)
			{
				brandRule = GetBrandByMacAddress(device.MacAddress, discoveryRules);
			}

			var common = customerConfiguration.GetCommonParm(device.IpAddress, device.ProtocolSettings);

			if (brandRule == null)
			{
				// Last resort: reads the model through the "COMMON" rule's OIDs and looks for a
				// brand name inside it.
				brandRule = await GetBrandRuleByCommon(discoveryRules, customerConfiguration.ContentType, common, ct).ConfigureAwait(false);
			}

			if (brandRule == null)
			{
				logger.LogWarning($"Unable to find a valid Brand - customerid: {customerId}, ipaddress: {device.IpAddress}, macaddress: {device.MacAddress}");
			}
			else
			{
				// May swap in another brand's rule when one of the current rule's override OIDs
				// answers.
				brandRule = await CheckOverridesDiscoveryRules(brandRule, discoveryRules, customerConfiguration.GetWalkOptions(), common, ct).ConfigureAwait(false);
				deviceBrand = brandRule.Brand;
				// If none of the DiscoveryOids answers, the brand name is kept but the model,
				// serial number and detection OIDs stay at their defaults.
				if (await this.GetFirstOidThatReturnValueOrDefault(SnmpOid.Factory.CreateList(brandRule.DiscoveryOids), common, ct).ConfigureAwait(false) is { } snmpVariable)
				{
					detectionOids.AddRange(brandRule.DiscoveryOids);
					string model = string.Empty;
					// A model from the override wins over the SNMP read, and no model OID is
					// queried.
					if (overrideRule != null && !string.IsNullOrEmpty(overrideRule.Model))
					{
						model = overrideRule.Model;
						logger.LogDebug($"Model Overrided - customerid: {customerId}, ipaddress: {device.IpAddress}, macaddress: {device.MacAddress}, brand: {overrideRule.Brand}, model: {overrideRule.Model}");

					}
					else
					{
						model = await this.GetModel(deviceBrand, customerConfiguration.ContentType, brandRule.ModelOids, common, ct).ConfigureAwait(false);
					};
					// GetModel gives an empty string when no model OID answered; in that case
					// "MODEL NOT FOUND" is kept.
					if (!string.IsNullOrEmpty(model))
					{
						deviceModel = model;
					}

					deviceModel = StringHelper.RemoveStartingAndEndingQuotes(deviceModel);
					// An exact case-insensitive match is tried first. After that, wildcard
					// patterns are tried longest first so the more specific one wins, and every
					// '*' is removed so a pattern works as a prefix. Example: with "ABC*" and
					// "ABC12*" and model "ABC1234", "ABC12*" (length 6) is tried before "ABC*"
					// (length 4) and matches the prefix "abc12". A model of exactly "*" takes the
					// first pattern tried.
					var modelRule = brandRule.ModelDiscoveryRules.FirstOrDefault(p => p.Model?.ToLower() == deviceModel.ToLower());
					if (modelRule == null)
					{
						foreach (var wildcardModel in brandRule.ModelDiscoveryRules.Where(p => p.Model?.Contains("*") == true).Select(p => p.Model).OrderByDescending(p => p.Length))
						{
							if ((deviceModel == "*") || deviceModel.ToLower().StartsWith(wildcardModel.ToLower().Replace("*", "")))
							{
								// Looks the rule up again by the pattern text, because the loop
								// above iterates over the pattern strings rather than the rules.
								modelRule = brandRule.ModelDiscoveryRules.FirstOrDefault(p => p.Model?.ToLower() == wildcardModel.ToLower());
								break;
							}
						}
					}
					// Without a model rule, the serial number, system name, product number and
					// specific model all stay at their defaults.
					if (modelRule != null)
					{
						foreach (var serialNumberOid in SnmpOid.Factory.CreateList(modelRule.SerialNumberOids))
						{
							if (await this.TrySnmpGet(serialNumberOid, common, ct).ConfigureAwait(false) is { } snmpVar)
							{
								// Serial number and system name use the same HP-specific hex
								// conversion as the model, so the same brand sees consistent
								// decoding. A blank value moves on to the next OID.
								deviceSerialNumber = SnmpHelpers.ConvertFromHexToString(snmpVar, deviceBrand.ToUpper() == "HP", customerConfiguration.ContentType);
								if (!string.IsNullOrWhiteSpace(deviceSerialNumber)) { break; }
							}
						}
						// If every OID returned a blank value, deviceSerialNumber holds the last
						// blank conversion when it reaches this point.
						deviceSerialNumber = StringHelper.RemoveStartingAndEndingQuotes(deviceSerialNumber);
						deviceSerialNumber = StringHelper.GetSerialNumberOrMacAddress(deviceSerialNumber, device.MacAddress);

						foreach (var systemNameOid in SnmpOid.Factory.CreateList(modelRule.SystemNameOids))
						{
							// Unlike the serial number loop, the first OID that answers wins here
							// even if its value is blank.
							if (await TrySnmpGet(systemNameOid, common, ct) is { } snmpVar)
							{
								deviceSystemName = SnmpHelpers.ConvertFromHexToString(snmpVar, deviceBrand.ToUpper() == "HP", customerConfiguration.ContentType);
								break;
							}
						}

						deviceSystemName = StringHelper.RemoveStartingAndEndingQuotes(deviceSystemName);
						(deviceProductNumber, deviceSpecificModel) = await GetByExtendedDiscoveryRules(brandRule, common, ct);
					}


					logger.LogInformation($"Printer found - customerid: {customerId}, ipaddress {device.IpAddress}, macaddress: {device.MacAddress}, brand: {deviceBrand}, model: {deviceModel}, serialNumber: {deviceSerialNumber}, systemName: {deviceSystemName}");
				}
				else
				{
					logger.LogWarning($"Unable to find a valid discovery Oid - customerid: {customerId}, ipaddress {device.IpAddress}, macaddress {device.MacAddress}, brand: {deviceBrand}");
				}
			}

			// The credential comes from device.Credential. WakeUpOids is null when no brand rule
			// was found.
			return new BrandAndModel
				(
					deviceBrand,
					deviceModel,
					deviceSerialNumber,
					device.Credential,
					localPrinter,
					detectionOids.ToArray(),
					brandRule?.WakeUpOids.ToArray(),
					deviceSystemName,
					deviceProductNumber,
					deviceSpecificModel
				);
		}

		/// <summary>
		/// Fixed-brand path: the rule whose upper-cased Brand equals the two constants joined by a
		/// hyphen. On success, the device MAC goes in the serial number position. On failure, the
		/// brand, model, credential and wake-up OIDs are null.
		/// </summary>
		private async Task<BrandAndModel> DiscoveryOberonUsb(IpTesterResult device, DiscoveryRulesConfiguration discoveryRules, CustomerConfiguration customerConfiguration, CancellationToken ct)
		{
			const string deviceModel = "OBERON USB";
			const string deviceBrand = "SERVICE AGENT";
			var customerId = customerConfiguration.CustomerId;
			var detectionOids = new List<string>();
			var deviceCredential = new CredentialRef();
			var localPrinter = await GetLocalPrinterByGettingDeviceMacAddress(device, discoveryRules, customerConfiguration, deviceCredential, ct);

			var brandRule = discoveryRules.BrandDiscoveryRules.FirstOrDefault(m => m.Brand.ToUpper() == deviceBrand + "-" + deviceModel);

			if (brandRule == null)
			{
				logger.LogWarning($"Unable to find a valid Brand - customerid: {customerId}, ipaddress: {device.IpAddress}, macaddress: {device.MacAddress}");
			}
			else
			{
				var common = customerConfiguration.GetCommonParm(device.IpAddress, device.ProtocolSettings);
				if (await this.GetFirstOidThatReturnValueOrDefault(SnmpOid.Factory.CreateList(brandRule.DiscoveryOids), common, ct) is { } snmpVariable)
				{
					detectionOids.AddRange(brandRule.DiscoveryOids);

					logger.LogInformation($"Printer found - customerid: {customerId}, ipaddress {device.IpAddress}, brand: {deviceBrand}, model: {deviceModel}");

					return new BrandAndModel
						(
							deviceBrand,
							deviceModel,
							device.MacAddress,
							device.Credential,
							localPrinter,
							detectionOids.ToArray(),
							brandRule.WakeUpOids.ToArray()
						);
				}

				logger.LogWarning($"Unable to find a valid discovery Oid - customerid: {customerId}, ipaddress {device.IpAddress}, brand: {deviceBrand}, model: {deviceModel}");
			}

			return new BrandAndModel
				(
					null,
					null,
					device.MacAddress,
					null,
					localPrinter,
					Array.Empty<string>(),
					null
				);
		}

		/// <summary>
		/// Same shape as DiscoveryOberonUsb, except that the discovery value must also contain a
		/// fixed marker string. The check is case-insensitive and is made after hex conversion.
		/// </summary>
		private async Task<BrandAndModel> DiscoveryKodakAlaris(IpTesterResult device, DiscoveryRulesConfiguration discoveryRules, CustomerConfiguration customerConfiguration, CancellationToken ct)
		{
			var common = customerConfiguration.GetCommonParm(device.IpAddress, device.ProtocolSettings);
			const string deviceModel = "KODAK ALARIS";
			const string deviceBrand = "SERVICE AGENT";
			var customerId = customerConfiguration.CustomerId;
			var detectionOids = new List<string>();
			var deviceCredential = new CredentialRef();
			var localPrinter = await GetLocalPrinterByGettingDeviceMacAddress(device, discoveryRules, customerConfiguration, deviceCredential, ct);

			var brandRule = discoveryRules.BrandDiscoveryRules.FirstOrDefault(m => m.Brand.ToUpper() == deviceBrand + "-" + deviceModel);

			if (brandRule == null)
			{
				logger.LogWarning($"Unable to find a valid Brand - customerid: {customerId}, ipaddress: {device.IpAddress}, macaddress: {device.MacAddress}");
			}
			else
			{
				if (await this.GetFirstOidThatReturnValueOrDefault(SnmpOid.Factory.CreateList(brandRule.DiscoveryOids), common, ct) is { } snmpVariable && SnmpStringContains("kodak", snmpVariable, customerConfiguration.ContentType))
				{
					detectionOids.AddRange(brandRule.DiscoveryOids);

					logger.LogInformation($"Printer found - customerid: {customerId}, ipaddress {device.IpAddress}, brand: {deviceBrand}, model: {deviceModel}");

					return new BrandAndModel
						(
							deviceBrand,
							deviceModel,
							device.MacAddress,
							device.Credential,
							localPrinter,
							detectionOids.ToArray(),
							brandRule.WakeUpOids.ToArray()
						);
				}

				logger.LogWarning($"Unable to find a valid discovery Oid - customerid: {customerId}, ipaddress {device.IpAddress}, brand: {deviceBrand}, model: {deviceModel}");
			}

			return new BrandAndModel
				(
					null,
					null,
					device.MacAddress,
					null,
					localPrinter,
					Array.Empty<string>(),
					null
				);

		}

		/// <summary>
		/// Wraps walk and GET calls bound to this device's parameters, so the MAC lookup service
		/// can query it without knowing the connection. Each OID is parsed again from oid.Value;
		/// one that TryCreate gives no OID for becomes an empty walk or a null GET.
		/// </summary>
		private ISnmpCommandPerformer CreateCommandPerformer(ICommonParm common, SnmpWalkOptions walkOptions)
		{
			return new SnmpCommandPerformer(
				(oid, ct) => TrySnmpWalk(SnmpOid.Factory.TryCreate(oid.Value), common, walkOptions, ct),
				(oid, ct) => TrySnmpGet(SnmpOid.Factory.TryCreate(oid.Value), common, ct)
			);
		}

		/// <summary>
		/// Converts with the brand-specific flag off. A null conversion counts as no match.
		/// </summary>
		private bool SnmpStringContains(string stringToCompare, ISnmpVariable snmpVariable, string contentType)
		{
			var snmpVariableString = SnmpHelpers.ConvertFromHexToString(snmpVariable, false, contentType);
			return snmpVariableString != null && snmpVariableString.Contains(stringToCompare, StringComparison.InvariantCultureIgnoreCase);
		}

		/// <summary>
		/// Returns null when there are no rules or when no MAC can be found. As a side effect, a
		/// MAC found in the MIB is written into device.MacAddress, and the callers depend on that
		/// later.
		/// </summary>
		private async Task<Printer?> GetLocalPrinterByGettingDeviceMacAddress(
				IpTesterResult device,
				DiscoveryRulesConfiguration discoveryRules,
				CustomerConfiguration customerConfiguration,
				CredentialRef deviceCredential,
				CancellationToken ct
			)
		{
			if (discoveryRules == null)
			{
				logger.LogWarning("Unable to find the device Mac Address - ipaddress: " + device.IpAddress);
				return default;
			}

			if (string.IsNullOrEmpty(device.MacAddress))
			{
				var common = customerConfiguration.GetCommonParm(device.IpAddress, device.ProtocolSettings);

				bool FilterFunction(MacAddress deviceMac)
				{
					return discoveryRules.BrandDiscoveryRules.Any(x => x.MacAddresses.Any(y => deviceMac.Value.StartsWith(y.ToUpper())));
				}

				var deviceMacAddress = await this.tryGetMacFromMibService.TryGetMacFromMibAsync(discoveryRules.MacAddressDiscoveryRules, FilterFunction, CreateCommandPerformer(common, customerConfiguration.GetWalkOptions()), ct).ConfigureAwait(false);
				if (deviceMacAddress == null)
				{
					logger.LogWarning("Unable to find the device Mac Address - ipaddress: " + device.IpAddress);
					return default;
				}
				device.MacAddress = deviceMacAddress.Value;
			}
			else
			{
				logger.LogTrace("Mac Address detected: " + device.MacAddress + " - ipaddress: " + device.IpAddress);
			}

			var localPrinter = await this.printerService.GetByMac(device.MacAddress, customerConfiguration.Id.Value, ct).ConfigureAwait(false);
			// The credential is filled only when still empty, so an existing one is not
			// overwritten.
			if (localPrinter != null && deviceCredential.Credential == null)
			{
				deviceCredential.Credential = localPrinter.GetCredential();
			}

			return localPrinter;
		}

		/// <summary>
		/// Reads each model OID of the "COMMON" rule with an empty brand, so no brand-specific
		/// handling applies. It returns the first brand rule whose name appears in that model text.
		/// Longer brand names are checked first, so "ACME PRO" wins over "ACME" for the text "ACME
		/// PRO X".
		/// </summary>
		private async Task<BrandDiscoveryRule?> GetBrandRuleByCommon(DiscoveryRulesConfiguration discoveryRules, string encoding, ICommonParm common, CancellationToken ct)
		{
			var commonRule = discoveryRules.BrandDiscoveryRules.FirstOrDefault(m => m.Brand.ToUpper() == "COMMON");

			if (commonRule != null)
			{
				foreach (var modelOid in commonRule.ModelOids)
				{
					var deviceModel = string.Empty;
					// A null model leaves deviceModel empty, and then no brand name with text can
					// match it.
					if (await this.GetModel("", encoding, new List<string>() { modelOid }, common, ct).ConfigureAwait(false) is { } model)
					{
						deviceModel = model;
					}

					var brandRule = discoveryRules.BrandDiscoveryRules.OrderByDescending(b => b.Brand.Length).FirstOrDefault(m => deviceModel.IndexOf(m.Brand, StringComparison.InvariantCultureIgnoreCase) != -1);
					if (brandRule != null)
					{
						return brandRule;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Each entry is either an OID or "oid,directive". The directive is applied to the
		/// upper-cased result of the first entry that answers. R-n removes the last n characters,
		/// L-n removes the first n, D-pattern removes regex matches case-insensitively and trims,
		/// and the last keyword hands off to GetXeroxModel. Example: "ABC12XY" with "R-2" becomes
		/// "ABC12".
		/// </summary>
		private async Task<string?> GetModel(string deviceBrand, string encoding, IEnumerable<string> modelOids, ICommonParm common, CancellationToken ct)
		{
			var modelRetrieved = string.Empty;
			var directive = string.Empty;
			//
			// Printronix has a particual ries becuase the model is located in different indexes.
			//
			if (deviceBrand.Equals("PRINTRONIX", StringComparison.InvariantCultureIgnoreCase))
			{
				// If this brand's special read fails, the normal model OIDs below are still tried.
				var printronixResult = await GetModelsForPrintronix(common, ct).ConfigureAwait(false);

				if (printronixResult.ok)
				{
					return printronixResult.modelRetrieved?.ToUpper();
				}
			}

			foreach (var currentValue in modelOids)
			{
				// Reset on every entry. Because the loop breaks on the first answer, the directive
				// used is the one belonging to the entry that answered.
				directive = string.Empty;
				SnmpOid? oid;
				// The OID is the text before the first comma, and the directive is the text
				// between the first and second commas. Example: "1.2.3,R-2" gives OID "1.2.3" and
				// directive "R-2".
				if (currentValue.Contains(','))
				{
					directive = currentValue.Split(',')[1];
					oid = SnmpOid.Factory.TryCreate(currentValue.Split(',')[0]);
				}
				else
				{
					oid = SnmpOid.Factory.TryCreate(currentValue);
				}

				if (await this.TrySnmpGet(oid, common, ct).ConfigureAwait(false) is { } snmpVar)
				{
					// The hex conversion's brand flag is on only for one upper-cased brand name,
					// and off for the empty brand used by the "COMMON" probe.
					modelRetrieved = SnmpHelpers.ConvertFromHexToString(snmpVar, deviceBrand.ToUpper() == "HP", encoding);
					break;
				}
			}

			if (!string.IsNullOrEmpty(modelRetrieved) && !string.IsNullOrEmpty(directive))
			{
				// The parameter is the text after the last hyphen, so a D pattern that contains
				// '-' keeps only its final segment.
				var ruleSplit = directive.Split('-');
				if (ruleSplit != null && ruleSplit.Any())
				{
					var param = ruleSplit.Last();
					switch (ruleSplit.First())
					{
						case "R":
							modelRetrieved = modelRetrieved.Remove(modelRetrieved.Length - Convert.ToInt32(param), Convert.ToInt32(param));
							break;
						case "L":
							modelRetrieved = modelRetrieved.Remove(0, Convert.ToInt32(param));
							break;
						case "D":
							modelRetrieved = Regex.Replace(modelRetrieved, param, string.Empty, RegexOptions.IgnoreCase).Trim();
							break;
						case "XEROX":
							modelRetrieved = GetXeroxModel(modelRetrieved);
							break;
						default:
							break;
					}
				}
			}

			return modelRetrieved?.ToUpper();
		}

		/// <summary>
		/// Takes the first 8 characters and turns ':' and spaces into '-'. Example:
		/// "00:1A:2B:3C:4D:5E" gives "00-1A-2B". That is matched exactly against each rule's
		/// MacAddresses, so entries must use the hyphen form and the same case. Inputs shorter than
		/// 8 characters return null.
		/// </summary>
		private BrandDiscoveryRule? GetBrandByMacAddress(string macFullAddress, DiscoveryRulesConfiguration discoveryRules)
		{
			if (string.IsNullOrEmpty(macFullAddress) || macFullAddress.Length < 8)
			{
				return null;
			}

			var macStart = macFullAddress.Substring(0, 8).Trim().Replace(":", "-").Replace(" ", "-");
			return discoveryRules.BrandDiscoveryRules
				.FirstOrDefault(m => m.MacAddresses.Contains(macStart));
		}

		/// <summary>
		/// Each override rule's OIDs are tried with a GET and then a walk. Any answer switches to
		/// the configured rule whose Brand equals the override's Brand, compared case-sensitively.
		/// If that brand is not configured, the search continues, and when nothing answers the
		/// original rule comes back.
		/// </summary>
		private async Task<BrandDiscoveryRule?> CheckOverridesDiscoveryRules(BrandDiscoveryRule brandRule, DiscoveryRulesConfiguration discoveryRules, SnmpWalkOptions snmpWalkOptions, ICommonParm common, CancellationToken ct)
		{
			if (brandRule.OverridesDiscoveryRules.Any())
			{
				foreach (var overridesRules in brandRule.OverridesDiscoveryRules)
				{
					foreach (var discoveryOid in SnmpOid.Factory.CreateList(overridesRules.DiscoveryOids))
					{
						if (await this.TrySnmpGet(discoveryOid, common, ct).ConfigureAwait(false) is { } variable)
						{
							var brandFound = discoveryRules.BrandDiscoveryRules?.FirstOrDefault(m => m.Brand.Equals(overridesRules.Brand));
							if (brandFound != null)
							{
								return brandFound;
							}
						}

						// The walk runs even after a GET answered but no configured brand matched.
						var snmpCollection = await this.TrySnmpWalk(discoveryOid, common, snmpWalkOptions, ct);
						if (snmpCollection != null && snmpCollection.Any())
						{
							var brandFound = discoveryRules.BrandDiscoveryRules?.FirstOrDefault(m => m.Brand.Equals(overridesRules.Brand));
							if (brandFound != null)
							{
								return brandFound;
							}
						}

					}
				}
			}

			return brandRule;
		}

		/// <summary>
		/// Builds the model code from two fixed OIDs. The first selects a prefix by its text, and
		/// the second adds a two-digit suffix based on its leading number. Example: "P8000..." then
		/// "1500 ..." gives (true, "P8X15"). When the first OID is unanswered or empty the prefix
		/// is empty, but a suffix can still be added, for example "10". Text from the first OID
		/// that matches neither prefix makes it return false immediately.
		/// </summary>
		private async Task<(bool ok, string modelRetrieved)> GetModelsForPrintronix(ICommonParm common, CancellationToken ct)
		{
			var modelRetrieved = string.Empty;
			if (await this.TrySnmpGet(SnmpOid.Factory.TryCreate("1.3.6.1.4.1.2699.1.2.1.2.1.1.3.0"), common, ct).ConfigureAwait(false) is { } snmpVar)
			{
				var responseString = snmpVar.AsString();

				if (!string.IsNullOrEmpty(responseString))
				{
					if (responseString.Contains("P7000", StringComparison.CurrentCultureIgnoreCase))
					{
						modelRetrieved = "P7X";
					}
					else if (responseString.Contains("P8000", StringComparison.CurrentCultureIgnoreCase))
					{
						modelRetrieved = "P8X";
					}
					else
					{
						return (false, modelRetrieved);
					}
				}
			}

			if (await this.TrySnmpGet(SnmpOid.Factory.TryCreate("1.3.6.1.4.1.2699.1.2.1.2.1.1.2.0"), common, ct).ConfigureAwait(false) is { } speedVariable)
			{
				var speed = speedVariable.AsString();

				if (!string.IsNullOrEmpty(speed))
				{
					switch (speed)
					{
						// "500 " includes the space so that "5000" does not match; "500B" matches
						// anywhere in the text. An unmatched value falls through to false.
						case string s when s.StartsWith("500 ") || s.Contains("500B"):
							{
								modelRetrieved += "05";
								return (true, modelRetrieved);
							}

						case string s when s.StartsWith("1000"):
							{
								modelRetrieved += "10";
								return (true, modelRetrieved);
							}

						case string s when s.StartsWith("1500"):
							{
								modelRetrieved += "15";
								return (true, modelRetrieved);
							}

						case string s when s.StartsWith("2000"):
							{
								modelRetrieved += "20";
								return (true, modelRetrieved);
							}
						default:
							break;
					}
				}
				else
				{
					return (false, modelRetrieved);
				}
			}

			return (false, modelRetrieved);
		}

		/// <summary>
		/// Cuts suffixes from raw model text. The regex greedily finds the last 'v' or 'V' that is
		/// followed by a dot, digit or space. Everything before it is kept, with commas and
		/// semicolons removed. Example: "Model 123 v1.2" matches "Model 123 v1", the version text
		/// "v1" is removed, and "Model 123" is returned. Without a match, the text is cut at the
		/// first ';', else the first ',', else the first '-'; for example, "ABC-100" gives "ABC".
		/// </summary>
		internal static string GetXeroxModel(string modelRaw)
		{
			var versionFormat = new Regex("^.+(?<version>v[\\.\\d\\s])", RegexOptions.IgnoreCase);

			var versionMatch = versionFormat.Match(modelRaw);
			var groups = versionMatch.Groups;

			if (versionMatch.Success && groups.Count > 1)
			{
				return groups[0].Value.Replace(groups["version"].Value, "").Replace(",", "").Replace(";", "").Trim();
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
	}
}
