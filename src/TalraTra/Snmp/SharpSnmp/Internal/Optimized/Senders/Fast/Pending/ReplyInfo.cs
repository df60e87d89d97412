/*
 * Wraps one received UDP datagram together with the agent address it came from. Decoding is
 * deferred until Parse receives the user registry and the expected message id of the matching
 * pending request. Parse decodes the bytes with the injected parser and, unless the config
 * disables the check, rejects any message whose id differs from the expected one; every failure is
 * logged and returns null. The nested Factory builds instances from UdpReply packets and, when no
 * config is injected, uses one that checks message ids.
 */
using Lextm.SharpSnmpLib.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Snmp.IO.Definition.Address;
using TalraTra.Snmp.IO.Definition;
using TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Channels;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Pending;

internal class ReplyInfo : IReplyInfo
{
    private readonly ReadOnlyMemory<byte> buffer;
    private readonly IMessageParser messageParser;
    private readonly IReplyInfoConfig replyInfoConfig;
    private readonly ILogger logger;

    public ReplyInfo(SnmpAddress address, ReadOnlyMemory<byte> buffer, IMessageParser messageParser, IReplyInfoConfig replyInfoConfig, ILogger logger)
    {
        this.Address = address;
        this.buffer = buffer;
        this.messageParser = messageParser;
        this.replyInfoConfig = replyInfoConfig;
        this.logger = logger;
    }

    /// <summary>
    /// Address from the agent where the reply comes from.
    /// </summary>
    public SnmpAddress Address { get; }

    /// <summary>
    /// The size of the raw datagram in bytes, taken before any parsing.
    /// </summary>
    public long MessageSize => this.buffer.Length;

    public SendAndReceiveResult? Parse(IUserRegistry userRegistry, MessageId_Values messageId)
    {
        var snmpMessage = this.messageParser.ParseMessage(this.buffer, userRegistry);
        // A null from the parser means the bytes could not be decoded with this registry, and the
        // caller gets null rather than an exception.
        if (snmpMessage is null)
        {
            this.logger.LogError("Unable to parse message for {addr} {userreg}", this.Address, userRegistry.ToDebugString());
            return null;
        }
        else
        {
            if (this.replyInfoConfig.CheckMessageId)
            {
                // For example, if 42 is expected and the reply carries 41, the mismatch is logged
                // and null is returned, so a stale reply is not accepted.
                if (snmpMessage.MessageId() != (int)messageId)
                {
                    this.logger.LogError(
                        "Unexpected MessageId for {addr} {userreg} {expectedMsgId} {actualMsgId}",
                        this.Address, userRegistry.ToDebugString(), messageId, snmpMessage.MessageId());
                    return null;
                }
            }
            return SendAndReceiveResult.Factory.Ok(snmpMessage);
        }
    }

    public class Factory : IReplyInfoFactory
    {
        private readonly IMessageParser messageParser;
        private readonly ILogger<Factory> logger;
        private readonly IReplyInfoConfig replyInfoConfig;

        public Factory(IMessageParser messageParser, ILogger<Factory>? logger = null, IReplyInfoConfig? replyInfoConfig = null)
        {
            this.messageParser = messageParser;
            this.logger = logger ?? new NullLogger<Factory>();
            this.replyInfoConfig = replyInfoConfig ?? new ReplyInfoConfigDefault();
        }

        /// <summary>
        /// Always returns a new instance despite the nullable return type, and performs no
        /// validation of the packet.
        /// </summary>
        public IReplyInfo? TryCreate(UdpReply packet)
        {
            return new ReplyInfo(packet.SnmpAddress, packet.Buffer, this.messageParser, this.replyInfoConfig, this.logger);
        }

        /// <summary>
        /// This config is used when none is injected and turns the message-id check on.
        /// </summary>
        public class ReplyInfoConfigDefault : IReplyInfoConfig
        {
            public bool CheckMessageId => true;
        }
    }

    public interface IReplyInfoFactory
    {
        IReplyInfo? TryCreate(UdpReply packet);
    }
}
