using System.Text;

namespace TalraTra.Client.Modules.Snmp;

/// <summary>
/// The text encoding a remote command names in its ContentType (a code page name such as
/// "UTF-8" or "ISO-8859-1"); UTF-8 when it names none or one this platform does not know.
/// </summary>
public static class EncodingHelper
{
    public static Encoding GetEncoding(string contentType)
    {
        try
        {
            return string.IsNullOrEmpty(contentType) ? Encoding.UTF8 : Encoding.GetEncoding(contentType);
        }
        catch (ArgumentException)
        {
            return Encoding.UTF8;
        }
    }
}
