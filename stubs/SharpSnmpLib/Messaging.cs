// Stand-in for Lextm.SharpSnmpLib (NuGet package not served here): v1/v2c community messages
// (RFC 1157, RFC 3416) and v3 messages with USM (RFC 3412, RFC 3414), engine discovery, written
// from the agent's calls in TalraTra.Snmp.SharpSnmp.
using Lextm.SharpSnmpLib.Security;

namespace Lextm.SharpSnmpLib.Messaging;

public enum WalkMode
{
    Default,
    WithinSubtree,
}

public interface ISnmpMessage
{
    VersionCode Version { get; }

    Header Header { get; }

    SecurityParameters Parameters { get; }

    Scope Scope { get; }

    IPrivacyProvider Privacy { get; }

    byte[] ToBytes();
}

public static class SnmpMessageExtension
{
    public static ISnmpPdu Pdu(this ISnmpMessage message) => message.Scope.Pdu;

    public static SnmpType TypeCode(this ISnmpMessage message) => message.Scope.Pdu.TypeCode;

    /// <summary>
    /// msgID for v3, the request-id for v1/v2c.
    /// </summary>
    public static int MessageId(this ISnmpMessage message)
        => message.Version == VersionCode.V3 ? message.Header.MessageId : message.Scope.Pdu.RequestId.ToInt32();
}

/// <summary>
/// Builds and encodes messages.
/// </summary>
internal static class MessageCodec
{
    /// <summary>
    /// v1/v2c: version, community, PDU. v3: version, header, security parameters, scoped PDU (in
    /// clear or encrypted).
    /// </summary>
    public static byte[] Encode(VersionCode version, Header header, SecurityParameters parameters, ISnmpData data,
        byte[]? length, bool zeroAuthentication = false)
    {
        List<ISnmpData> items = version == VersionCode.V3
            ? [new Integer32((int)version), header.ToData(), parameters.ToOctetString(zeroAuthentication), data]
            : [new Integer32((int)version), parameters.UserName, data];
        var message = new Sequence(items);
        if (length != null)
            message.KeepLengthBytes(length);
        using var stream = new MemoryStream();
        stream.WriteByte((byte)SnmpType.Sequence);
        var contents = new MemoryStream();
        foreach (var item in items)
            item.AppendBytesTo(contents);
        stream.Write(message.GetLengthBytes());
        contents.WriteTo(stream);
        return stream.ToArray();
    }

    /// <summary>
    /// A v3 request to the engine with this id, boots and time; authenticated and encrypted as the
    /// privacy provider says.
    /// </summary>
    public static (Header, SecurityParameters, Scope, ISnmpData, byte[]) BuildV3(int messageId, OctetString engineId,
        Integer32 boots, Integer32 time, OctetString userName, OctetString contextName, ISnmpPdu pdu, IPrivacyProvider privacy,
        int maxMessageSize)
    {
        var auth = privacy.AuthenticationProvider;
        var level = Levels.Reportable;
        if (auth.DigestLength > 0)
            level |= Levels.Authentication;
        if (privacy is not DefaultPrivacyProvider)
            level |= Levels.Privacy;
        var header = new Header(messageId, maxMessageSize, level);
        var parameters = new SecurityParameters(engineId, boots, time, userName,
            new OctetString(new byte[auth.DigestLength]), privacy.NextSalt(boots.ToInt32()));
        var scope = new Scope(engineId, contextName, pdu);
        var data = privacy.Encrypt(scope.ToSequence(), parameters);
        var bytes = Encode(VersionCode.V3, header, parameters, data, null);
        if (auth.DigestLength > 0)
        {
            parameters.AuthenticationParameters = new OctetString(auth.ComputeHash(bytes, engineId.GetRaw()));
            bytes = Encode(VersionCode.V3, header, parameters, data, null);
        }
        return (header, parameters, scope, data, bytes);
    }
}

/// <summary>
/// Common shape of every message; a received message keeps its scoped-PDU data as received.
/// </summary>
public abstract class SnmpMessageBase : ISnmpMessage
{
    private readonly ISnmpData data;
    private readonly byte[]? length;
    private byte[]? bytes;

    /// <summary>
    /// A v1/v2c message.
    /// </summary>
    protected SnmpMessageBase(VersionCode version, OctetString community, ISnmpPdu pdu)
    {
        if (version == VersionCode.V3)
            throw new ArgumentException("use the v3 constructor", nameof(version));
        Version = version;
        Header = Header.Empty;
        Parameters = SecurityParameters.Create(community);
        Scope = new Scope(pdu);
        Privacy = DefaultPrivacyProvider.DefaultPair;
        data = pdu;
    }

