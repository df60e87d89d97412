/*
 * Encrypts and decrypts strings with AES, using a base64 key and IV read from the customer
 * settings provider on every call. Encrypt turns UTF-8 text into base64 ciphertext and Decrypt
 * reverses it, so both directions must see the same key and IV. GenerateCryptKeyAndCryptIV
 * produces a fresh pair in that same base64 form. Errors are logged and then rethrown unchanged.
 */
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System.Security.Cryptography;

namespace TalraTra.Client.Utilities;

/// <summary>
/// Provides methods for encrypting and decrypting messages using the AES algorithm.
/// </summary>
public class CryptService : ICryptService
{
    private readonly ICustomerSettingsProvider customerCodeProvider;
    private readonly ILogger<CryptService> logger;

    /// <summary>
    /// Initializes a new instance of the <see cref="CryptService"/> class.
    /// </summary>
    /// <param name="customerCodeProvider">The provider for customer settings.</param>
    /// <param name="logger">The logger instance.</param>
    public CryptService(
        ICustomerSettingsProvider customerCodeProvider,
        ILogger<CryptService>? logger = null)
    {
        this.customerCodeProvider = customerCodeProvider;
        this.logger = logger ?? new NullLogger<CryptService>();
    }

    /// <summary>
    /// Generates a new key and IV for the AES algorithm.
    /// </summary>
    /// <returns>A tuple containing the generated key and IV as base64 encoded strings.</returns>
    public (string key, string iv) GenerateCryptKeyAndCryptIV()
    {
        // Aes.Create defaults to a 256-bit key and a 128-bit IV, so the returned strings are 44
        // and 24 base64 characters long.
        using var aes = Aes.Create();
        aes.GenerateKey();
        aes.GenerateIV();

        return (
            Convert.ToBase64String(aes.Key),
            Convert.ToBase64String(aes.IV)
        );
    }

    public string Encrypt(string input)
    {
        try
        {
            string key = customerCodeProvider.CryptKey();
            string iv = customerCodeProvider.CryptIv();

            // Null, empty or whitespace settings fail here. The exception lands in the catch
            // below, so it is logged before it reaches the caller.
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException("key");
            }

            if (string.IsNullOrWhiteSpace(iv))
            {
                throw new ArgumentNullException("iv");
            }

            using var aesAlg = Aes.Create();
            // The decoded key must be 16, 24 or 32 bytes and the IV 16 bytes, or the setter
            // throws. Malformed base64 throws FormatException.
            aesAlg.Key = Convert.FromBase64String(key);
            aesAlg.IV = Convert.FromBase64String(iv);

            var encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

            using var msStream = new MemoryStream();
            using var csStream = new CryptoStream(msStream, encryptor, CryptoStreamMode.Write);
            // Disposing the writer closes the CryptoStream, which writes the final padded block
            // into msStream. ToArray must come after this block or that block would be missing;
            // MemoryStream.ToArray still works after the stream is closed.
            using (var swStream = new StreamWriter(csStream))
            {
                swStream.Write(input);
            }

            return Convert.ToBase64String(msStream.ToArray());
        }
        catch (Exception e)
        {
            logger.LogError(e, "An error occured while encrypting the cipherText");
            // throw; rethrows the original exception with its stack trace after logging.
            throw;
        }
    }

    public string Decrypt(string cipherText)
    {
        try
        {
            string key = customerCodeProvider.CryptKey();
            string iv = customerCodeProvider.CryptIv();

            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException("key");
            }

            if (string.IsNullOrWhiteSpace(iv))
            {
                throw new ArgumentNullException("iv");
            }

            using var aesAlg = Aes.Create();
            aesAlg.Key = Convert.FromBase64String(key);
            aesAlg.IV = Convert.FromBase64String(iv);

            var decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

            // Invalid base64 throws FormatException here. A wrong key or altered ciphertext can
            // surface as a CryptographicException during ReadToEnd when the padding doesn't check
            // out.
            using var msStream = new MemoryStream(Convert.FromBase64String(cipherText));
            using var csStream = new CryptoStream(msStream, decryptor, CryptoStreamMode.Read);
            using var srStream = new StreamReader(csStream);
            return srStream.ReadToEnd();
        }
        catch (Exception e)
        {
            logger.LogError(e, "An error occured while decrypting the cipherText");
            throw;
        }
    }
}
