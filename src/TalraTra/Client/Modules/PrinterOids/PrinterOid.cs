/*
 * Identifies one printer's OID snapshot by printer, customer, configuration, category and device
 * details, and pairs that identity with the OID values read from the device.
 */
using TalraTra.Client.Modules.OidRegistries;
using TalraTra.Snmp.Definition;

namespace TalraTra.Client.Modules.PrinterOids;

/// <summary>
///     Base OIDs, per printer
/// </summary>
public record PrinterOidId(string PrinterId, int CustomerId, int CustomerConfigurationId, OidRegistryCategories Category, string PrinterBrand, string PrinterModel, string PrinterContentType, string PrinterLocalAgentMode, bool PrinterIsOffLine, string PrinterMacAddress, string PrinterIpAddress, string PrinterSerialNumber);

public record PrinterOid(PrinterOidId Id, OidValue[] Values);
