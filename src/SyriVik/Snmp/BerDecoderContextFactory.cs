/*
 * Binds one shared IBerDecoder to a BerDecoderConfig, producing contexts that decode
 * PrtLocalizedDescriptionStringTC octet strings with the configured encoding. BerDataBytes carries
 * the raw span from the caller into the decoder without copying until text is produced.
 */
using static SyriVik.Snmp.IBerDecoderContextFactory;

namespace SyriVik.Snmp;

#nullable enable


/// <summary>
/// Being a ref struct, it cannot be stored on the heap or captured in lambdas; ToArray copies the
/// span out when an array is needed.
/// </summary>
public readonly ref struct BerDataBytes
{
    public ReadOnlySpan<byte> Value { get; }

    public byte[] ToArray() => Value.ToArray();

    public BerDataBytes(ReadOnlySpan<byte> berData)
    {
        Value = berData;
    }
}

internal class BerDecoderContextFactory : IBerDecoderContextFactory
{
    private readonly IBerDecoder berDecoder;

    public BerDecoderContextFactory(IBerDecoder berDecoder)
    {
        this.berDecoder = berDecoder;
    }

    public IBerDecoderContext Create(BerDecoderConfig berDecoderConfig) => new BerDecoderContext(berDecoder, berDecoderConfig);

    private class BerDecoderContext : IBerDecoderContext
    {
        private readonly IBerDecoder berDecoder;
        private readonly BerDecoderConfig berDecoderConfig;

        public BerDecoderContext(IBerDecoder berDecoder, BerDecoderConfig berDecoderConfig)
        {
            this.berDecoder = berDecoder;
            this.berDecoderConfig = berDecoderConfig;
        }

        public string GetPrtLocalizedDescriptionStringTC(BerDataBytes berData)
        {
            // A null per-type encoding in the config falls back to DefaultEncoding.
            var use = berDecoderConfig.PrtLocalizedDescriptionStringEncoding ?? berDecoderConfig.DefaultEncoding;
            return berDecoder.GetStringFromOctetString(berData, use);
        }
    }
}
