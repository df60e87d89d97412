/*
 * Akka.NET actor that, for one tenant, turns scheduling messages into commands stored in a buffer
 * service and periodically hands ready commands to a command-handling actor. Scheduling messages
 * create a single tenant-wide command, or one command per printer listed by the printers service,
 * and pass each to BufferService.Schedule. A periodic timer started in PreStart sends
 * LoadReadyCommands, which fetches ready commands and tells each one to CommandsHandler wrapped in
 * ExecuteCommand. A later CommandHandled message marks that command complete in the buffer. All
 * collaborators and settings come from one Configuration record supplied at construction.
 */
using Akka.Actor;
using Microsoft.Extensions.Logging;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.CommandHandlers;
using TalraTra.Client.Modules.Printers;

namespace TalraTra.Client.Modules.CommandsBuffer;

public class CommandsBufferActor : ReceiveActor, IWithTimers
{
    /// <summary>
    /// Every property below reads through this record on each access, so the actor holds no state
    /// of its own beyond the record and the timer scheduler.
    /// </summary>
    private readonly Configuration _configuration;
    private ICommandsBufferService BufferService => _configuration.BufferService;
    private IPrintersService PrintersService => _configuration.PrintersService;
    private IActorRef CommandsHandler => _configuration.CommandsHandler;
    private Tenant Tenant => _configuration.Tenant;
    private int MaxDegreeOfParallelism => _configuration.MaxDegreeOfParallelism;
    private TimeSpan LoadReadyCommandsInterval => _configuration.LoadReadyCommandsInterval;

    private ILogger Logger => _configuration.Logger;
    
    /// <summary>
    /// Akka assigns this because the actor implements IWithTimers; PreStart checks it for null and
    /// starts no timer when it is unset.
    /// </summary>
    public ITimerScheduler? Timers { get; set; }

    public CommandsBufferActor(Configuration configuration)
    {
        _configuration = configuration;
        
        // With ReceiveAsync, Akka does not process the next message until the returned task
        // completes, so a slow buffer or printer query delays every later message, timer ticks
        // included.
        ReceiveAsync<LoadReadyCommands>(message => Handle(message));
        
        ReceiveAsync<ScheduleDiscoverPrintersCommand>(message => Handle(message));

        // The message carries nothing, so it is ignored; the lambda is a factory that
        // ScheduleScanHPLFPCommands calls once per printer id to build a command with a fresh id.
        ReceiveAsync<ScheduleScanHPLFPCommand>(message => ScheduleScanHPLFPCommands(printerId => new ScanHpLfpCommand(CommandId.New(), configuration.Tenant.Id, printerId)));

        // The Parameters captured from this message are passed unchanged into every per-printer
        // Zebra command.
        ReceiveAsync<ScheduleScanZebraSettingsCommand>(message => ScheduleScanZebraSettingsCommands(printerId => new ScanZebraSettingsCommand(CommandId.New(), configuration.Tenant.Id, printerId, message.Parameters)));
        
        // These scan messages share ScheduleScanCommands and differ only in the command type the
        // factory builds.
        ReceiveAsync<ScheduleScanAttributesCommand>(message => ScheduleScanCommands(printerId => new ScanAttributesCommand(CommandId.New(), configuration.Tenant.Id, printerId)));

        ReceiveAsync<ScheduleScanErrorsCommand>(message => ScheduleScanCommands(printerId => new ScanErrorsCommand(CommandId.New(), configuration.Tenant.Id, printerId)));

        ReceiveAsync<ScheduleScanMetersCommand>(message => ScheduleScanCommands(printerId => new ScanMetersCommand(CommandId.New(), configuration.Tenant.Id, printerId)));

        ReceiveAsync<ScheduleScanSuppliesCommand>(message => ScheduleScanCommands(printerId => new ScanSuppliesCommand(CommandId.New(), configuration.Tenant.Id, printerId)));
        
        ReceiveAsync<ScheduleScanAllCommand>(message => ScheduleScanCommands(printerId => new ScanAllCommand(CommandId.New(), configuration.Tenant.Id, printerId)));

        ReceiveAsync<ScheduleScanAllNotManagedCommand>(message => ScheduleScanCommands(printerId => new ScanAllNotManagedCommand(CommandId.New(), configuration.Tenant.Id, printerId)));
        
        ReceiveAsync<ScheduleLoadEmbeddedCommand>(message => Handle(message));

        ReceiveAsync<ScheduleLoadPaperCutCommand>(message => Handle(message));
        
        // Completion is recorded by command id only when CommandHandled arrives, not when
        // ExecuteCommand is sent.
        ReceiveAsync<CommandHandled>(message => configuration.BufferService.Complete(message.Id));
    }

    private async Task Handle(LoadReadyCommands message)
    {
        var tenantId = Tenant.Id;
        // Passes MaxDegreeOfParallelism along with the tenant id, so the size of each batch sent
        // per tick depends on that setting and on the buffer service.
        var commands = await BufferService.GetReadyCommands(tenantId, MaxDegreeOfParallelism);
        
        foreach (var command in commands)
        {
            Logger.LogDebug($"CommandsBufferActor.Handle -> LoadReadyCommands - Tell command: {command}, configurationId: {Tenant.CustomerConfigurationId?.Value}");

            // Tell does not wait, so every command in the batch is sent at once and the handler
            // may work on them concurrently.
            CommandsHandler.Tell(new ExecuteCommand(command));
        }
    }

