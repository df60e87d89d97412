/*
 * Turns a received UDP datagram into an SNMP message object and returns it only when it is a
 * response or report. The public entry copies the buffer, and ParseMessages then reads one
 * BER-encoded message after another from a stream until the stream ends. Each ParseMessage call
 * splits v1/v2c (three elements) from v3 (four elements). For v3, the user name picks a privacy
 * provider from the registry, which decrypts the scoped PDU when needed and checks the hash. Parse
 * errors are logged and turned into a null result rather than thrown to the caller.
 */
using System.IO;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Lextm.SharpSnmpLib.Security;
using TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Channels;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast;

internal class MessageParser : IMessageParser
{
    private readonly ILogger<MessageParser> logger;

    public MessageParser(ILogger<MessageParser> logger = null)
    {
        // Without a logger, a NullLogger discards all output.
        this.logger = logger ?? new NullLogger<MessageParser>();
    }

    private IPrivacyProvider FindPrivacyProvider(IUserRegistry registry, OctetString userName)
    {
        // An empty user name maps to the default provider pair; any other name is looked up in the
        // registry, and the caller treats a null result as an unknown user.
        if (userName == OctetString.Empty)
        {
            return DefaultPrivacyProvider.DefaultPair;
        }

        return registry.Find(userName);
    }

    /// <summary>
    /// first is the tag byte of the next element, already consumed from the stream by the caller,
    /// so DataFactory decodes the rest of the element from that byte.
    /// </summary>
    private ISnmpMessage ParseMessage(int first, Stream stream, IUserRegistry registry)
    {
        logger.LogTrace("ParseMessage: {registry}", registry.ToDebugString());

        var data = DataFactory.CreateSnmpData(first, stream);
        if (data.TypeCode != SnmpType.Sequence)
        {
            logger.LogError("not an SNMP message (not a sequence)");
            throw new SnmpException("not an SNMP message (not a sequence)");
        }
        
        Sequence seq = (Sequence)data;
        
        // Three elements are version, community and PDU (v1/v2c); four are version, header,
        // security parameters and scoped PDU (v3).
        if (seq.Length != 3 && seq.Length != 4)
        {
            logger.LogError("not an SNMP message (wrong length) {length}", seq.Length);
            throw new SnmpException($"not an SNMP message (wrong length) {seq.Length}");
        }

        var version = (VersionCode)((Integer32)seq[0]).ToInt32();
        Header header;
        SecurityParameters parameters;
        IPrivacyProvider privacy;
        Scope scope;
        ISnmpData scopeData;
        if (seq.Length == 3)
        {
            // For v1/v2c there is no header, the community string becomes the security parameters,
            // and the default provider leaves the PDU unencrypted.
            header = Header.Empty;
            parameters = SecurityParameters.Create((OctetString)seq[1]);
            privacy = DefaultPrivacyProvider.DefaultPair;
            scope = new Scope((ISnmpPdu)seq[2]);
        }
        else
        {
            header = new Header(seq[1]);
            logger.LogTrace("header.MaxSize = {maxsize}", header.MaxSize);
            logger.LogTrace("header.MessageId = {messageid}", header.MessageId);
            logger.LogTrace("header.SecurityLevel = {level}", header.SecurityLevel);
            parameters = new SecurityParameters((OctetString)seq[2]);
            logger.LogTrace("parameters.EngineId = {EngineId}", parameters.EngineId?.ToHexString());
            logger.LogTrace("parameters.EngineBoots = {EngineBoots}", parameters.EngineBoots);
            logger.LogTrace("parameters.EngineTime = {EngineTime}", parameters.EngineTime);
            logger.LogTrace("parameters.UserName = {UserName}", parameters.UserName.ToString());
            var userPrivacy = FindPrivacyProvider(registry, parameters.UserName);
            // An unknown user gives a MalformedMessage carrying the message id, user name and raw
            // scoped data, returned rather than thrown.
            if (userPrivacy == null)
            {
                logger.LogError("Unable to find user {username} in {registry}", parameters.UserName,
                    registry.ToDebugString());
                return new MalformedMessage(header.MessageId, parameters.UserName, seq[3]);
            }

            privacy = userPrivacy;
            scopeData = seq[3];
            // An octet string is an encrypted scoped PDU and a sequence is a plain one; any other
            // type is rejected.
            switch (scopeData.TypeCode)
            {
                case SnmpType.OctetString:
                    logger.LogTrace("V3 encrypted");
                    try
                    {
                        scope = new Scope((Sequence)privacy.Decrypt(seq[3], parameters)!);
                        logger.LogTrace("scope.ContextEngineId = {ContextEngineId}", scope.ContextEngineId?.ToHexString());
                        logger.LogTrace("scope.ContextName = {ContextName}", scope.ContextName?.ToString());
                    }
                    catch (DecryptionException)
                    {
                        // A decryption failure also gives a MalformedMessage instead of an
                        // exception.
                        return new MalformedMessage(header.MessageId, parameters.UserName, seq[3]);
                    }

                    break;
                case SnmpType.Sequence:
                    logger.LogTrace("V3 not encrypted");

                    scope = new Scope((Sequence)scopeData);
                    logger.LogTrace("scope.ContextEngineId = {ContextEngineId}", scope.ContextEngineId?.ToHexString());
                    logger.LogTrace("scope.ContextName = {ContextName}", scope.ContextName?.ToString());
                    break;
                default:
                    throw new SnmpException("invalid v3 packets scoped data: " + scopeData.TypeCode);
            }

            // A failed hash check does not reject the message; it only sets IsInvalid on the
            // parameters, leaving the decision to whoever reads them.
            if (!privacy.VerifyHash(version, header, parameters, seq[3], seq.GetLengthBytes()))
            {
                parameters.IsInvalid = true;
            }
        }

        // Only response, report and get-request PDUs become messages; every other PDU type throws.
        var type = scope.Pdu.TypeCode;
        try
        {
            switch (type)
            {
                case SnmpType.ResponsePdu:
                    return new ResponseMessage(version, header, parameters, scope, privacy, false,
                        seq.GetLengthBytes());
                case SnmpType.ReportPdu:
                    return new ReportMessage(version, header, parameters, scope, privacy, seq.GetLengthBytes());
                case SnmpType.GetRequestPdu:
                    return new GetRequestMessage(version, header, parameters, scope, privacy, seq.GetLengthBytes());
                default:
                    throw new SnmpException("unsupported pdu: " + type);
            }
        }
        catch (Exception ex)
        {
            // SnmpExceptions pass through unchanged, while any other failure in a message
            // constructor is wrapped, so callers see a single exception type.
            if (ex is SnmpException)
            {
                throw;
            }

            throw new SnmpException("message construction exception", ex);
        }
    }

