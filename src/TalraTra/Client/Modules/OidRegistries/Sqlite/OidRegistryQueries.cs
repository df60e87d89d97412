namespace TalraTra.Client.Modules.OidRegistries.Sqlite;

/// <summary>
/// One row of an OID registry.
/// </summary>
public class OidRegistryDocument
{
    public string Brand { get; set; }
    public string Model { get; set; }
    public string Category { get; set; }
    public string Value { get; set; }
    public string OidTableVersion { get; set; }
}

public static class OidRegistryQueries
{
    public static readonly string GetByKeys = @"
SELECT Value FROM OidRegistries
WHERE Brand = @Brand AND Model = @Model AND Category = @Category AND OidTableVersion = @OidTableVersion
ORDER BY RowId";
    public static readonly string GetAllByKeys = @"
SELECT Value FROM OidRegistries
WHERE Brand = @Brand AND Model = @Model AND OidTableVersion = @OidTableVersion
ORDER BY RowId";
    public static readonly string DeleteByKeys = @"
DELETE FROM OidRegistries WHERE Brand = @Brand AND Model = @Model AND Category = @Category";
    public static readonly string DeleteAllByKeys = "DELETE FROM OidRegistries WHERE Brand = @Brand AND Model = @Model";
    public static readonly string Insert = @"
INSERT INTO OidRegistries (Brand, Model, Category, Value, OidTableVersion)
VALUES (@Brand, @Model, @Category, @Value, @OidTableVersion)";
    public static readonly string DeleteAll = "DELETE FROM OidRegistries";
}
