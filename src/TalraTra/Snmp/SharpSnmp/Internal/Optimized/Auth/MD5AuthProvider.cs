/*
 * Supplies, under the name "MD5", a SharpSnmpLib MD5 authentication provider built from the given
 * passphrase wrapped as an OctetString.
 */
namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Auth
{
	using Lextm.SharpSnmpLib;
	using Lextm.SharpSnmpLib.Security;
    using TalraTra.Snmp.SharpSnmp.Auth;

    internal class MD5AuthProvider : IAuthProvider
	{
		public string AuthName => "MD5";

		public IAuthenticationProvider GetAuthenticationProvider(string phrase)
		{
			return new MD5AuthenticationProvider(new OctetString(phrase));
		}
	}
}
