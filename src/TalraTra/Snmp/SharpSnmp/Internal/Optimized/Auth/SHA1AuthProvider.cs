/*
 * Supplies, under the name "SHA1", a SharpSnmpLib SHA-1 authentication provider built from the
 * given passphrase wrapped as an OctetString.
 */
namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Auth
{
	using Lextm.SharpSnmpLib;
	using Lextm.SharpSnmpLib.Security;
    using TalraTra.Snmp.SharpSnmp.Auth;

    internal class SHA1AuthProvider : IAuthProvider
	{
		public string AuthName => "SHA1";

		public IAuthenticationProvider GetAuthenticationProvider(string phrase)
		{
			return new SHA1AuthenticationProvider(new OctetString(phrase));
		}
	}
}
