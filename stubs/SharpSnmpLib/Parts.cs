// Stand-in for Lextm.SharpSnmpLib (NuGet package not served here): the v3 message parts of RFC 3412
// (header) and RFC 3414 (USM security parameters), and the scoped PDU.
using Lextm.SharpSnmpLib.Security;

namespace Lextm.SharpSnmpLib;

/// <summary>
/// msgFlags bits (RFC 3412 6.4).
/// </summary>
[Flags]
public enum Levels
{
    None = 0,
    Authentication = 1,
    Privacy = 2,
    Reportable = 4,
}

/// <summary>
/// msgGlobalData: msgID, msgMaxSize, msgFlags, msgSecurityModel (3 = USM).
/// </summary>
public sealed class Header
{
    private readonly Sequence? decoded;

    public static readonly Header Empty = new(0, 0, Levels.None);

    public Header(ISnmpData data)
    {
        if (data is not Sequence seq || seq.Length != 4 || seq[0] is not Integer32 id || seq[1] is not Integer32 max
            || seq[2] is not OctetString flags || flags.GetRaw().Length != 1 || seq[3] is not Integer32)
            throw new SnmpException("malformed v3 header");
        decoded = seq;
        MessageId = id.ToInt32();
        MaxSize = max.ToInt32();
        SecurityLevel = (Levels)flags.GetRaw()[0];
    }

    public Header(int messageId, int maxSize, Levels securityLevel)
    {
        MessageId = messageId;
        MaxSize = maxSize;
        SecurityLevel = securityLevel;
    }

    public int MessageId { get; }

    public int MaxSize { get; }

    public Levels SecurityLevel { get; }

    internal ISnmpData ToData() => decoded ?? new Sequence([
        new Integer32(MessageId), new Integer32(MaxSize), new OctetString([(byte)SecurityLevel]), new Integer32(3)]);
}

/// <summary>
/// UsmSecurityParameters (RFC 3414 2.4), carried in an OCTET STRING; for v1/v2c only the community
/// (as UserName).
/// </summary>
public sealed class SecurityParameters
{
    private readonly OctetString? decoded;
    private readonly Sequence? decodedInner;

    public SecurityParameters(OctetString data)
    {
        ISnmpData inner;
        try
        {
            inner = DataFactory.CreateSnmpData(data.GetRaw());
        }
        catch (Exception ex) when (ex is not SnmpException)
        {
            throw new SnmpException("malformed security parameters", ex);
        }
        if (inner is not Sequence seq || seq.Length != 6 || seq[0] is not OctetString engineId || seq[1] is not Integer32 boots
            || seq[2] is not Integer32 time || seq[3] is not OctetString user || seq[4] is not OctetString auth
            || seq[5] is not OctetString priv)
            throw new SnmpException("malformed security parameters");
        decoded = data;
        decodedInner = seq;
        EngineId = engineId;
        EngineBoots = boots;
        EngineTime = time;
        UserName = user;
        AuthenticationParameters = auth;
        PrivacyParameters = priv;
    }

    public SecurityParameters(OctetString engineId, Integer32 engineBoots, Integer32 engineTime, OctetString userName,
        OctetString authenticationParameters, OctetString privacyParameters)
    {
        EngineId = engineId;
        EngineBoots = engineBoots;
        EngineTime = engineTime;
        UserName = userName;
        AuthenticationParameters = authenticationParameters;
        PrivacyParameters = privacyParameters;
    }

    private SecurityParameters(OctetString community, bool communityOnly)
    {
        UserName = community;
    }

    /// <summary>
    /// The parameters of a v1/v2c message: the community only.
    /// </summary>
    public static SecurityParameters Create(OctetString community) => new(community, communityOnly: true);

    public OctetString? EngineId { get; }

    public Integer32? EngineBoots { get; }

    public Integer32? EngineTime { get; }

    public OctetString UserName { get; }

    public OctetString? AuthenticationParameters { get; set; }

    public OctetString? PrivacyParameters { get; }

    /// <summary>
    /// Set when the message's authentication digest did not match.
    /// </summary>
    public bool IsInvalid { get; set; }

    /// <summary>
    /// The OCTET STRING as sent, or with the authentication parameters zeroed (the form the digest
    /// is computed over, RFC 3414 6.3.1). Received parameters keep their original octets.
    /// </summary>
    internal OctetString ToOctetString(bool zeroAuthentication)
    {
        var auth = AuthenticationParameters ?? OctetString.Empty;
        if (zeroAuthentication)
            auth = new OctetString(new byte[auth.GetRaw().Length]);
        if (decoded != null && !zeroAuthentication)
            return decoded;
        var inner = new Sequence([EngineId ?? OctetString.Empty, EngineBoots ?? new Integer32(0), EngineTime ?? new Integer32(0),
            UserName, auth, PrivacyParameters ?? OctetString.Empty]);
        if (decodedInner != null)
            inner.KeepLengthBytes(decodedInner.GetLengthBytes());
        return new OctetString(inner.ToBytes());
    }
}

/// <summary>
/// ScopedPDU: contextEngineID, contextName, PDU (RFC 3412 6.8); for v1/v2c the PDU alone.
/// </summary>
public sealed class Scope
{
    private readonly Sequence? decoded;

    public Scope(Sequence data)
    {
        if (data.Length != 3 || data[0] is not OctetString engineId || data[1] is not OctetString name || data[2] is not ISnmpPdu pdu)
            throw new SnmpException("malformed scoped PDU");
        decoded = data;
        ContextEngineId = engineId;
        ContextName = name;
        Pdu = pdu;
    }

    public Scope(ISnmpPdu pdu)
    {
        Pdu = pdu;
    }

    public Scope(OctetString contextEngineId, OctetString contextName, ISnmpPdu pdu)
    {
        ContextEngineId = contextEngineId;
        ContextName = contextName;
        Pdu = pdu;
    }

    public OctetString? ContextEngineId { get; }

    public OctetString? ContextName { get; }

    public ISnmpPdu Pdu { get; }

    internal Sequence ToSequence() => decoded ?? new Sequence([ContextEngineId ?? OctetString.Empty, ContextName ?? OctetString.Empty, Pdu]);
}
