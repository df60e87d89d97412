// Stand-in for Lextm.SharpSnmpLib (NuGet package not served here): the user-based security model
// of RFC 3414 (key localisation A.2, HMAC-MD5-96 / HMAC-SHA-96), RFC 7860 (HMAC-SHA-2), privacy
// with CBC-DES (RFC 3414 8), CFB-AES-128 (RFC 3826), AES-192/256 (draft-blumenthal-aes-usm-04) and
// 3DES-EDE (draft-reeder-snmpv3-usm-3desede-00), written from the agent's calls in TalraTra.Snmp.SharpSnmp.
using System.Security.Cryptography;

namespace Lextm.SharpSnmpLib.Security;

public interface IAuthenticationProvider
{
    /// <summary>
    /// Octets of msgAuthenticationParameters; 0 for no authentication.
    /// </summary>
    int DigestLength { get; }

    /// <summary>
    /// The localised key Kul (RFC 3414 A.2) of a password for an engine.
    /// </summary>
    byte[] PasswordToKey(byte[] password, byte[] engineId);

    /// <summary>
    /// The truncated HMAC of a whole message (with zeroed authentication parameters).
    /// </summary>
    byte[] ComputeHash(ReadOnlySpan<byte> message, byte[] engineId);
}

public interface IPrivacyProvider
{
    IAuthenticationProvider AuthenticationProvider { get; }

    /// <summary>
    /// The msgPrivacyParameters for the next message sent with these engine boots.
    /// </summary>
    OctetString NextSalt(int engineBoots);

    /// <summary>
    /// Encrypts a scoped PDU into an OCTET STRING (or returns it as is without privacy).
    /// </summary>
    ISnmpData Encrypt(ISnmpData data, SecurityParameters parameters);

    /// <summary>
    /// Throws DecryptionException when the data does not decrypt to a scoped PDU.
    /// </summary>
    ISnmpData Decrypt(ISnmpData data, SecurityParameters parameters);
}

public class DecryptionException : Exception
{
    public DecryptionException(string message, Exception? inner = null) : base(message, inner)
    {
    }
}

/// <summary>
/// No authentication.
/// </summary>
public sealed class DefaultAuthenticationProvider : IAuthenticationProvider
{
    public static readonly DefaultAuthenticationProvider Instance = new();

    private DefaultAuthenticationProvider()
    {
    }

    public int DigestLength => 0;

    public byte[] PasswordToKey(byte[] password, byte[] engineId) => [];

    public byte[] ComputeHash(ReadOnlySpan<byte> message, byte[] engineId) => [];
}

/// <summary>
/// HMAC authentication keyed by the password localised to the engine.
/// </summary>
public abstract class HashAuthenticationProvider : IAuthenticationProvider
{
    /// <summary>
    /// Localised keys by algorithm, password and engine: a key costs a megabyte of hashing, and
    /// providers are made for each request.
    /// </summary>
    private static readonly System.Collections.Concurrent.ConcurrentDictionary<(string, string, string), byte[]> Keys = new();

    private readonly byte[] password;
    private readonly HashAlgorithmName algorithm;

    protected HashAuthenticationProvider(OctetString phrase, HashAlgorithmName algorithm, int digestLength)
    {
        password = phrase.GetRaw();
        this.algorithm = algorithm;
        DigestLength = digestLength;
    }

    public int DigestLength { get; }

    /// <summary>
    /// Ku = H(the password repeated to 1 048 576 octets); Kul = H(Ku | engineID | Ku).
    /// </summary>
    public byte[] PasswordToKey(byte[] secret, byte[] engineId)
    {
        if (secret.Length == 0)
            throw new ArgumentException("empty password", nameof(secret));
        return Keys.GetOrAdd((algorithm.Name!, Convert.ToHexString(secret), Convert.ToHexString(engineId)), _ => Localize(secret, engineId));
    }

