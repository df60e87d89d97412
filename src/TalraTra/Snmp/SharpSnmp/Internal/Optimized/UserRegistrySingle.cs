/*
 * Holds one user's privacy provider and answers lookups for that user name only. For any other
 * name it returns the default pair. An empty user name combined with a default privacy provider is
 * collapsed into the shared empty registry.
 */
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Security;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized
{
    internal class UserRegistrySingle : IUserRegistry
    {
        private readonly OctetString userName;
        private readonly IPrivacyProvider privacy;

        /// <summary>
        /// Behaves exactly like Create.
        /// </summary>
        public static IUserRegistry CreateForTest(OctetString userName, IPrivacyProvider privacy)
        {
            if (userName == OctetString.Empty && privacy is DefaultPrivacyProvider)
                return UserRegistryEmpty.Instance;
            return new UserRegistrySingle(userName, privacy);
        }

        public static IUserRegistry Create(OctetString userName, IPrivacyProvider privacy)
        {
            if (userName == OctetString.Empty && privacy is DefaultPrivacyProvider)
                return UserRegistryEmpty.Instance;
            return new UserRegistrySingle(userName, privacy);
        }

        private UserRegistrySingle(OctetString userName, IPrivacyProvider privacy)
        {
            this.userName = userName;
            this.privacy = privacy;
        }

        public string ToDebugString()
        {
            return $"UserRegistry: UserName:{userName} Privacy:{privacy}";
        }

        /// <summary>
        /// A name that does not match the stored one gets the default pair rather than null, so
        /// callers always receive a provider.
        /// </summary>
        public IPrivacyProvider Find(OctetString userName) 
            => this.userName == userName ? privacy : DefaultPrivacyProvider.DefaultPair;
    }
}
