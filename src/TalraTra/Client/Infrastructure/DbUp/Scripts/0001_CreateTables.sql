CREATE TABLE IF NOT EXISTS Customers
(
    Id int not null primary key,
    CustomerCode text not null,
    Identifier text not null,
    License text null,
    Status text not null,
    IsHpSds int not null,
    IsUniversalPrint int not null,
    PaperCutConfig text null
);

CREATE TABLE IF NOT EXISTS CustomerConfigurations
(
    Id int not null primary key,
    CustomerId int not null,
    Document text not null
);

CREATE TABLE IF NOT EXISTS DiscoveryRules
(
    Id int not null primary key,
    CustomerId int not null,
    Document text not null
);

CREATE TABLE IF NOT EXISTS CustomerExclusions
(
    Id varchar(36) not null primary key,
    CustomerId int not null,
    IpAddress text null,
    SerialNumber text null,
    MacAddress text null,
    Hostname text null
);

CREATE TABLE IF NOT EXISTS CustomerOverrides
(
    Id varchar(36) not null primary key,
    CustomerId int not null,
    MacAddressOrIpAddress text null,
    Brand text null,
    Model text null
);

CREATE TABLE IF NOT EXISTS Credentials
(
    Id int not null primary key,
    CustomerId int not null,
    Community text null,
    Username text null,
    ContextName text null,
    AuthenticationProtocol text null,
    AuthenticationPassword text null,
    PrivacyProtocol text null,
    PrivacyPassword text null
);

CREATE TABLE IF NOT EXISTS OidRegistries
(
    Brand text not null,
    Model text not null,
    Category text not null,
    Value text not null,
    OidTableVersion text null
);
CREATE INDEX IF NOT EXISTS IX_OidRegistries_Keys ON OidRegistries(Brand, Model, Category);

CREATE TABLE IF NOT EXISTS Printers
(
    Id text not null,
    CustomerId int not null,
    CustomerConfigurationId int not null,
    Brand text null,
    Model text null,
    Status text not null,
    IpAddress text null,
    MacAddress text null,
    SerialNumber text null,
    Ports text null,
    HostName text null,
    SystemName text null,
    SnmpProtocols text null,
    IsOffline int not null,
    DetectionOids text null,
    WakeUpOids text null,
    ProductNumber text null,
    SpecificModel text null,
    IsHPLFP int not null,
    Community text null,
    Username text null,
    ContextName text null,
    AuthenticationProtocol text null,
    AuthenticationPassword text null,
    PrivacyProtocol text null,
    PrivacyPassword text null,
    primary key (Id, CustomerConfigurationId)
);

CREATE TABLE IF NOT EXISTS PrinterScanIndexes
(
    PrinterId text not null primary key,
    AttributesFull int not null default 0,
    AttributesNoChange int not null default 0,
    ErrorsFull int not null default 0,
    ErrorsNoChange int not null default 0,
    MetersFull int not null default 0,
    MetersNoChange int not null default 0,
    SuppliesFull int not null default 0,
    SuppliesNoChange int not null default 0,
    ZebraSettingsFull int not null default 0,
    ZebraSettingsNoChange int not null default 0
);

CREATE TABLE IF NOT EXISTS PrinterOids
(
    PrinterId text not null,
    Category text not null,
    Key text not null,
    Value text null
);
CREATE INDEX IF NOT EXISTS IX_PrinterOids_PrinterId ON PrinterOids(PrinterId, Category);

CREATE TABLE IF NOT EXISTS MqttConfigurations
(
    Id text not null primary key,
    Document text not null
);

CREATE TABLE IF NOT EXISTS CommandsBuffer
(
    Id varchar(36) not null primary key,
    TenantId varchar(36) not null,
    Type varchar(255) not null,
    PrinterId varchar(20) null,
    Priority int not null DEFAULT 0,
    Attempts int not null,
    CreatedAt text not null,
    UpdatedAt text not null,
    Parameters text null
);
CREATE UNIQUE INDEX IF NOT EXISTS IX_CommandsBuffer_TypeAndTenantIdAndPrinterIdAndPriority
ON CommandsBuffer(Type, TenantId, PrinterId, Priority);
