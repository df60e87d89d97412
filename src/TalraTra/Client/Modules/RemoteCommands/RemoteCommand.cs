using System.Threading;
using System.Threading.Tasks;

namespace TalraTra.Client.Modules.RemoteCommands
{
    /// <summary>
    /// A command the backend sent through GetPing; CommandId identifies it in UpdateRemoteCommand.
    /// </summary>
    public abstract record RemoteCommand(string CommandId, string Otp);

    /// <summary>
    /// Outcome of a remote command: Result is true when its handler finished without error.
    /// </summary>
    public record RemoteCommandHandled(string Id, bool Result, string Message);

    /// <summary>
    /// Base of the typed handlers; a handler takes the commands of its type.
    /// </summary>
    public abstract class RemoteCommandHandler<TCommand> : IRemoteCommandsHandler, IRemoteCommandHandler<TCommand>
        where TCommand : RemoteCommand
    {
        public bool CanHandle(RemoteCommand command) => command is TCommand;

        public Task Handle(RemoteCommand command, CancellationToken ct) => Handle((TCommand)command, ct);

        public abstract Task Handle(TCommand command, CancellationToken ct);
    }
}
