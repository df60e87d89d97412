/*
 * Contract for sending one request and awaiting its raw result; it is disposed asynchronously.
 */
namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized;

public interface ISocketSender : IAsyncDisposable
{
    Task<SendAndReceiveResult> SendAndReceiveRaw(SendAndReceiveParm parm, CancellationToken ct);
}
