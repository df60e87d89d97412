/*
 * Builds immutable SNMP variables from an OID plus a complete BER type-length-value encoding. The
 * constructor copies the bytes, reads the tag and length once, and keeps the data part as a slice
 * of that copy. The string and int helpers encode with BerEncoder in UTF-8 and then parse the
 * result the same way.
 */
using System.Text;

namespace SyriVik.Snmp;

internal class BerSnmpVariableFactory : ISnmpVariableFactory
{
    private static Encoding DefaultEncoding = Encoding.UTF8;

    private class SnmpVariable : ISnmpVariable
    {
        private readonly Oid oid;
        private readonly byte[] bytes;
        private readonly Encoding encoding;
        private readonly Memory<byte> DataMemory;
        private readonly SnmpDataType _DataType;

        public SnmpVariable(Oid oid, ReadOnlySpan<byte> bytes, Encoding encoding)
        {
            this.oid = oid;
            //変換
            this.bytes = bytes.ToArray();
            this.encoding = encoding;

            //1.記述タイプ
            _DataType = (SnmpDataType)this.bytes[0];

            //2. データ長
            //データ長を取得（バイトのみ）
            var pos = 1;
            // Short form is one length byte below 0x80; long form sets the high bit and its low
            // seven bits count the big-endian length bytes that follow, e.g. 04 82 01 2C gives
            // size 0x012C = 300.
            int size = this.bytes[pos++];
            if (size > 0x7f)
            {
                var encCount = size & 0x7f;
                size = 0;
                while (encCount-- > 0)
                {
                    size = (size << 8) | this.bytes[pos++];
                }
            }
            var dataLen = size;
            // Header plus declared length must cover the input exactly; extra or missing bytes
            // throw, with the OID in the message.
            if (pos + dataLen != bytes.Length)
            {
                throw new ArgumentOutOfRangeException($"Invalid bytes: DataLength does not match. Oid:{oid.ToDottedString()} expected len:{dataLen} actual len: {bytes.Length - pos}");
            }

            //データ
            try
            {
                // Slicing the private copy keeps AsData valid after the caller's span is gone and
                // avoids re-parsing.
                DataMemory = this.bytes.AsMemory(pos, dataLen);
            }
            catch(Exception)
            {
                throw;
            }
        }

        public SnmpDataType DataType { get => _DataType; }

        public ReadOnlySpan<byte> AsData() => DataMemory.Span;
        public ReadOnlySpan<byte> AsBytes() => bytes;

        public string ToDottedString() => oid.Value;

        public ReadOnlySpan<char> ToDottedSpan() => oid.Value.AsSpan();

        public Encoding Encoding() => encoding;
    }

    internal static ISnmpVariable CreateFromBytes(Oid oid, ReadOnlySpan<byte> bytes, Encoding encoding) => new SnmpVariable(oid, bytes, encoding);

    public ISnmpVariable CreateFromString(string oid, string value) => CreateFromBytes(Oid.Create(oid), BerEncoder.OctetString(value, DefaultEncoding), DefaultEncoding);

    public ISnmpVariable CreateFromInt(string oid, int value) => CreateFromBytes(Oid.Create(oid), BerEncoder.Integer32(value), DefaultEncoding);
}