    /// <summary>
    /// A v3 request to the engine that sent report (or an earlier request to it): its engine id,
    /// boots and time.
    /// </summary>
    protected SnmpMessageBase(int messageId, OctetString userName, OctetString contextName, ISnmpPdu pdu,
        IPrivacyProvider privacy, int maxMessageSize, ISnmpMessage report)
        : this(messageId, report.Parameters.EngineId ?? OctetString.Empty, report.Parameters.EngineBoots ?? new Integer32(0),
            report.Parameters.EngineTime ?? new Integer32(0), userName, contextName, pdu, privacy, maxMessageSize)
    {
    }

    protected SnmpMessageBase(int messageId, OctetString engineId, Integer32 engineBoots, Integer32 engineTime,
        OctetString userName, OctetString contextName, ISnmpPdu pdu, IPrivacyProvider privacy, int maxMessageSize)
    {
        Version = VersionCode.V3;
        Privacy = privacy;
        (Header, Parameters, Scope, data, bytes) = MessageCodec.BuildV3(messageId, engineId, engineBoots, engineTime, userName,
            contextName ?? OctetString.Empty, pdu, privacy, maxMessageSize);
    }

    /// <summary>
    /// A received message from its parts.
    /// </summary>
    protected SnmpMessageBase(VersionCode version, Header header, SecurityParameters parameters, Scope scope,
        IPrivacyProvider privacy, byte[]? length, ISnmpData? data = null)
    {
        Version = version;
        Header = header;
        Parameters = parameters;
        Scope = scope;
        Privacy = privacy;
        this.length = length;
        this.data = data ?? (version == VersionCode.V3 ? scope.ToSequence() : scope.Pdu);
    }

    public VersionCode Version { get; }

    public Header Header { get; }

    public SecurityParameters Parameters { get; }

    public Scope Scope { get; }

    public IPrivacyProvider Privacy { get; }

    public byte[] ToBytes() => bytes ??= MessageCodec.Encode(Version, Header, Parameters, data, length);

    public override string ToString() => $"{GetType().Name} {Version} id {this.MessageId()} {Scope.Pdu.Variables.Count} variables";
}

public sealed class GetRequestMessage : SnmpMessageBase
{
    public GetRequestMessage(int requestId, VersionCode version, OctetString community, IList<Variable> variables)
        : base(version, community, new Pdu(SnmpType.GetRequestPdu, requestId, 0, 0, variables))
    {
    }

    public GetRequestMessage(VersionCode version, int messageId, int requestId, OctetString userName, OctetString contextName,
        IList<Variable> variables, IPrivacyProvider privacy, int maxMessageSize, ISnmpMessage report)
        : base(messageId, userName, contextName, new Pdu(SnmpType.GetRequestPdu, requestId, 0, 0, variables), privacy, maxMessageSize, report)
    {
    }

    public GetRequestMessage(VersionCode version, Header header, SecurityParameters parameters, Scope scope,
        IPrivacyProvider privacy, byte[]? length)
        : base(version, header, parameters, scope, privacy, length)
    {
    }
}

public sealed class GetNextRequestMessage : SnmpMessageBase
{
    public GetNextRequestMessage(int requestId, VersionCode version, OctetString community, IList<Variable> variables)
        : base(version, community, new Pdu(SnmpType.GetNextRequestPdu, requestId, 0, 0, variables))
    {
    }

    public GetNextRequestMessage(VersionCode version, int messageId, int requestId, OctetString userName, OctetString contextName,
        IList<Variable> variables, IPrivacyProvider privacy, int maxMessageSize, ISnmpMessage report)
        : base(messageId, userName, contextName, new Pdu(SnmpType.GetNextRequestPdu, requestId, 0, 0, variables), privacy, maxMessageSize, report)
    {
    }
}

/// <summary>
/// GetBulk carries non-repeaters and max-repetitions where other PDUs carry error-status and
/// error-index.
/// </summary>
public sealed class GetBulkRequestMessage : SnmpMessageBase
{
    public GetBulkRequestMessage(int requestId, VersionCode version, OctetString community, int nonRepeaters,
        int maxRepetitions, IList<Variable> variables)
        : base(version, community, new Pdu(SnmpType.GetBulkRequestPdu, requestId, nonRepeaters, maxRepetitions, variables))
    {
        if (version == VersionCode.V1)
            throw new ArgumentException("v1 has no GetBulk", nameof(version));
    }

    public GetBulkRequestMessage(VersionCode version, int messageId, int requestId, OctetString userName,
        OctetString contextName, int nonRepeaters, int maxRepetitions, IList<Variable> variables, IPrivacyProvider privacy,
        int maxMessageSize, ISnmpMessage report)
        : base(messageId, userName, contextName,
            new Pdu(SnmpType.GetBulkRequestPdu, requestId, nonRepeaters, maxRepetitions, variables), privacy, maxMessageSize, report)
    {
    }
}

