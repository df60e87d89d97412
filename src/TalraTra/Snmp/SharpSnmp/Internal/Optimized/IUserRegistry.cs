using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Security;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized;

/// <summary>
/// Looks up security settings for SNMP version 3 users by name.
/// </summary>
internal interface IUserRegistry
{
    /// <summary>
    ///     Finds the specified name.
    /// </summary>
    /// <param name="userName">Name of the user.</param>
    /// <returns>Privacy provider for the user.</returns>
    IPrivacyProvider Find(OctetString userName);

    /// <summary>
    /// Text form of the registry for logging.
    /// </summary>
    string ToDebugString();
}
