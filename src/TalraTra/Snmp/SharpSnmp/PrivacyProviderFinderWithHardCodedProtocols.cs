/*
 * Builds the SNMPv3 security provider for a connection from configured protocol names and
 * passwords. GetPrivacyProvider resolves the authentication provider first and passes it into the
 * privacy lookup, so each privacy provider returned wraps that authentication choice.
 */
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Security;
using TalraTra.Snmp.Definition;

namespace TalraTra.Snmp.SharpSnmp
{
    /// <summary>
    /// Maps configured SNMPv3 protocol names to SharpSnmpLib providers; names are matched
    /// case-insensitively, null names give no authentication or no privacy, and unrecognised names
    /// fail.
    /// </summary>
    public sealed class PrivacyProviderFinder : IPrivacyProviderFinder
    {
        public IAuthenticationProvider GetAuthenticationProviderByName(string? authentication, string? phrase)
        {
            // The null-conditional upper-casing lets "md5" or "Md5" match, while a null name fails
            // both comparisons and reaches the null check below.
            if (authentication?.ToUpperInvariant() == "MD5")
            {
                return new MD5AuthenticationProvider(new OctetString(phrase));
            }
            if (authentication?.ToUpperInvariant() == "SHA1")
            {
                return new SHA1AuthenticationProvider(new OctetString(phrase));
            }
            if (authentication is null)
            {
                return DefaultAuthenticationProvider.Instance;
            }
            // Reached only for a non-null name other than MD5 or SHA1, such as "SHA256", so it is
            // not treated like a missing name.
            throw new System.ArgumentException($"Unknown SNMPv3 authentication protocol '{authentication}'", nameof(authentication));
        }

        public IPrivacyProvider GetPrivacyProvider(IProtocolSettingsV3 protocolSettings)
        {
            // Authentication is resolved first because each privacy provider is constructed around
            // it; an unknown authentication name throws before the privacy name is examined.
            var auth = GetAuthenticationProviderByName(protocolSettings.AuthenticationProtocol, protocolSettings.AuthenticationPassword);
            return GetPrivacyProviderByName(auth, protocolSettings.PrivacyProtocol, protocolSettings.PrivacyPassword);
        }

        public IPrivacyProvider GetPrivacyProviderByName(IAuthenticationProvider auth, string? privProtocol, string? privPwd)
        {
            if (privProtocol?.ToUpperInvariant() == "DES")
            {
                if (!DESPrivacyProvider.IsSupported)
                {
                    System.Console.WriteLine("DESPrivacyProvider not Supported");
                }
                return new DESPrivacyProvider(new OctetString(privPwd), auth);
            }
            if (privProtocol?.ToUpperInvariant() == "AES128")
            {
                if (!AESPrivacyProviderBase.IsSupported)
                {
                    System.Console.WriteLine("AESPrivacyProviderBase not Supported");
                }
                // "AES128" is the only AES spelling accepted, case aside; a name such as "AES256"
                // falls through to the exception.
                return new AESPrivacyProvider(new OctetString(privPwd), auth);
            }
            // No privacy name yields no encryption but keeps the chosen authentication; any other
            // name fails.
            if (privProtocol is null)
            {
                return new DefaultPrivacyProvider(auth);
            }
            throw new System.ArgumentException($"Unknown SNMPv3 privacy protocol '{privProtocol}'", nameof(privProtocol));
        }

    }
}
