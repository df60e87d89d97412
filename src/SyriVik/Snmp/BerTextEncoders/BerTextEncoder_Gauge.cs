/*
 * Turns decimal text into an unsigned 32-bit value and returns its BER Gauge32 encoding; empty
 * text or anything uint.TryParse rejects yields an error result.
 */
using System.Numerics;

namespace SyriVik.Snmp.BerTextEncoders;

public class BerTextEncoder_Gauge : IBerTextEncoder
{
    public IBerTextEncoder.ConvertResult Convert(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return IBerTextEncoder.ConvertResult.Error("Empty value");
        }
        // The accepted range is 0 to 4294967295.
        if (uint.TryParse(value, out uint val))
        {
            return IBerTextEncoder.ConvertResult.Success(BerEncoder.Gauge32(val));
        }
        return IBerTextEncoder.ConvertResult.Error($"Unable to parse {value} to uint");
    }
}
