/*
 * Supplies, under the name "SHA384", a SharpSnmpLib SHA-384 authentication provider built from the
 * given passphrase wrapped as an OctetString.
 */
namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Auth
{
	using Lextm.SharpSnmpLib;
	using Lextm.SharpSnmpLib.Security;
    using TalraTra.Snmp.SharpSnmp.Auth;

    internal class SHA384AuthProvider : IAuthProvider
	{
		public string AuthName => "SHA384";

		public IAuthenticationProvider GetAuthenticationProvider(string phrase)
		{
			return new SHA384AuthenticationProvider(new OctetString(phrase));
		}
	}
}
