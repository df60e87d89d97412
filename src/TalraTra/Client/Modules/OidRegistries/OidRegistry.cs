namespace TalraTra.Client.Modules.OidRegistries;

/// <summary>
/// Key of the OIDs read from one brand and model for one category of a table version.
/// </summary>
public record OidRegistryId(string Brand, string Model, OidRegistryCategories Category, string OidTableVersion);

/// <summary>
/// The registry's entries: OIDs for SNMP categories, "TYPE:name" settings for Zebra.
/// </summary>
public record OidRegistry(OidRegistryId Id, string[] Values);
