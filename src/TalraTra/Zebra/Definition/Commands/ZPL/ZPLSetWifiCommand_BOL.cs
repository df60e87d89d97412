/*
 * Fills the WiFi template with the EESID and either the plain password or a derived WPA2
 * pre-shared key. The key uses PBKDF2 with HMAC-SHA1, 4096 rounds and the UTF-8 EESID as salt. It
 * yields 32 bytes, written as 64 uppercase hex characters.
 */
using System.Security.Cryptography;
using System.Text;

namespace TalraTra.Zebra.Definition.Commands.ZPL
{
    public class ZPLSetWifiCommand_BOL : SetZPLCommand
    {
        public ZPLSetWifiCommand_BOL(ZbrWifiSettings settings, bool clear) :
            base(String.Format(ZbrCommandStrings.ZPL_SetWifiCommand_BOL,
                settings.EESID,
                clear ? settings.Password : Wpa2DerivePSK(settings.Password, settings.EESID)))
        {
        }

        private static string Wpa2DerivePSK(string master, string sid)
        {
            byte[] salt = Encoding.UTF8.GetBytes(sid);
            using var algorithm = new Rfc2898DeriveBytes(master, salt, 4096, HashAlgorithmName.SHA1);
            return Convert.ToHexString(algorithm.GetBytes(32));
        }
    }
}
