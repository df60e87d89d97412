/*
 * Declares string encryption and decryption, plus generation of a key and IV pair.
 */
namespace TalraTra.Client.Utilities
{
    public interface ICryptService
    {
        (string, string) GenerateCryptKeyAndCryptIV();

        string Encrypt(string input);

        string Decrypt(string cipherText);
    }
}