    private byte[] Localize(byte[] secret, byte[] engineId)
    {
        using var hash = IncrementalHash.CreateHash(algorithm);
        var block = new byte[64];
        var index = 0;
        for (var count = 0; count < 1048576; count += 64)
        {
            for (var i = 0; i < 64; i++)
                block[i] = secret[index++ % secret.Length];
            hash.AppendData(block);
        }
        var ku = hash.GetHashAndReset();
        hash.AppendData(ku);
        hash.AppendData(engineId);
        hash.AppendData(ku);
        return hash.GetHashAndReset();
    }

    public byte[] ComputeHash(ReadOnlySpan<byte> message, byte[] engineId)
    {
        using var hmac = IncrementalHash.CreateHMAC(algorithm, PasswordToKey(password, engineId));
        hmac.AppendData(message);
        return hmac.GetHashAndReset()[..DigestLength];
    }
}

public sealed class MD5AuthenticationProvider(OctetString phrase) : HashAuthenticationProvider(phrase, HashAlgorithmName.MD5, 12);

public sealed class SHA1AuthenticationProvider(OctetString phrase) : HashAuthenticationProvider(phrase, HashAlgorithmName.SHA1, 12);

public sealed class SHA256AuthenticationProvider(OctetString phrase) : HashAuthenticationProvider(phrase, HashAlgorithmName.SHA256, 24);

public sealed class SHA384AuthenticationProvider(OctetString phrase) : HashAuthenticationProvider(phrase, HashAlgorithmName.SHA384, 32);

public sealed class SHA512AuthenticationProvider(OctetString phrase) : HashAuthenticationProvider(phrase, HashAlgorithmName.SHA512, 48);

/// <summary>
/// No privacy: the scoped PDU travels in clear.
/// </summary>
public sealed class DefaultPrivacyProvider(IAuthenticationProvider auth) : IPrivacyProvider
{
    /// <summary>
    /// Neither authentication nor privacy.
    /// </summary>
    public static readonly IPrivacyProvider DefaultPair = new DefaultPrivacyProvider(DefaultAuthenticationProvider.Instance);

    public IAuthenticationProvider AuthenticationProvider { get; } = auth;

    public OctetString NextSalt(int engineBoots) => OctetString.Empty;

    public ISnmpData Encrypt(ISnmpData data, SecurityParameters parameters) => data;

    public ISnmpData Decrypt(ISnmpData data, SecurityParameters parameters)
        => data is Sequence ? data : throw new DecryptionException("encrypted data for a user without privacy");
}

/// <summary>
/// Privacy with a key localised from the privacy password by the authentication hash.
/// </summary>
public abstract class CipherPrivacyProvider : IPrivacyProvider
{
    private readonly byte[] password;
    private long salt = Random.Shared.NextInt64();

    protected CipherPrivacyProvider(OctetString phrase, IAuthenticationProvider auth)
    {
        if (auth is DefaultAuthenticationProvider)
            throw new ArgumentException("privacy needs authentication", nameof(auth));
        password = phrase.GetRaw();
        AuthenticationProvider = auth;
    }

    public IAuthenticationProvider AuthenticationProvider { get; }

    /// <summary>
    /// Octets of localised key material the cipher needs.
    /// </summary>
    protected abstract int KeyMaterialLength { get; }

    protected long NextSaltValue() => Interlocked.Increment(ref salt);

    public abstract OctetString NextSalt(int engineBoots);

    protected abstract byte[] Encrypt(byte[] key, byte[] plain, SecurityParameters parameters);

    protected abstract byte[] Decrypt(byte[] key, byte[] cipher, SecurityParameters parameters);

    /// <summary>
    /// Kul of the privacy password, lengthened when the cipher needs more than one digest.
    /// </summary>
    protected byte[] Key(byte[] engineId)
    {
        var key = AuthenticationProvider.PasswordToKey(password, engineId);
        while (key.Length < KeyMaterialLength)
            key = [.. key, .. ExtendKey(key, engineId)];
        return key;
    }

    /// <summary>
    /// The octets appended to a key shorter than the cipher needs.
    /// </summary>
    protected virtual byte[] ExtendKey(byte[] key, byte[] engineId) => AuthenticationProvider.PasswordToKey(key, engineId);

    public ISnmpData Encrypt(ISnmpData data, SecurityParameters parameters)
        => new OctetString(Encrypt(Key(parameters.EngineId!.GetRaw()), data.ToBytes(), parameters));

