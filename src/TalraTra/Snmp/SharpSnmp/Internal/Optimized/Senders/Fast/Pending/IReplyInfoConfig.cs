/*
 * Public setting that decides whether replies are checked against their message id.
 */
namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Pending;

public interface IReplyInfoConfig
{
    bool CheckMessageId { get; }
}
