using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.CommandHandlers;

namespace TalraTra.Client.Modules.CommandsBuffer;

public class CommandsBufferService : ICommandsBufferService
{
    private readonly ICommandsBufferRepository repository;
    private readonly ILogger<CommandsBufferService> logger;

    public CommandsBufferService(ICommandsBufferRepository repository, ILogger<CommandsBufferService>? logger = null)
    {
        this.repository = repository;
        this.logger = logger ?? new NullLogger<CommandsBufferService>();
    }

    /// <summary>
    /// The limit applies before readiness filtering, so fewer commands than the limit can come back
    /// while later rows are ready.
    /// </summary>
    public async Task<Command[]> GetReadyCommands(TenantId tenantId, int limit)
    {
        var envelopes = await repository.GetNext(tenantId, limit);

        // Read once, so the commands handed out are the ones whose attempts were raised. A command
        // read at 5 attempts or more is only removed below.
        var readyEnvelopes = envelopes.Where(x => x.IsReady() && x.Attempts < 5).ToArray();

        // Each command handed out gets one more attempt and a new UpdatedAt, which restarts its
        // retry delay.
        var taskIncreaseAttempts = readyEnvelopes
            .Select(envelope => envelope with { Attempts = envelope.Attempts + 1, UpdatedAt = DateTime.Now })
            .Select(envelope => repository.Upsert(envelope));
        await Task.WhenAll(taskIncreaseAttempts);

        // These deletes run after the attempt upserts; in the reverse order an upsert could write
        // a deleted row back. The counts are the values that were read, so a command read at 4
        // attempts is stored as 5 and removed, not handed out, the next time it is read.
        var taskRemoveOvertriedCommands = envelopes
            .Where(envelope => envelope.Attempts >= 5)
            .Select(envelope => repository.Delete(envelope.Command.Id));
        await Task.WhenAll(taskRemoveOvertriedCommands);

        return readyEnvelopes.Select(x => x.Command).ToArray();
    }

    public async Task Schedule(Command command)
    {
        var filter = command switch
        {
            LoadEmbeddedCommand loadEmbeddedCommand => CommandFilter.NoPrinter<LoadEmbeddedCommand>(command.TenantId, loadEmbeddedCommand.Priority),
            LoadPaperCutCommand loadPaperCutCommand => CommandFilter.NoPrinter<LoadPaperCutCommand>(command.TenantId, loadPaperCutCommand.Priority),
            DiscoverPrintersCommand discoverPrintersCommand => CommandFilter.NoPrinter<DiscoverPrintersCommand>(command.TenantId, discoverPrintersCommand.Priority),
            ScanCommand scanCommand => new CommandFilter(scanCommand.GetType(), scanCommand.TenantId, scanCommand.PrinterId, scanCommand.Priority),
            _ => throw new NotSupportedException($"Command filter for {command.GetType().Name} not supported"),
        };

        // A duplicate matches on type, tenant, printer and priority, so the same command with a
        // different priority is still queued.
        if (await repository.GetActive(filter) is { } existingEnvelope)
        {
            logger.LogWarning(
                $"CommandsBufferService.Schedule -> Command already exists - commandType: {existingEnvelope.Command.GetType()}, attempts: {existingEnvelope.Attempts}, priority: {existingEnvelope.Command.Priority}, createdat: {existingEnvelope.CreatedAt.ToString("s")}, updatedat: {existingEnvelope.UpdatedAt.ToString("s")}"
            );
            return;
        }

        var envelope = new CommandEnvelope(command, 0, DateTime.Now, DateTime.Now);

        await repository.Upsert(envelope);
    }

    public Task Complete(CommandId commandId) => repository.Delete(commandId);

    public Task Clear() => repository.DeleteAll();
}
