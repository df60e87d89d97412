namespace TalraTra.Client.Utilities;

/// <summary>
/// Encrypts the values the repositories store; null passes through unchanged.
/// </summary>
public interface ICipherService
{
    string? Encrypt(string? value);
    string? Decrypt(string? value);
    string[] Decrypt(string[] values);
}

/// <summary>
/// AES through the crypt service, with the key and IV of the security settings.
/// </summary>
public class CipherService : ICipherService
{
    private readonly ICryptService cryptService;

    public CipherService(ICryptService cryptService)
    {
        this.cryptService = cryptService;
    }

    public string? Encrypt(string? value) => value is null ? null : cryptService.Encrypt(value);
    public string? Decrypt(string? value) => value is null ? null : cryptService.Decrypt(value);
    public string[] Decrypt(string[] values) => values.Select(x => Decrypt(x)!).ToArray();
}

/// <summary>
/// Stores values as they are.
/// </summary>
public class CipherServiceNoEncryption : ICipherService
{
    public string? Encrypt(string? value) => value;
    public string? Decrypt(string? value) => value;
    public string[] Decrypt(string[] values) => values;
}
