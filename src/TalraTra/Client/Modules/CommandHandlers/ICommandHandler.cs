/*
 * Command handler contracts. The non-generic form pairs CanHandle with Handle for dispatch over
 * the base Command.
 */
namespace TalraTra.Client.Modules.CommandHandlers;

public interface ICommandHandler
{
    bool CanHandle(Command command);
    Task Handle(Command command, CancellationToken ct);
}

/// <summary>
/// Contravariant in TCommand, so a handler for a base command type can be used where a handler for
/// a derived type is expected.
/// </summary>
public interface ICommandHandler<in TCommand> where TCommand : Command
{
    Task Handle(TCommand command, CancellationToken ct);
}
