/*
 * Shared registry that answers every user name with the library's default privacy pair and no
 * user-specific provider.
 */
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Security;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized
{
    internal class UserRegistryEmpty : IUserRegistry
    {
        public static IUserRegistry Instance = new UserRegistryEmpty();

        private UserRegistryEmpty() { }

        public IPrivacyProvider Find(OctetString userName)
        {
            return DefaultPrivacyProvider.DefaultPair;
        }

        public string ToDebugString()
        {
            return "UserRegistry: Empty";
        }
    }
}
