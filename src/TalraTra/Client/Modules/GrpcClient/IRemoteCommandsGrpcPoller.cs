/*
 * Polls for remote commands with cancellation; PollResult takes a handled command and no token.
 */
using System.Threading;
using System.Threading.Tasks;
using TalraTra.Client.Modules.RemoteCommands;

namespace TalraTra.Client.Modules.GrpcClient;

public interface IRemoteCommandsGrpcPoller
{
    Task Poll(CancellationToken ct);

    Task PollResult(RemoteCommandHandled command);
}
