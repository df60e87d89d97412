using TalraTra.Client.Modules.Credentials.Sqlite;
using TalraTra.Client.Utilities;

namespace TalraTra.Client.Modules.Credentials;

public record CredentialId(int Value);

/// <summary>
/// SNMP v1/v2c credentials.
/// </summary>
public record CredentialsV2(string Community);

/// <summary>
/// SNMP v3 (USM) credentials; protocol names as the SNMP library reads them (MD5, SHA1, ..., DES, AES128, ...).
/// </summary>
public record CredentialsV3(
    string Username,
    string ContextName,
    string AuthenticationProtocol,
    string AuthenticationPassword,
    string PrivacyProtocol,
    string PrivacyPassword);

/// <summary>
/// Credentials a customer configured for its printers; either version may be null.
/// </summary>
public record Credential(CredentialId Id, int CustomerId, CredentialsV2? CredentialsV2, CredentialsV3? CredentialsV3)
{
    public CredentialDocument ToDocument(ICipherService cipherService) => new()
    {
        Id = Id.Value,
        CustomerId = CustomerId,
        Community = cipherService.Encrypt(CredentialsV2?.Community),
        Username = cipherService.Encrypt(CredentialsV3?.Username),
        ContextName = cipherService.Encrypt(CredentialsV3?.ContextName),
        AuthenticationProtocol = CredentialsV3?.AuthenticationProtocol,
        AuthenticationPassword = cipherService.Encrypt(CredentialsV3?.AuthenticationPassword),
        PrivacyProtocol = CredentialsV3?.PrivacyProtocol,
        PrivacyPassword = cipherService.Encrypt(CredentialsV3?.PrivacyPassword)
    };
}
