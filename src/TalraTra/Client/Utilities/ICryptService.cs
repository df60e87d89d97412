/*
 * Creates a key and IV pair, and encrypts or decrypts strings.
 */
using System.Security.Cryptography;

namespace TalraTra.Client.Utilities;

public interface ICryptService
{
    (string key, string iv) GenerateCryptKeyAndCryptIV();

    string Encrypt(string input);
    string Decrypt(string cipherText);
}
