using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.CommandHandlers;
using Newtonsoft.Json;

namespace TalraTra.Client.Modules.CommandsBuffer.Sqlite;

public static class CommandMappingExtensions
{
    public static CommandEnvelope ToResource(this CommandEnvelopeDocument document)
    {
        // The null-forgiving operators only silence warnings: a null or malformed Id makes
        // Guid.Parse throw, so a bad row fails the whole read instead of being skipped.
        var commandId = new CommandId(Guid.Parse(document.Id!));
        var tenantId = TenantId.From(document.TenantId!);
        var priority = document.Priority;

        var command = document.Type switch
        {
            nameof(DiscoverPrintersCommand) => (Command)new DiscoverPrintersCommand(commandId, tenantId, priority),
            nameof(ScanAttributesCommand) => new ScanAttributesCommand(commandId, tenantId, document.PrinterId!, priority),
            nameof(ScanZebraSettingsCommand) => new ScanZebraSettingsCommand(commandId, tenantId, document.PrinterId!, ScanZebraSettingsCommandParameters.Deserialize(document.Parameters!), priority),
            nameof(ScanErrorsCommand) => new ScanErrorsCommand(commandId, tenantId, document.PrinterId!, priority),
            nameof(ScanMetersCommand) => new ScanMetersCommand(commandId, tenantId, document.PrinterId!, priority),
            nameof(ScanSuppliesCommand) => new ScanSuppliesCommand(commandId, tenantId, document.PrinterId!, priority),
            nameof(ScanAllCommand) => new ScanAllCommand(commandId, tenantId, document.PrinterId!, priority),
            nameof(ScanAllNotManagedCommand) => new ScanAllNotManagedCommand(commandId, tenantId, document.PrinterId!, priority),
            nameof(LoadEmbeddedCommand) => new LoadEmbeddedCommand(commandId, tenantId, priority),
            nameof(ScanEmbeddedCommand) => new ScanEmbeddedCommand(commandId, tenantId, document.PrinterId!, priority),
            nameof(LoadPaperCutCommand) => new LoadPaperCutCommand(commandId, tenantId, priority),
            nameof(ScanPaperCutCommand) => new ScanPaperCutCommand(commandId, tenantId, document.PrinterId!, priority),
            nameof(DoZebraCommandsCommand) => new DoZebraCommandsCommand(commandId, tenantId, document.PrinterId!, document.Parameters!),
            nameof(ScanHpLfpCommand) => new ScanHpLfpCommand(commandId, tenantId, document.PrinterId!, priority),
            _ => throw new NotSupportedException($"{document.Type} command type is not supported"),
        };

        // The stored attempt count comes back as is, which lets GetReadyCommands filter and delete
        // by what the row holds.
        return new CommandEnvelope(command, document.Attempts, document.CreatedAt, document.UpdatedAt);
    }

    public static CommandEnvelopeDocument ToDocument(this CommandEnvelope envelope)
    {
        // This is the short name only, so two command classes with the same name in different
        // namespaces would share one Type value.
        var type = envelope.Command.GetType().Name;

        // Any command type other than the three listed printer-less types that is not a
        // ScanCommand throws here, so it can never be written to the buffer.
        var printerId = envelope.Command switch
        {
            DiscoverPrintersCommand => "NO_PRINTER",
            LoadEmbeddedCommand => "NO_PRINTER",
            LoadPaperCutCommand => "NO_PRINTER",
            ScanCommand scanCommand => scanCommand.PrinterId,
            _ => throw new NotSupportedException($"{type} command type is not supported"),
        };

        // Only these two types carry Parameters. ToResource passes the ScanZebraSettingsCommand
        // text to ScanZebraSettingsCommandParameters.Deserialize and returns the
        // DoZebraCommandsCommand text unchanged.
        var parameters = envelope.Command switch
        {
            ScanZebraSettingsCommand command =>
                command.SettingsToCollect is not null
                    ? JsonConvert.SerializeObject(command.SettingsToCollect.ToList())
                    : null,
            DoZebraCommandsCommand command => command.JsonCommands,
            _ => null,
        };

        // Id and TenantId are stored as the text of their Value members, and Priority is read from
        // the command itself, not from the envelope.
        return new CommandEnvelopeDocument
        {
            Id = $"{envelope.Command.Id.Value}",
            TenantId = $"{envelope.Command.TenantId.Value}",
            Type = type,
            PrinterId = printerId,
            Attempts = envelope.Attempts,
            CreatedAt = envelope.CreatedAt,
            UpdatedAt = envelope.UpdatedAt,
            Priority = envelope.Command.Priority,
            Parameters = parameters
        };
    }
}