public sealed class ResponseMessage : SnmpMessageBase
{
    public ResponseMessage(VersionCode version, Header header, SecurityParameters parameters, Scope scope,
        IPrivacyProvider privacy, bool needAuthentication, byte[]? length)
        : base(version, header, parameters, scope, privacy, length)
    {
    }
}

public sealed class ReportMessage : SnmpMessageBase
{
    public ReportMessage(VersionCode version, Header header, SecurityParameters parameters, Scope scope,
        IPrivacyProvider privacy, byte[]? length)
        : base(version, header, parameters, scope, privacy, length)
    {
    }
}

/// <summary>
/// A v3 message that could not be read (unknown user, failed decryption): its id, user and data.
/// </summary>
public sealed class MalformedMessage : ISnmpMessage
{
    private readonly ISnmpData data;

    public MalformedMessage(int messageId, OctetString user, ISnmpData data)
    {
        this.data = data;
        Header = new Header(messageId, 0, Levels.None);
        Parameters = SecurityParameters.Create(user);
        Scope = new Scope(new Pdu(SnmpType.ResponsePdu, messageId, (int)ErrorCode.GenError, 0, []));
    }

    public VersionCode Version => VersionCode.V3;

    public Header Header { get; }

    public SecurityParameters Parameters { get; }

    public Scope Scope { get; }

    public IPrivacyProvider Privacy => DefaultPrivacyProvider.DefaultPair;

    public byte[] ToBytes() => data.ToBytes();
}

/// <summary>
/// The engine discovery of RFC 3414 4: an unauthenticated, reportable v3 request with empty user
/// and engine id, which the agent answers with a report carrying its engine id, boots and time.
/// </summary>
public sealed class Discovery
{
    public Discovery(int messageId, int requestId, int maxMessageSize, SnmpType type)
    {
        var pdu = new Pdu(type, requestId, 0, 0, []);
        TheDiscoveryMessage = type switch
        {
            SnmpType.GetRequestPdu or SnmpType.GetNextRequestPdu or SnmpType.GetBulkRequestPdu =>
                new DiscoveryMessage(messageId, pdu, maxMessageSize),
            _ => throw new ArgumentException($"no discovery for {type}", nameof(type))
        };
    }

    public ISnmpMessage TheDiscoveryMessage { get; }

    private sealed class DiscoveryMessage(int messageId, ISnmpPdu pdu, int maxMessageSize)
        : SnmpMessageBase(messageId, OctetString.Empty, new Integer32(0), new Integer32(0), OctetString.Empty, OctetString.Empty,
            pdu, DefaultPrivacyProvider.DefaultPair, maxMessageSize);
}

public static class Messenger
{
    private static int requestId = Random.Shared.Next(1, int.MaxValue / 2);
    private static int messageId = Random.Shared.Next(1, int.MaxValue / 2);

    /// <summary>
    /// Each read gives the next request-id.
    /// </summary>
    public static int NextRequestId => Next(ref requestId);

    /// <summary>
    /// Each read gives the next v3 msgID.
    /// </summary>
    public static int NextMessageId => Next(ref messageId);

    private static int Next(ref int counter)
    {
        var next = Interlocked.Increment(ref counter);
        if (next <= 0)
        {
            Interlocked.CompareExchange(ref counter, 1, next);
            next = Interlocked.Increment(ref counter);
        }
        return next;
    }

    /// <summary>
    /// The largest UDP payload over IPv4.
    /// </summary>
    public const int MaxMessageSize = 65507;

    /// <summary>
    /// usmStats counters (RFC 3414 5) named in reports.
    /// </summary>
    public static readonly ObjectIdentifier UnsupportedSecurityLevel = new("1.3.6.1.6.3.15.1.1.1.0");
    public static readonly ObjectIdentifier NotInTimeWindow = new("1.3.6.1.6.3.15.1.1.2.0");
    public static readonly ObjectIdentifier UnknownSecurityName = new("1.3.6.1.6.3.15.1.1.3.0");
    public static readonly ObjectIdentifier UnknownEngineId = new("1.3.6.1.6.3.15.1.1.4.0");
    public static readonly ObjectIdentifier AuthenticationFailure = new("1.3.6.1.6.3.15.1.1.5.0");
    public static readonly ObjectIdentifier DecryptionError = new("1.3.6.1.6.3.15.1.1.6.0");

    public static string GetErrorMessage(ObjectIdentifier id)
    {
        if (id == UnsupportedSecurityLevel) return "unsupported security level";
        if (id == NotInTimeWindow) return "not in time window";
        if (id == UnknownSecurityName) return "unknown security name";
        if (id == UnknownEngineId) return "unknown engine ID";
        if (id == AuthenticationFailure) return "authentication failure";
        if (id == DecryptionError) return "decryption error";
        return "unknown error " + id;
    }
}
