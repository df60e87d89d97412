using Akka.Actor;
using Microsoft.Extensions.Logging;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.CommandsBuffer;
using TalraTra.Client.Modules.Printers;

namespace TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;

/// <summary>
/// Re-runs the configuration activation and replaces the buffer actors of the tenants whose
/// configuration changed.
/// </summary>
public class Reload
{
    private Reload() { }
    public static Reload Instance { get; } = new();
}

/// <summary>
/// Keeps one CommandsBufferActor per tenant and sends it the Schedule* messages on the intervals of
/// the tenant's configuration, of its customer's PaperCut settings and of the embedded mode.
/// </summary>
public class ConfigurationAgentActor : ReceiveActor
{
    private readonly Configuration configuration;
    private readonly Dictionary<TenantId, TenantRun> runs = new();

    public ConfigurationAgentActor(Configuration configuration)
    {
        this.configuration = configuration;
        ReceiveAsync<Reload>(_ => Handle(reactivate: true));
        ReceiveAsync<Start>(_ => Handle(reactivate: false));
    }

    protected override void PreStart() => Self.Tell(Start.Instance);

    protected override void PostStop()
    {
        foreach (var run in runs.Values)
        {
            run.Stop();
        }
    }

    private async Task Handle(bool reactivate)
    {
        var ct = CancellationToken.None;
        if (reactivate)
        {
            configuration.Logger.LogInformation("ConfigurationAgentActor -> Reload");
            await configuration.AgentConfigurationsService.Execute(new ActivateConfigurationsCommand(), ct);
        }

        var tenants = await configuration.TenantsService.GetAll(ct);
        foreach (var gone in runs.Keys.Where(id => tenants.All(t => t.Id != id)).ToList())
        {
            runs[gone].Stop();
            runs.Remove(gone);
        }

        foreach (var tenant in tenants)
        {
            var customerConfiguration = await configuration.CustomerConfigurationsService.Get(tenant.CustomerConfigurationId, ct);
            var customer = await configuration.CustomersService.GetById(tenant.CustomerId, ct);
            if (customerConfiguration is null)
            {
                continue;
            }

            if (runs.TryGetValue(tenant.Id, out var run))
            {
                if (run.Tenant == tenant && run.Configuration.LastUpdate == customerConfiguration.LastUpdate
                    && run.Customer?.PaperCutConfig?.IsEnabled == customer?.PaperCutConfig?.IsEnabled
                    && run.Customer?.PaperCutConfig?.SchedulerIntervalMinutes == customer?.PaperCutConfig?.SchedulerIntervalMinutes)
                {
                    continue;
                }

                run.Stop();
            }

            runs[tenant.Id] = StartTenant(tenant, customerConfiguration, customer);
        }
    }

    private TenantRun StartTenant(Tenant tenant, CustomerConfiguration customerConfiguration, CustomerInfo? customer)
    {
        configuration.Logger.LogInformation("ConfigurationAgentActor -> tenant {TenantId} of configuration {ConfigurationId}",
            tenant.Id, tenant.CustomerConfigurationId.Value);
        var buffer = Context.ActorOf(Props.Create(() => new CommandsBufferActor(new CommandsBufferActor.Configuration(
            configuration.BufferService,
            configuration.PrintersService,
            configuration.CommandsHandler,
            tenant,
            customerConfiguration.MaxDegreesOfParallelism > 0 ? customerConfiguration.MaxDegreesOfParallelism : 1,
            configuration.LoadReadyCommandsInterval,
            configuration.Logger))));

        var scheduler = Context.System.Scheduler;
        var schedules = new List<ICancelable>();
        void Every(TimeSpan interval, object message)
        {
            if (interval > TimeSpan.Zero)
            {
                schedules.Add(scheduler.ScheduleTellRepeatedlyCancelable(TimeSpan.Zero, interval, buffer, message, Self));
            }
        }

        var settings = customerConfiguration.SchedulerSettings;
        Every(settings.Discovery, ScheduleDiscoverPrintersCommand.Instance);
        Every(settings.All, ScheduleScanAllCommand.Instance);
        Every(settings.Meters, ScheduleScanMetersCommand.Instance);
        Every(settings.Supplies, ScheduleScanSuppliesCommand.Instance);
        Every(settings.Errors, ScheduleScanErrorsCommand.Instance);
        Every(settings.Attributes, ScheduleScanAttributesCommand.Instance);
        Every(settings.AllNotManaged, ScheduleScanAllNotManagedCommand.Instance);
        Every(settings.ZebraSettings, ScheduleScanZebraSettingsCommand.Instance);
        Every(settings.HpLfp, ScheduleScanHPLFPCommand.Instance);
        if (customer?.PaperCutConfig is { IsEnabled: true } paperCut)
        {
            Every(TimeSpan.FromMinutes(paperCut.SchedulerIntervalMinutes), ScheduleLoadPaperCutCommand.Instance);
        }

        if (configuration.EmbeddedModeProvider.IsEnabled())
        {
            Every(configuration.LoadEmbeddedInterval, ScheduleLoadEmbeddedCommand.Instance);
        }

        return new TenantRun(tenant, customerConfiguration, customer, buffer, schedules);
    }

    private sealed record TenantRun(Tenant Tenant, CustomerConfiguration Configuration, CustomerInfo? Customer,
        IActorRef Buffer, List<ICancelable> Schedules)
    {
        public void Stop()
        {
            Schedules.ForEach(x => x.Cancel());
            Buffer.Tell(PoisonPill.Instance);
        }
    }

    private sealed class Start
    {
        public static Start Instance { get; } = new();
    }

    public record Configuration(
        IAgentConfigurationsService AgentConfigurationsService,
        ITenantsService TenantsService,
        ICustomerConfigurationsService CustomerConfigurationsService,
        ICustomersService CustomersService,
        IEmbeddedModeProvider EmbeddedModeProvider,
        ICommandsBufferService BufferService,
        IPrintersService PrintersService,
        IActorRef CommandsHandler,
        TimeSpan LoadReadyCommandsInterval,
        TimeSpan LoadEmbeddedInterval,
        ILogger Logger);
}
