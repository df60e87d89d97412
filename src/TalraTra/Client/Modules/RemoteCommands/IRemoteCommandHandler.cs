/*
 * Handles one RemoteCommand subtype, with TCommand constrained to RemoteCommand or a type derived
 * from it.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TalraTra.Client.Modules.RemoteCommands
{
    public interface IRemoteCommandHandler<TCommand> where TCommand: RemoteCommand
    {
        Task Handle(TCommand command, CancellationToken ct);
    }
}
