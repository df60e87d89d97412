using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace TalraTra.HPLFP
{
    public static class Base64CompressionHelper
    {
        /// <summary>
        /// Zips the text as one UTF-8 entry and returns the archive as base64, or null on failure.
        /// </summary>
        public static string? ZipBase64(string value)
        {
            try
            {
                using var stream = new MemoryStream();
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                {
                    using var entry = zip.CreateEntry("content.xml").Open();
                    var bytes = Encoding.UTF8.GetBytes(value);
                    entry.Write(bytes, 0, bytes.Length);
                }

                return Convert.ToBase64String(stream.ToArray());
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
