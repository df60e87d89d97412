/*
 * Decodes the raw bytes of an OctetString value into text with a caller-supplied encoding.
 */
using System.Text;

namespace SyriVik.Snmp;
internal class BerDecoder : IBerDecoder
{

    public BerDecoder()
    {
    }

    public string GetStringFromOctetString(BerDataBytes berData, Encoding encoding)
    {
        return encoding.GetString(berData.ToArray());
    }
}
