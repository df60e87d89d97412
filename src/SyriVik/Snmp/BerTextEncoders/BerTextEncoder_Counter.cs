/*
 * Parses decimal text into an unsigned 32-bit value and returns its BER Counter32 encoding, or an
 * error result when the text is empty or unparseable.
 */
namespace SyriVik.Snmp.BerTextEncoders;

public class BerTextEncoder_Counter : IBerTextEncoder
{
    public IBerTextEncoder.ConvertResult Convert(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return IBerTextEncoder.ConvertResult.Error("Empty value");
        }
        // Negative numbers and values above 4294967295 fail uint.TryParse and fall through to the
        // error result.
        if (uint.TryParse(value, out uint val))
        {
            return IBerTextEncoder.ConvertResult.Success(BerEncoder.Counter32(val));
        }
        return IBerTextEncoder.ConvertResult.Error($"Unable to parse {value} to uint");
    }
}
