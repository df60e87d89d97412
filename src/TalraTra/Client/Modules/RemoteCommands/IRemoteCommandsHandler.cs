/*
 * Pairs a CanHandle test with a Handle for the base RemoteCommand type, so a caller can pick a
 * handler before running a command.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TalraTra.Client.Modules.RemoteCommands
{
    public interface IRemoteCommandsHandler
    {
        bool CanHandle(RemoteCommand command);

        Task Handle(RemoteCommand command, CancellationToken ct);
    }
}
