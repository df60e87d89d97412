/*
 * Parses decimal text as a signed 32-bit integer and returns its BER Integer32 encoding; empty
 * input or text outside int range yields an error result.
 */
namespace SyriVik.Snmp.BerTextEncoders;

public class BerTextEncoder_Integer : IBerTextEncoder
{
    public IBerTextEncoder.ConvertResult Convert(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return IBerTextEncoder.ConvertResult.Error("Empty value");
        }
        if (int.TryParse(value, out int val))
        {
            return IBerTextEncoder.ConvertResult.Success(BerEncoder.Integer32(val));
        }
        return IBerTextEncoder.ConvertResult.Error($"Unable to parse {value} to int");
    }
}
