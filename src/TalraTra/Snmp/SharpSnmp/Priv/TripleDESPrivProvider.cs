/*
 * Supplies a 3DES SNMPv3 privacy provider. The privacy password is wrapped as an OctetString and
 * passed, together with the given authentication provider, to the library's
 * TripleDESPrivacyProvider.
 */
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Security;
using System.Security.Cryptography;

namespace TalraTra.Snmp.SharpSnmp.Priv
{
    internal class TripleDESPrivProvider : IPrivProvider
    {
        public string PrivName => "3DES";

        public IPrivacyProvider GetPrivacyProvider(IAuthenticationProvider auth, string privPwd)
        {
            return new TripleDESPrivacyProvider(
                new OctetString(privPwd),
                auth);
        }
    }
}