    /// <summary>
    /// Tenant-wide commands like this one need no printer list: one command with a new id is
    /// scheduled per message.
    /// </summary>
    private async Task Handle(ScheduleDiscoverPrintersCommand message)
    {
        Logger.LogDebug($"CommandsBufferActor.Handle -> Discovery - tenantid: {Tenant.Id}");
        
        var command = new DiscoverPrintersCommand(CommandId.New() , Tenant.Id);
        
        await BufferService.Schedule(command);
    }
    
    private async Task Handle(ScheduleLoadEmbeddedCommand message)
    {
        Logger.LogDebug($"CommandsBufferActor.Handle -> LoadEmbedded - tenantid: {Tenant.Id}");
        
        var command = new LoadEmbeddedCommand(CommandId.New() , Tenant.Id);
        
        await BufferService.Schedule(command);
    }

    private async Task Handle(ScheduleLoadPaperCutCommand message)
    {
        Logger.LogDebug($"CommandsBufferActor.Handle -> LoadPaperCut - CustomerId: {Tenant.CustomerId}");
        
        var command = new LoadPaperCutCommand(CommandId.New() , Tenant.Id);
        
        await BufferService.Schedule(command);
    }

    private async Task ScheduleScanZebraSettingsCommands(Func<string, ScanZebraSettingsCommand> factory)
    {

        // The fixed "ZEBRA" filter limits the query to Zebra printers, and the final false is the
        // same not-managed flag that ScheduleScanCommands computes.
        await foreach (var printer in PrintersService.GetAllByCustomerConfigurationId(Tenant.CustomerId, Tenant.CustomerConfigurationId.Value, "ZEBRA", false))
        {
            // Printers without an id value are skipped, since the factory needs a printer id.
            if (printer.Id.Value != null)
            {
                var command = factory(printer.Id.Value);

                Logger.LogDebug($"CommandsBufferActor.ScheduleZebraCommands -> {command.GetType().Name} - printerId: {printer.Id.Value}, tenantid: {Tenant.Id.Value}, configurationId: {Tenant.CustomerConfigurationId?.Value}");

                await BufferService.Schedule(command);
            }
        }

    }

    private async Task ScheduleScanHPLFPCommands(Func<string, ScanHpLfpCommand> factory)
    {
        // Same loop as the Zebra method, but the printer list comes from the separate HP LFP
        // query.
        await foreach (var printer in PrintersService.GetHPLFPByCustomerConfigurationId(Tenant.CustomerId, Tenant.CustomerConfigurationId.Value, false))
        {
            if (printer.Id.Value != null)
            {
                var command = factory(printer.Id.Value);

                Logger.LogDebug($"CommandsBufferActor.ScheduleHPFLPCommands -> {command.GetType().Name} - printerId: {printer.Id.Value}, tenantid: {Tenant.Id.Value}, configurationId: {Tenant.CustomerConfigurationId?.Value}");

                await BufferService.Schedule(command);
            }
        }

    }

    private async Task ScheduleScanCommands(Func<string, ScanCommand> factory)
    {

        // Calls the factory once with an empty printer id only to learn which command type it
        // builds; that probe command is never scheduled. For ScheduleScanAllNotManagedCommand this
        // yields true, and for the other scan types it yields false.
        var scanNotManaged = factory.Invoke(string.Empty).GetType().Name == nameof(ScanAllNotManagedCommand);

        // Passes null where the Zebra method passes "ZEBRA", and forwards the not-managed flag so
        // the printer query depends on the scan type.
        await foreach (var printer in PrintersService.GetAllByCustomerConfigurationId(Tenant.CustomerId,
                           Tenant.CustomerConfigurationId.Value, null, scanNotManaged))
        {
            if (printer.Id.Value != null)
            {
                var command = factory(printer.Id.Value);

                // Either branch schedules the command; the branches differ only in the spacing of
                // the log text.
                if (scanNotManaged)
                {
                    Logger.LogDebug($"CommandsBufferActor.ScheduleScanCommands -> {command.GetType().Name} - printerId: {printer.Id.Value}, tenantid: {Tenant.Id.Value}, configurationId: {Tenant.CustomerConfigurationId?.Value}");

                    await BufferService.Schedule(command);
                }
                else
                {
                    Logger.LogDebug($"CommandsBufferActor.ScheduleScanCommands -> {command.GetType().Name} - printerId: {printer.Id.Value}, tenantid: {Tenant.Id.Value} , configurationId:  {Tenant.CustomerConfigurationId?.Value}");

                    await BufferService.Schedule(command);
                }

            }
        }
    }

