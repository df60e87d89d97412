/*
 * Sends one prepared request and yields its raw send-and-receive result. Implementations are
 * asynchronously disposable and should be disposed after use.
 */
using TalraTra.Snmp.Definition.OperationResult;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast;

internal interface ISocketSender : IAsyncDisposable
{
    ValueTask<SendAndReceiveResult> SendAndReceiveRaw(SendAndReceiveParm parm,
        CancellationToken ct);
}
