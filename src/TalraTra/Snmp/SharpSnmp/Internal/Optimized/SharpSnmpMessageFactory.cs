using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Lextm.SharpSnmpLib.Security;
using TalraTra.Snmp.Definition;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized;

/// <summary>
/// Builds the get requests of one OID, v1/v2c with a community, v3 on a report from the agent.
/// </summary>
internal static class SharpSnmpMessageFactory
{
    public static VersionCode ToVersionCode(this SnmpVersion version) => version switch
    {
        SnmpVersion.V1 => VersionCode.V1,
        SnmpVersion.V2c => VersionCode.V2,
        _ => VersionCode.V3
    };

    private static List<Variable> Single(SnmpOid oid) => [new Variable(new ObjectIdentifier(oid.ToDottedString()))];

    public static GetRequestMessage Create_GetRequestMessageV1V2(SnmpVersion version, string community, SnmpOid oid)
        => new(Messenger.NextRequestId, version.ToVersionCode(), new OctetString(community), Single(oid));

    public static GetRequestMessage Create_GetRequestMessageV3(string username, string contextName, SnmpOid oid,
        IPrivacyProvider privacy, ISnmpMessage report)
        => new(VersionCode.V3, Messenger.NextMessageId, Messenger.NextRequestId, new OctetString(username ?? ""),
            new OctetString(contextName ?? ""), Single(oid), privacy, Messenger.MaxMessageSize, report);

    public static GetNextRequestMessage Create_GetNextRequestMessageV3(string username, string contextName, SnmpOid oid,
        IPrivacyProvider privacy, ISnmpMessage report)
        => new(VersionCode.V3, Messenger.NextMessageId, Messenger.NextRequestId, new OctetString(username ?? ""),
            new OctetString(contextName ?? ""), Single(oid), privacy, Messenger.MaxMessageSize, report);
}