    private IList<ISnmpMessage> ParseMessages(byte[] buffer, int index, int length, IUserRegistry registry)
    {
        if (buffer == null)
        {
            throw new ArgumentNullException("buffer");
        }

        if (registry == null)
        {
            throw new ArgumentNullException("registry");
        }

        IList<ISnmpMessage> messages = new List<ISnmpMessage>();
        // The stream covers only buffer[index..index+length). Each loop reads one tag byte and
        // ParseMessage consumes the rest of that message, so concatenated messages are parsed in
        // order until ReadByte returns -1.
        using (Stream stream = new MemoryStream(buffer, index, length, true))
        {
            int first;
            while ((first = stream.ReadByte()) != -1)
            {
                messages.Add(ParseMessage(first, stream, registry));
            }

            return messages;
        }
    }

    /// <summary>
    /// ToArray copies the memory into a new array. A parse error in any message, an empty buffer,
    /// or a first message that is neither response nor report all give null; messages after the
    /// first are parsed but not returned.
    /// </summary>
    public ISnmpMessage? ParseMessage(ReadOnlyMemory<byte> buffer, IUserRegistry userRegistry)
    {
        IList<ISnmpMessage> messages;

        try
        {
            messages = ParseMessages(buffer.ToArray(), 0, buffer.Length, userRegistry);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Exception while ParseMessage");
            return null;
        }

        if (messages.Count == 0)
        {
            return null;
        }

        var message = messages[0];
        var type = message.TypeCode();

        if (type == SnmpType.ResponsePdu || type == SnmpType.ReportPdu)
        {
            return message;
        }

        return null;
    }

    public ISnmpMessage? ParseMessage(UdpReply result, IUserRegistry userRegistry)
    {
        // Only the reply's buffer is used.
        return ParseMessage(result.Buffer, userRegistry);
    }
}