    public ISnmpData Decrypt(ISnmpData data, SecurityParameters parameters)
    {
        if (data is not OctetString encrypted)
            throw new DecryptionException("the scoped PDU is not encrypted");
        try
        {
            var plain = Decrypt(Key(parameters.EngineId!.GetRaw()), encrypted.GetRaw(), parameters);
            using var stream = new MemoryStream(plain);
            var result = DataFactory.CreateSnmpData(stream.ReadByte(), stream);
            return result is Sequence ? result : throw new DecryptionException("decrypted data is no scoped PDU");
        }
        catch (Exception ex) when (ex is not DecryptionException)
        {
            throw new DecryptionException("decryption failed", ex);
        }
    }

    protected static byte[] BigEndian(long value, int length)
    {
        var bytes = new byte[length];
        for (var i = length - 1; i >= 0; i--, value >>= 8)
            bytes[i] = (byte)value;
        return bytes;
    }
}

/// <summary>
/// CBC-DES: key = Kul[0..8], IV = Kul[8..16] XOR salt; salt = engineBoots | counter.
/// </summary>
public sealed class DESPrivacyProvider(OctetString phrase, IAuthenticationProvider auth) : CipherPrivacyProvider(phrase, auth)
{
    public static bool IsSupported => true;

    protected override int KeyMaterialLength => 16;

    public override OctetString NextSalt(int engineBoots)
        => new([.. BigEndian(engineBoots, 4), .. BigEndian(NextSaltValue(), 4)]);

    protected override byte[] Encrypt(byte[] key, byte[] plain, SecurityParameters parameters)
        => CbcCipher.Run(DES.Create(), key[..8], key[8..16], parameters.PrivacyParameters!.GetRaw(), plain, encrypt: true);

    protected override byte[] Decrypt(byte[] key, byte[] cipher, SecurityParameters parameters)
        => CbcCipher.Run(DES.Create(), key[..8], key[8..16], parameters.PrivacyParameters!.GetRaw(), cipher, encrypt: false);
}

/// <summary>
/// CBC-3DES-EDE: key = Kul'[0..24], IV = Kul'[24..32] XOR salt, Kul' lengthened by localising Kul
/// again.
/// </summary>
public sealed class TripleDESPrivacyProvider(OctetString phrase, IAuthenticationProvider auth) : CipherPrivacyProvider(phrase, auth)
{
    protected override int KeyMaterialLength => 32;

    public override OctetString NextSalt(int engineBoots)
        => new([.. BigEndian(engineBoots, 4), .. BigEndian(NextSaltValue(), 4)]);

    protected override byte[] Encrypt(byte[] key, byte[] plain, SecurityParameters parameters)
        => CbcCipher.Run(TripleDES.Create(), key[..24], key[24..32], parameters.PrivacyParameters!.GetRaw(), plain, encrypt: true);

    protected override byte[] Decrypt(byte[] key, byte[] cipher, SecurityParameters parameters)
        => CbcCipher.Run(TripleDES.Create(), key[..24], key[24..32], parameters.PrivacyParameters!.GetRaw(), cipher, encrypt: false);
}

internal static class CbcCipher
{
    public static byte[] Run(SymmetricAlgorithm cipher, byte[] key, byte[] preIv, byte[] salt, byte[] data, bool encrypt)
    {
        using (cipher)
        {
            if (salt.Length != 8)
                throw new DecryptionException("privacy parameters must be 8 octets");
            var iv = new byte[8];
            for (var i = 0; i < 8; i++)
                iv[i] = (byte)(preIv[i] ^ salt[i]);
            cipher.Key = key;
            if (encrypt)
            {
                var padded = new byte[(data.Length + 7) / 8 * 8];
                data.CopyTo(padded, 0);
                return cipher.EncryptCbc(padded, iv, PaddingMode.None);
            }
            if (data.Length % 8 != 0)
                throw new DecryptionException("encrypted data is not a multiple of 8 octets");
            return cipher.DecryptCbc(data, iv, PaddingMode.None);
        }
    }
}

