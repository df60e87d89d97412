namespace TalraTra.Snmp.Definition;

public enum SnmpVersion
{
    V1,
    V2c,
    V3
}

/// <summary>
/// One text setting of the credentials; Value is null when not given.
/// </summary>
public record ProtocolSettingValue(string? Value)
{
    public override string ToString() => Value ?? "";
}

public interface IProtocolSettings
{
    string VersionName { get; }

    /// <summary>
    /// Names the credentials in logs and error reports, without secrets.
    /// </summary>
    string ErrorName { get; }
}

public interface IProtocolSettingsV1V2 : IProtocolSettings
{
    ProtocolSettingValue Community { get; }
    SnmpVersion Version { get; }
    bool IsV1 { get; }
    bool IsV2 { get; }
}

/// <summary>
/// Protocol names are matched in any case: MD5, SHA1, SHA256, SHA384, SHA512; DES, 3DES, AES128,
/// AES192, AES256. Another name fails the request.
/// </summary>
public interface IProtocolSettingsV3 : IProtocolSettings
{
    ProtocolSettingValue Username { get; }
    ProtocolSettingValue ContextName { get; }
    ProtocolSettingValue AuthenticationProtocol { get; }
    ProtocolSettingValue AuthenticationPassword { get; }
    ProtocolSettingValue PrivacyProtocol { get; }
    ProtocolSettingValue PrivacyPassword { get; }
}

public static class ProtocolSettings
{
    private sealed record V1V2(ProtocolSettingValue Community, SnmpVersion Version) : IProtocolSettingsV1V2
    {
        public bool IsV1 => Version == SnmpVersion.V1;
        public bool IsV2 => Version == SnmpVersion.V2c;
        public string VersionName => Version.ToString();
        public string ErrorName => $"{VersionName} community";
        public override string ToString() => ErrorName;
    }

    private sealed record V3(
        ProtocolSettingValue Username,
        ProtocolSettingValue ContextName,
        ProtocolSettingValue AuthenticationProtocol,
        ProtocolSettingValue AuthenticationPassword,
        ProtocolSettingValue PrivacyProtocol,
        ProtocolSettingValue PrivacyPassword) : IProtocolSettingsV3
    {
        public string VersionName => "V3";
        public string ErrorName => $"V3 user {Username} auth {AuthenticationProtocol} priv {PrivacyProtocol}";
        public override string ToString() => ErrorName;
    }

    public static class Factory
    {
        private static ProtocolSettingValue V(string? value) => new(string.IsNullOrEmpty(value) ? null : value);

        /// <summary>
        /// version is V1, V2C or V3 (also 1, 2, 2C, 3; any case). V1/V2c use only the community, V3
        /// only the other values.
        /// </summary>
        public static IProtocolSettings Create(string version, string? community, string? authenticationPassword,
            string? authenticationProtocol, string? privacyPassword, string? privacyProtocol, string? username,
            string? contextName)
        {
            switch (version?.Trim().ToUpperInvariant())
            {
                case "V1":
                case "1":
                    return new V1V2(new ProtocolSettingValue(community ?? ""), SnmpVersion.V1);
                case "V2":
                case "V2C":
                case "2":
                case "2C":
                    return new V1V2(new ProtocolSettingValue(community ?? ""), SnmpVersion.V2c);
                case "V3":
                case "3":
                    return new V3(new ProtocolSettingValue(username ?? ""), new ProtocolSettingValue(contextName ?? ""),
                        V(authenticationProtocol), V(authenticationPassword), V(privacyProtocol), V(privacyPassword));
                default:
                    throw new ArgumentException($"Unknown SNMP version '{version}'", nameof(version));
            }
        }
    }
}

/// <summary>
/// How a walk is done: bulk requests (v2c/v3) with BulkBatchSize repetitions, whether a walk that
/// fails part way keeps what it read, and whether v3 walks use get-next instead of bulk.
/// </summary>
public record SnmpWalkOptions(bool UseBulkWalk, int BulkBatchSize, bool ClearResultOnError, bool UseWalkByNextV3 = false)
{
    public static class Factory
    {
        public static SnmpWalkOptions Create(bool useBulkWalk, int bulkBatchSize, bool clearResultOnError)
            => new(useBulkWalk, bulkBatchSize, clearResultOnError);
    }
}
