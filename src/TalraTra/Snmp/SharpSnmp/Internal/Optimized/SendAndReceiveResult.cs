using Lextm.SharpSnmpLib.Messaging;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized;

/// <summary>
/// The reply to a request, or a timeout.
/// </summary>
internal sealed class SendAndReceiveResult
{
    private readonly ISnmpMessage? message;

    private SendAndReceiveResult(ISnmpMessage? message)
    {
        this.message = message;
    }

    public bool IsTimeout => message is null;

    public T Map<T>(Func<ISnmpMessage, T> onReply, Func<T> onTimeout)
        => message is null ? onTimeout() : onReply(message);

    public static class Factory
    {
        public static readonly SendAndReceiveResult Timeout = new(null);

        public static SendAndReceiveResult Ok(ISnmpMessage message) => new(message);
    }
}
