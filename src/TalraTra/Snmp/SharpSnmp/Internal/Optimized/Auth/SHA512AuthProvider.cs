/*
 * Supplies, under the name "SHA512", a SharpSnmpLib SHA-512 authentication provider built from the
 * given passphrase wrapped as an OctetString.
 */
namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Auth
{
    using Lextm.SharpSnmpLib;
    using Lextm.SharpSnmpLib.Security;
    using TalraTra.Snmp.SharpSnmp.Auth;

    internal class SHA512AuthProvider : IAuthProvider
    {
		public string AuthName => "SHA512";

		public IAuthenticationProvider GetAuthenticationProvider(string phrase)
		{
			return new SHA512AuthenticationProvider(new OctetString(phrase));
		}
	}
}
