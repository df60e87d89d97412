namespace TalraTra.Client.Modules.CommandHandlers;

/// <summary>
/// Base of the typed command handlers: a handler takes the commands of its type.
/// </summary>
public abstract class CommandHandler<TCommand> : ICommandHandler, ICommandHandler<TCommand>
    where TCommand : Command
{
    public bool CanHandle(Command command) => command is TCommand;

    public Task Handle(Command command, CancellationToken ct) => Handle((TCommand)command, ct);

    public abstract Task Handle(TCommand command, CancellationToken ct);
}
