/*
 * Maps an authentication name and a pass phrase to a SharpSnmpLib authentication provider.
 */
using Lextm.SharpSnmpLib.Security;

namespace TalraTra.Snmp.SharpSnmp.Auth;

internal interface IAuthProvider
{
    string AuthName { get; }
    IAuthenticationProvider GetAuthenticationProvider(string phrase);
}
