using Akka.Actor;
using Microsoft.Extensions.Logging;

namespace TalraTra.Client.Modules.CommandHandlers;

public record ExecuteCommand(Command Value);

public record CommandHandled(CommandId Id);

public class CommandsHandlerActor : ReceiveActor
{
    private readonly Configuration configuration;

    public CommandsHandlerActor(Configuration configuration)
    {
        this.configuration = configuration;
        ReceiveAsync<ExecuteCommand>(message => Handle(message, CancellationToken.None));
    }

    private async Task Handle(ExecuteCommand message, CancellationToken ct)
    {
        configuration.Logger.LogInformation($"{nameof(CommandsHandlerActor)}.{nameof(Handle)} -> {nameof(ExecuteCommand)} - command: {{Command}}", message.Value);

        var command = message.Value;

        // Throws unless exactly one handler accepts the command; the reply below is then never
        // sent.
        var handler = configuration.Handlers.Single(x => x.CanHandle(command));
        await handler.Handle(command, ct);

        // ReceiveAsync suspends the mailbox until Handle completes, so Sender still names this
        // command's sender.
        Sender.Tell(new CommandHandled(command.Id));
    }

    public record Configuration(IEnumerable<ICommandHandler> Handlers, ILogger Logger);
}
