using TalraTra.Client.Utilities;

namespace TalraTra.Client.Modules.Credentials.Sqlite;

/// <summary>
/// Row of the Credentials table; secrets are stored encrypted.
/// </summary>
public class CredentialDocument
{
    public int Id { get; set; }
    public int CustomerId { get; set; }
    public string? Community { get; set; }
    public string? Username { get; set; }
    public string? ContextName { get; set; }
    public string? AuthenticationProtocol { get; set; }
    public string? AuthenticationPassword { get; set; }
    public string? PrivacyProtocol { get; set; }
    public string? PrivacyPassword { get; set; }

    public Credential ToResource(ICipherService cipherService) => new(
        new CredentialId(Id),
        CustomerId,
        Community is null ? null : new CredentialsV2(cipherService.Decrypt(Community)),
        Username is null
            ? null
            : new CredentialsV3(cipherService.Decrypt(Username), cipherService.Decrypt(ContextName),
                AuthenticationProtocol, cipherService.Decrypt(AuthenticationPassword), PrivacyProtocol,
                cipherService.Decrypt(PrivacyPassword)));
}

public static class CredentialsQueries
{
    private const string Columns =
        "Id, CustomerId, Community, Username, ContextName, AuthenticationProtocol, AuthenticationPassword, PrivacyProtocol, PrivacyPassword";

    public static readonly string GetById = $"SELECT {Columns} FROM Credentials WHERE Id = @Id";
    public static readonly string GetByCustomerId = $"SELECT {Columns} FROM Credentials WHERE CustomerId = @CustomerId ORDER BY Id";
    public static readonly string Upsert = $@"
INSERT INTO Credentials ({Columns})
VALUES (@Id, @CustomerId, @Community, @Username, @ContextName, @AuthenticationProtocol, @AuthenticationPassword, @PrivacyProtocol, @PrivacyPassword)
ON CONFLICT(Id) DO UPDATE SET CustomerId = @CustomerId, Community = @Community, Username = @Username,
    ContextName = @ContextName, AuthenticationProtocol = @AuthenticationProtocol,
    AuthenticationPassword = @AuthenticationPassword, PrivacyProtocol = @PrivacyProtocol, PrivacyPassword = @PrivacyPassword";
    public static readonly string DeleteAll = "DELETE FROM Credentials WHERE CustomerId = @CustomerId";
    public static readonly string DeleteById = "DELETE FROM Credentials WHERE Id = @Id";
    public static readonly string GetAllConfiguredCredentials = $"SELECT {Columns} FROM Credentials ORDER BY Id";
}
