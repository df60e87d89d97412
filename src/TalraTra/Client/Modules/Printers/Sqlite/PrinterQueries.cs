namespace TalraTra.Client.Modules.Printers.Sqlite;

public static class PrinterQueries
{
    private const string Select = @"
SELECT p.Id, p.CustomerId, p.CustomerConfigurationId, p.Brand, p.Model, p.Status, p.IpAddress, p.MacAddress,
    p.SerialNumber, p.Ports, p.HostName, p.SystemName, p.SnmpProtocols, p.IsOffline, p.DetectionOids, p.WakeUpOids,
    p.ProductNumber, p.SpecificModel, p.IsHPLFP, p.Community, p.Username, p.ContextName, p.AuthenticationProtocol,
    p.AuthenticationPassword, p.PrivacyProtocol, p.PrivacyPassword,
    IFNULL(s.AttributesFull, 0) AS AttributesFull, IFNULL(s.AttributesNoChange, 0) AS AttributesNoChange,
    IFNULL(s.ErrorsFull, 0) AS ErrorsFull, IFNULL(s.ErrorsNoChange, 0) AS ErrorsNoChange,
    IFNULL(s.MetersFull, 0) AS MetersFull, IFNULL(s.MetersNoChange, 0) AS MetersNoChange,
    IFNULL(s.SuppliesFull, 0) AS SuppliesFull, IFNULL(s.SuppliesNoChange, 0) AS SuppliesNoChange,
    IFNULL(s.ZebraSettingsFull, 0) AS ZebraSettingsFull, IFNULL(s.ZebraSettingsNoChange, 0) AS ZebraSettingsNoChange
FROM Printers p LEFT JOIN PrinterScanIndexes s ON s.PrinterId = p.Id";

    private const int PageSize = 100;

    public static readonly string GetById = Select + @"
WHERE p.Id = @Id AND p.CustomerConfigurationId = @CustomerConfigurationId";

    public static readonly string GetFirst = Select + @"
WHERE p.Id = @Id ORDER BY p.CustomerConfigurationId LIMIT 1";

    public static readonly string GetPageByCustomerConfigurationId = Select + $@"
WHERE p.CustomerId = @CustomerId AND p.CustomerConfigurationId = @CustomerConfigurationId
    AND (@LastRowId IS NULL OR p.Id > @LastRowId)
    AND (@FilterByBrand IS NULL OR p.Brand = @FilterByBrand)
    AND p.Status = CASE WHEN @ScanNotManaged THEN 'NotManaged' ELSE 'Managed' END
    AND (@FilterByIsHPLFP IS NULL OR p.IsHPLFP = @FilterByIsHPLFP)
ORDER BY p.Id LIMIT {PageSize}";

    public static readonly string GetPageByCustomerId = Select + $@"
WHERE p.CustomerId = @CustomerId AND (@LastRowId IS NULL OR p.Id > @LastRowId)
ORDER BY p.Id LIMIT {PageSize}";

    public static readonly string GetAllDistinct = Select + @"
WHERE (@CustomerId IS NULL OR p.CustomerId = @CustomerId)
    AND (@Search IS NULL OR p.Brand LIKE @Search OR p.Model LIKE @Search OR p.IpAddress LIKE @Search
        OR p.SerialNumber LIKE @Search OR p.MacAddress LIKE @Search)
GROUP BY p.Id ORDER BY p.Id LIMIT @PageSize OFFSET @Offset";

    public static readonly string GetByMac = Select + @"
WHERE p.CustomerConfigurationId = @CustomerConfigurationId AND (p.MacAddress = @Mac OR p.IpAddress = @Mac)
LIMIT 1";

    public static readonly string Upsert = @"
INSERT INTO Printers (Id, CustomerId, CustomerConfigurationId, Brand, Model, Status, IpAddress, MacAddress,
    SerialNumber, Ports, HostName, SystemName, SnmpProtocols, IsOffline, DetectionOids, WakeUpOids, ProductNumber,
    SpecificModel, IsHPLFP, Community, Username, ContextName, AuthenticationProtocol, AuthenticationPassword,
    PrivacyProtocol, PrivacyPassword)
VALUES (@Id, @CustomerId, @CustomerConfigurationId, @Brand, @Model, @Status, @IpAddress, @MacAddress,
    @SerialNumber, @Ports, @HostName, @SystemName, @SnmpProtocols, @IsOffline, @DetectionOids, @WakeUpOids,
    @ProductNumber, @SpecificModel, @IsHPLFP, @Community, @Username, @ContextName, @AuthenticationProtocol,
    @AuthenticationPassword, @PrivacyProtocol, @PrivacyPassword)
ON CONFLICT(Id, CustomerConfigurationId) DO UPDATE SET CustomerId = @CustomerId, Brand = @Brand, Model = @Model,
    Status = @Status, IpAddress = @IpAddress, MacAddress = @MacAddress, SerialNumber = @SerialNumber, Ports = @Ports,
    HostName = @HostName, SystemName = @SystemName, SnmpProtocols = @SnmpProtocols, IsOffline = @IsOffline,
    DetectionOids = @DetectionOids, WakeUpOids = @WakeUpOids, ProductNumber = @ProductNumber,
    SpecificModel = @SpecificModel, IsHPLFP = @IsHPLFP, Community = @Community, Username = @Username,
    ContextName = @ContextName, AuthenticationProtocol = @AuthenticationProtocol,
    AuthenticationPassword = @AuthenticationPassword, PrivacyProtocol = @PrivacyProtocol,
    PrivacyPassword = @PrivacyPassword";

    public static readonly string DeleteAllByCustomerIdAndStatus =
        "DELETE FROM Printers WHERE CustomerId = @CustomerId AND Status = @Status";

    public static readonly string DeleteAllByCustomerId = "DELETE FROM Printers WHERE CustomerId = @CustomerId";

    public static readonly string DeleteAllByCustomerConfigurationId =
        "DELETE FROM Printers WHERE CustomerConfigurationId = @CustomerConfigurationId";

    public static readonly string Delete =
        "DELETE FROM Printers WHERE Id = CAST(@PrinterId AS TEXT) AND CustomerId = @CustomerId";

    private static string UpsertIndex(params string[] columns) => $@"
INSERT INTO PrinterScanIndexes (PrinterId, {string.Join(", ", columns)})
VALUES (@PrinterId, {string.Join(", ", columns.Select(c => "@" + c))})
ON CONFLICT(PrinterId) DO UPDATE SET {string.Join(", ", columns.Select(c => $"{c} = @{c}"))}";

    public static readonly string UpsertPrinterScanAllIndex = UpsertIndex("AttributesFull", "AttributesNoChange",
        "ErrorsFull", "ErrorsNoChange", "MetersFull", "MetersNoChange", "SuppliesFull", "SuppliesNoChange");
    public static readonly string UpsertPrinterScanMetersIndex = UpsertIndex("MetersFull", "MetersNoChange");
    public static readonly string UpsertPrinterScanSuppliesIndex = UpsertIndex("SuppliesFull", "SuppliesNoChange");
    public static readonly string UpsertPrinterScanErrorsIndex = UpsertIndex("ErrorsFull", "ErrorsNoChange");
    public static readonly string UpsertPrinterScanAttributesIndex = UpsertIndex("AttributesFull", "AttributesNoChange");
    public static readonly string UpsertPrinterScanZebraSettingsIndex = UpsertIndex("ZebraSettingsFull", "ZebraSettingsNoChange");
}
