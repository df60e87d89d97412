/*
 * Extension helpers for XmlContent and XML strings: a SHA-1 content hash as uppercase hex, removal
 * of Timestamp elements, and conversion to a zipped Base64 transfer form. The XmlContent overload
 * of RemoveTimestamp delegates to the string overload and keeps the encoding; the Zip64 conversion
 * falls back to the unchanged input when compression yields null.
 */
using TalraTra.HPLFP.Definition;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace TalraTra.HPLFP
{
    public static class XmlContentExtensions
    {
        public static Hash GetHash(this XmlContent xmlContent)
        {
            using (var sha1 = SHA1.Create())
            {
                // The hash covers the UTF-8 bytes of Value whatever xmlContent.Encoding says,
                // giving 20 bytes and thus 40 hex characters.
                byte[] inputBytes = Encoding.UTF8.GetBytes(xmlContent.Value);
                byte[] hashBytes = sha1.ComputeHash(inputBytes);

                var sb = new StringBuilder(hashBytes.Length * 2);
                foreach (byte b in hashBytes)
                {
                    // "X2" writes two uppercase digits per byte, e.g. byte 10 becomes "0A".
                    sb.Append(b.ToString("X2"));
                }
                return new Hash(sb.ToString());
            }
        }

        public static string RemoveTimestamp(this string xmlStr)
        {
            // Lazy match across lines: each Timestamp element is removed on its own, also one that
            // spans lines.
            return Regex.Replace(xmlStr, "<Timestamp[ >].*?</Timestamp>", "", RegexOptions.Singleline);
        }

        public static XmlContent RemoveTimestamp(this XmlContent xml)
        {
            return new XmlContent(xml.Value.RemoveTimestamp(), xml.Encoding);
        }

        public static XmlContent ToTransferObjectZipped64(this XmlContent xmlContent)
        {
            var xmlValue = Base64CompressionHelper.ZipBase64(xmlContent.Value);
            // A null result from the helper leaves the content as it was, with its original
            // encoding.
            if(xmlValue!= null) 
            {
                return new XmlContent(xmlValue, TransferEncoding.Zip64);
            }

            return xmlContent;
        }
    }
}