/// <summary>
/// CFB128-AES: key = Kul[0..KeyBytes], IV = engineBoots | engineTime | salt (64-bit counter).
/// </summary>
public abstract class AESPrivacyProviderBase(OctetString phrase, IAuthenticationProvider auth, int keyBytes) : CipherPrivacyProvider(phrase, auth)
{
    public static bool IsSupported => true;

    protected override int KeyMaterialLength => keyBytes;

    public override OctetString NextSalt(int engineBoots) => new(BigEndian(NextSaltValue(), 8));

    /// <summary>
    /// Blumenthal key extension: Kul | H(Kul) | H(H(Kul))...
    /// </summary>
    protected override byte[] ExtendKey(byte[] key, byte[] engineId)
    {
        var digest = HashOf([]).Length;
        return HashOf(key[^digest..]);
    }

    private byte[] HashOf(byte[] data) => AuthenticationProvider switch
    {
        MD5AuthenticationProvider => MD5.HashData(data),
        SHA1AuthenticationProvider => SHA1.HashData(data),
        SHA256AuthenticationProvider => SHA256.HashData(data),
        SHA384AuthenticationProvider => SHA384.HashData(data),
        _ => SHA512.HashData(data),
    };

    protected override byte[] Encrypt(byte[] key, byte[] plain, SecurityParameters parameters) => Cfb(key, plain, parameters, encrypt: true);

    protected override byte[] Decrypt(byte[] key, byte[] cipher, SecurityParameters parameters) => Cfb(key, cipher, parameters, encrypt: false);

    private byte[] Cfb(byte[] key, byte[] input, SecurityParameters parameters, bool encrypt)
    {
        var salt = parameters.PrivacyParameters!.GetRaw();
        if (salt.Length != 8)
            throw new DecryptionException("privacy parameters must be 8 octets");
        byte[] register = [.. BigEndian(parameters.EngineBoots!.ToInt32(), 4), .. BigEndian(parameters.EngineTime!.ToInt32(), 4), .. salt];
        using var aes = Aes.Create();
        aes.Key = key[..keyBytes];
        var output = new byte[input.Length];
        for (var offset = 0; offset < input.Length; offset += 16)
        {
            var stream = aes.EncryptEcb(register, PaddingMode.None);
            var n = Math.Min(16, input.Length - offset);
            for (var i = 0; i < n; i++)
                output[offset + i] = (byte)(input[offset + i] ^ stream[i]);
            register = encrypt ? output[offset..(offset + n)] : input[offset..(offset + n)];
            if (n < 16)
                break;
        }
        return output;
    }
}

public sealed class AESPrivacyProvider(OctetString phrase, IAuthenticationProvider auth) : AESPrivacyProviderBase(phrase, auth, 16);

public sealed class AES192PrivacyProvider(OctetString phrase, IAuthenticationProvider auth) : AESPrivacyProviderBase(phrase, auth, 24);

public sealed class AES256PrivacyProvider(OctetString phrase, IAuthenticationProvider auth) : AESPrivacyProviderBase(phrase, auth, 32);

public static class PrivacyProviderExtension
{
    /// <summary>
    /// True when the message needs no authentication or its digest matches; the digest is taken
    /// over the message with the authentication parameters zeroed (RFC 3414 6.3.2).
    /// </summary>
    public static bool VerifyHash(this IPrivacyProvider privacy, VersionCode version, Header header,
        SecurityParameters parameters, ISnmpData data, byte[]? length)
    {
        if (version != VersionCode.V3 || (header.SecurityLevel & Levels.Authentication) == 0)
            return true;
        var auth = privacy.AuthenticationProvider;
        if (auth.DigestLength == 0 || parameters.AuthenticationParameters is null || parameters.EngineId is null)
            return false;
        var bytes = Messaging.MessageCodec.Encode(version, header, parameters, data, length, zeroAuthentication: true);
        var expected = auth.ComputeHash(bytes, parameters.EngineId.GetRaw());
        return CryptographicOperations.FixedTimeEquals(expected, parameters.AuthenticationParameters.GetRaw());
    }
}
