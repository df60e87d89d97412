/*
 * Supplies, under the name "SHA256", a SharpSnmpLib SHA-256 authentication provider built from the
 * given passphrase wrapped as an OctetString.
 */
namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Auth
{
	using Lextm.SharpSnmpLib;
	using Lextm.SharpSnmpLib.Security;
    using TalraTra.Snmp.SharpSnmp.Auth;

    internal class SHA256AuthProvider : IAuthProvider
	{
		public string AuthName => "SHA256";

		public IAuthenticationProvider GetAuthenticationProvider(string phrase)
		{
			return new SHA256AuthenticationProvider(new OctetString(phrase));
		}
	}
}
