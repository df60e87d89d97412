/*
 * Checks dotted OID text with Oid.TryCreate, then encodes the text itself as a UTF-8 OctetString.
 */
using System.Text;

namespace SyriVik.Snmp.BerTextEncoders;

public class BerTextEncoder_ObjectIdentifier_AsOctetString : IBerTextEncoder
{
    public IBerTextEncoder.ConvertResult Convert(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return IBerTextEncoder.ConvertResult.Error("Empty value");
        }
        // A single leading dot is dropped, so ".1.3.6" is both checked and stored as "1.3.6".
        if (value.StartsWith("."))
        {
            value = value.Substring(1);
        }
        if (Oid.TryCreate(value) is null)
        {
            return IBerTextEncoder.ConvertResult.Error("Invalid OID " + value);
        }
        return IBerTextEncoder.ConvertResult.Success(BerEncoder.OctetString(value, Encoding.UTF8));
    }
}
