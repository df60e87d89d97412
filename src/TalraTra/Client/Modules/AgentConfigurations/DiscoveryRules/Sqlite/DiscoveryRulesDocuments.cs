using TalraTra.Client.Utilities;
using TalraTra.Common.Rules;
using TalraTra.Common.Rules.Definition;

namespace TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules.Sqlite;

/// <summary>
/// JSON form of a discovery rules configuration, stored in the DiscoveryRules table.
/// </summary>
public class DiscoveryRulesConfigurationDocument
{
    public int Id { get; set; }
    public int CustomerId { get; set; }
    public BrandDiscoveryRule[] BrandDiscoveryRules { get; set; } = Array.Empty<BrandDiscoveryRule>();
    public MacAddressDiscoveryRule[] MacAddressDiscoveryRules { get; set; } = Array.Empty<MacAddressDiscoveryRule>();

    public DiscoveryRulesConfiguration ToResource(ICipherService cipherService) =>
        new(new DiscoveryRulesConfigurationId(Id), CustomerId, BrandDiscoveryRules,
            new MacAddressDiscoveryRules(MacAddressDiscoveryRules));
}

public class CustomerExclusionDocument
{
    public string Id { get; set; }
    public int CustomerId { get; set; }
    public string IpAddress { get; set; }
    public string SerialNumber { get; set; }
    public string MacAddress { get; set; }
    public string Hostname { get; set; }
}

public class CustomerOverridesDocument
{
    public string Id { get; set; }
    public int CustomerId { get; set; }
    public string MacAddressOrIpAddress { get; set; }
    public string Brand { get; set; }
    public string Model { get; set; }
}

public static class DiscoveryRulesMappingExtensions
{
    public static DiscoveryRulesConfigurationDocument ToDocument(this DiscoveryRulesConfiguration configuration,
        ICipherService cipherService) =>
        new()
        {
            Id = configuration.Id.Value,
            CustomerId = configuration.CustomerId,
            BrandDiscoveryRules = configuration.BrandDiscoveryRules.ToArray(),
            MacAddressDiscoveryRules = configuration.MacAddressDiscoveryRules.OrderById()
                .Select(x => new MacAddressDiscoveryRule(x.Id, x.OidToSearchPath, x.OidToSearchValues, x.OidToDestination))
                .ToArray()
        };
}

public static class DiscoveryRulesQueries
{
    public static readonly string Get = "SELECT Document FROM DiscoveryRules WHERE Id = @id";
    public static readonly string GetAll = "SELECT Document FROM DiscoveryRules";
    public static readonly string Insert = @"
INSERT INTO DiscoveryRules (Id, CustomerId, Document) VALUES (@Value, @CustomerId, @document)
ON CONFLICT(Id) DO UPDATE SET CustomerId = @CustomerId, Document = @document";
    public static readonly string DeleteAll = "DELETE FROM DiscoveryRules WHERE CustomerId = @customerId";
}

public static class ExclusionsQueries
{
    public static readonly string GetByCustomer = @"
SELECT Id, CustomerId, IpAddress, SerialNumber, MacAddress, Hostname FROM CustomerExclusions WHERE CustomerId = @customerId";
    public static readonly string Insert = @"
INSERT INTO CustomerExclusions (Id, CustomerId, IpAddress, SerialNumber, MacAddress, Hostname)
VALUES (@Id, @CustomerId, @IpAddress, @SerialNumber, @MacAddress, @Hostname)";
    public static readonly string DeleteAll = "DELETE FROM CustomerExclusions WHERE CustomerId = @customerId";
}

public static class OverridesQueries
{
    public static readonly string GetByCustomer = @"
SELECT Id, CustomerId, MacAddressOrIpAddress, Brand, Model FROM CustomerOverrides WHERE CustomerId = @customerId";
    public static readonly string Insert = @"
INSERT INTO CustomerOverrides (Id, CustomerId, MacAddressOrIpAddress, Brand, Model)
VALUES (@Id, @CustomerId, @MacAddressOrIpAddress, @Brand, @Model)";
    public static readonly string DeleteAll = "DELETE FROM CustomerOverrides WHERE CustomerId = @customerId";
}
