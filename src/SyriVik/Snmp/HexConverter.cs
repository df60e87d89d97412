/*
 * Parses hex text into bytes, two characters per byte with the high nibble first, accepting upper
 * and lower case digits.
 */
namespace SyriVik.Snmp;

public static class HexConverter
{
    /// <param name="hexString"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    public static ReadOnlySpan<byte> FromHexStringToByteArray(ReadOnlySpan<char> hexString)
    {
        return ToByteArray(hexString);
    }

    /// <param name="hex"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    public static ReadOnlySpan<byte> ToByteArray(ReadOnlySpan<char> hex)
    {

        // Maps one hex digit to 0–15; any other character throws a plain Exception.
        int HexCharToInt(char ch)
        {
            if (ch >= '0' && ch <= '9')
                return ch - '0';
            if (ch >= 'A' && ch <= 'F')
                return (10 + ch - 'A');
            if (ch >= 'a' && ch <= 'f')
                return (10 + ch - 'a');
            throw new Exception("HexCharToInt: input out of range for Hex value");
        }

        // An odd length throws before any parsing, since the last byte would lack its low nibble.
        if (hex.Length % 2 != 0)
            throw new Exception("Lenght of string must be even");

        byte[] bytes = new byte[hex.Length / 2];
        for (int i = 0; i < hex.Length / 2; ++i)
        {
            int i2 = i * 2;
            int nib0 = HexCharToInt(hex[i2]);
            int nib1 = HexCharToInt(hex[i2 + 1]);
            // e.g. "3f" gives 3*16 + 15 = 63.
            int val = (nib0 * 16) + nib1;
            bytes[i] = (byte)val;
        }
        return bytes;
    }

}