    /// <summary>
    /// Schedules four scan commands for a single printer, in the order attributes, errors, meters,
    /// supplies, each with its own new id. Each Schedule call is awaited before the next one
    /// starts.
    /// </summary>
    private async Task ExpandScheduleScanCommandsForNotManagedDevice(string printerId)
    {
        var attributesCommand = new ScanAttributesCommand(CommandId.New(), Tenant.Id, printerId);
        var errorsCommand = new ScanErrorsCommand(CommandId.New(), Tenant.Id, printerId);
        var metersCommand = new ScanMetersCommand(CommandId.New(), Tenant.Id, printerId);
        var suppliesCommand = new ScanSuppliesCommand(CommandId.New(), Tenant.Id, printerId);

        Logger.LogDebug($"CommandsBufferActor.ScheduleScanCommands -> ScanAttributesCommand Not Managed - printerId: {printerId}, tenantid: {Tenant.Id.Value}");
        await BufferService.Schedule(attributesCommand);

        Logger.LogDebug($"CommandsBufferActor.ScheduleScanCommands -> ScanErrorsCommand Not Managed - printerId: {printerId}, tenantid: {Tenant.Id.Value}");
        await BufferService.Schedule(errorsCommand);

        Logger.LogDebug($"CommandsBufferActor.ScheduleScanCommands -> ScanMetersCommand Not Managed - printerId: {printerId}, tenantid: {Tenant.Id.Value}");
        await BufferService.Schedule(metersCommand);

        Logger.LogDebug($"CommandsBufferActor.ScheduleScanCommands -> ScanSuppliesCommand Not Managed - printerId: {printerId}, tenantid: {Tenant.Id.Value}");
        await BufferService.Schedule(suppliesCommand);
    }

    protected override void PreStart()
    {
        if (Timers is not null)
        {
            // The timer key is the actor's full type name. Starting a timer under a key already in
            // use replaces the old timer, so the actor keeps only one load timer. The first
            // LoadReadyCommands arrives after one interval has passed, not at start.
            Timers.StartPeriodicTimer(
                key: GetType().FullName,
                msg: LoadReadyCommands.Instance,
                interval: LoadReadyCommandsInterval);
        }
    }

    protected override void PostStop()
    {
        base.PostStop();
    }

    /// <summary>
    /// Bundles the actor's dependencies so Props can build it from a single argument; Tenant
    /// supplies the ids used in commands and printer queries.
    /// </summary>
    public record Configuration(ICommandsBufferService BufferService,
        IPrintersService PrintersService,
        IActorRef CommandsHandler,
        Tenant Tenant,
        int MaxDegreeOfParallelism,
        TimeSpan LoadReadyCommandsInterval,
        ILogger Logger);
}

/// <summary>
/// Marker message; the private constructor forces callers to use Instance, which still allocates a
/// new object on each access rather than sharing one.
/// </summary>
public class LoadReadyCommands
{
    private LoadReadyCommands() { }

    public static LoadReadyCommands Instance => new();
}

/// <summary>
/// This class and the marker classes after it follow the same pattern and carry no data; each one
/// only selects a handler in the actor constructor.
/// </summary>
public class ScheduleDiscoverPrintersCommand
{
    private ScheduleDiscoverPrintersCommand() { }

    public static ScheduleDiscoverPrintersCommand Instance => new();
}

public class ScheduleScanAttributesCommand
{
    private ScheduleScanAttributesCommand() { }

    public static ScheduleScanAttributesCommand Instance => new();
}

public class ScheduleScanErrorsCommand
{
    private ScheduleScanErrorsCommand() { }

    public static ScheduleScanErrorsCommand Instance => new();
}

public class ScheduleScanMetersCommand
{
    private ScheduleScanMetersCommand() { }

    public static ScheduleScanMetersCommand Instance => new();
}

public class ScheduleScanSuppliesCommand
{
    private ScheduleScanSuppliesCommand() { }

    public static ScheduleScanSuppliesCommand Instance => new();
}

public class ScheduleScanAllCommand
{
    private ScheduleScanAllCommand() { }

    public static ScheduleScanAllCommand Instance => new();
}

public class ScheduleScanAllNotManagedCommand
{
    private ScheduleScanAllNotManagedCommand() { }

    public static ScheduleScanAllNotManagedCommand Instance => new();
}

public class ScheduleLoadEmbeddedCommand
{
    private ScheduleLoadEmbeddedCommand() { }

    public static ScheduleLoadEmbeddedCommand Instance => new();
}

public class ScheduleLoadPaperCutCommand
{
    private ScheduleLoadPaperCutCommand() { }

    public static ScheduleLoadPaperCutCommand Instance => new();
}

public class ScheduleScanZebraSettingsCommand
{
    /// <summary>
    /// Instance carries null parameters, and that null is passed on to every Zebra command built
    /// from it.
    /// </summary>
    public static ScheduleScanZebraSettingsCommand Instance => new(null);

    public readonly ScanZebraSettingsCommandParameters Parameters;

    public ScheduleScanZebraSettingsCommand(ScanZebraSettingsCommandParameters parameters)
    {
        Parameters = parameters;
    }
}

/// <summary>
/// Unlike the other markers, this class keeps a public default constructor, so it can also be
/// created directly.
/// </summary>
public class ScheduleScanHPLFPCommand
{
    public static ScheduleScanHPLFPCommand Instance => new();
}
