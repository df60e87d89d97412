/*
 * Converts hex text, optionally dash-separated, into raw bytes with no BER tag or length added.
 */
namespace SyriVik.Snmp.BerTextEncoders;

public class BerTextEncoder_HexByte : IBerTextEncoder
{
    public IBerTextEncoder.ConvertResult Convert(string value)
    {
        if (value is null)
        {
            return IBerTextEncoder.ConvertResult.Error("Empty value");
        }
        // Dashes are stripped, so "0A-1B" reaches HexConverter as "0A1B".
        value = value.Replace("-", string.Empty);
        return IBerTextEncoder.ConvertResult.Success(HexConverter.ToByteArray(value.AsSpan()).ToArray());
    }
}
