/*
 * Stores the address text as a BER OctetString of its UTF-8 bytes without parsing it; only empty
 * input is rejected.
 */
using System.Text;

namespace SyriVik.Snmp.BerTextEncoders;

public class BerTextEncoder_IpAddress_AsOctetString : IBerTextEncoder
{
    public IBerTextEncoder.ConvertResult Convert(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return IBerTextEncoder.ConvertResult.Error("Empty value");
        }
        return IBerTextEncoder.ConvertResult.Success(BerEncoder.OctetString(Encoding.UTF8.GetBytes(value)));
    }
}
