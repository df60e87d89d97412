using Akka.Actor;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using TalraTra.Client.Infrastructure.DbUp;
using TalraTra.Client.Modules.AgentConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.CommandHandlers;
using TalraTra.Client.Modules.CommandsBuffer;
using TalraTra.Client.Modules.Environment;
using TalraTra.Client.Modules.GrpcClient;
using TalraTra.Client.Modules.Printers;
using TalraTra.Client.Modules.RemoteCommands;
using TalraTra.Client.Utilities;

namespace TalraTra.Client;

/// <summary>
/// The agent's work: identity and keys, the database schema, the activation of customers and
/// configurations, then the actors that poll, schedule and run commands.
/// </summary>
public class AgentService : IHostedService
{
    /// <summary>
    /// How often a buffer actor hands out its ready commands.
    /// </summary>
    public static readonly TimeSpan LoadReadyCommandsInterval = TimeSpan.FromSeconds(10);

    /// <summary>
    /// Embedded mode has no interval setting; it loads as often as its command is retried.
    /// </summary>
    public static readonly TimeSpan LoadEmbeddedInterval = TimeSpan.FromMinutes(5);

    private readonly IServiceProvider services;
    private readonly ILogger<AgentService> logger;

    public AgentService(IServiceProvider services, ILogger<AgentService> logger)
    {
        this.services = services;
        this.logger = logger;
    }

    public async Task StartAsync(CancellationToken ct)
    {
        PrepareIdentity();
        await services.GetRequiredService<IDbUpRunner>().Run(ct);
        logger.LogInformation("Database ready");

        var agentConfigurations = services.GetRequiredService<IAgentConfigurationsService>();
        await agentConfigurations.Execute(new ActivateAgentCommand(), ct);
        await agentConfigurations.Execute(new ActivateConfigurationsCommand(), ct);
        logger.LogInformation("Agent activated");

        StartActors();
    }

    public async Task StopAsync(CancellationToken ct)
    {
        await services.GetRequiredService<ActorSystem>().Terminate();
    }

    /// <summary>
    /// Gives a new install its identifier and settings encryption key.
    /// </summary>
    private void PrepareIdentity()
    {
        var settings = services.GetRequiredService<ICustomerSettingsProvider>();
        if (!Guid.TryParse(settings.Identifier(), out _))
        {
            services.GetRequiredService<IWritableOptions<CustomerCodeProviderSettings>>()
                .Update(x => x.Identifier = Guid.NewGuid().ToString());
        }

        if (string.IsNullOrEmpty(settings.CryptKey()) || string.IsNullOrEmpty(settings.CryptIv()))
        {
            var (key, iv) = services.GetRequiredService<ICryptService>().GenerateCryptKeyAndCryptIV();
            services.GetRequiredService<IWritableOptions<SecuritySettings>>().Update(x =>
            {
                x.CryptKey = key;
                x.CryptIv = iv;
            });
        }
    }

    private void StartActors()
    {
        var system = services.GetRequiredService<ActorSystem>();
        var settings = services.GetRequiredService<ICustomerSettingsProvider>();
        ILogger Logger<T>() => services.GetRequiredService<ILogger<T>>();

        var handlerConfiguration = new CommandsHandlerActor.Configuration(services.GetServices<ICommandHandler>(),
            Logger<CommandsHandlerActor>());
        var commandsHandler = system.ActorOf(Props.Create(() => new CommandsHandlerActor(handlerConfiguration)),
            "commands-handler");

        var agentConfiguration = new ConfigurationAgentActor.Configuration(
            services.GetRequiredService<IAgentConfigurationsService>(),
            services.GetRequiredService<ITenantsService>(),
            services.GetRequiredService<ICustomerConfigurationsService>(),
            services.GetRequiredService<ICustomersService>(),
            services.GetRequiredService<IEmbeddedModeProvider>(),
            services.GetRequiredService<ICommandsBufferService>(),
            services.GetRequiredService<IPrintersService>(),
            commandsHandler,
            LoadReadyCommandsInterval,
            LoadEmbeddedInterval,
            Logger<ConfigurationAgentActor>());
        var configurationAgent = system.ActorOf(Props.Create(() => new ConfigurationAgentActor(agentConfiguration)),
            "configuration-agent");

        var pollerConfiguration = new RemoteCommandsGrpcPollerActor.Configuration(
            services.GetRequiredService<IRemoteCommandsGrpcPoller>(),
            TimeSpan.FromSeconds(settings.PollingInterval()),
            Logger<RemoteCommandsGrpcPollerActor>());
        var poller = system.ActorOf(Props.Create(() => new RemoteCommandsGrpcPollerActor(pollerConfiguration)),
            "remote-commands-poller");
        system.EventStream.Subscribe(poller, typeof(RemoteCommandHandled));

        var checkUpConfiguration = new SystemCheckUpActor.Configuration(
            TimeSpan.FromHours(settings.CheckSystemIntervalHours()),
            configurationAgent,
            poller,
            services.GetRequiredService<IGrpcProxy>(),
            services.GetRequiredService<ICustomerConfigurationsService>(),
            services.GetRequiredService<ICustomersService>(),
            Logger<SystemCheckUpActor>());
        system.ActorOf(Props.Create(() => new SystemCheckUpActor(checkUpConfiguration)), "system-check-up");

        var remoteWsConfiguration = new RemoteWsSupervisor.Configuration(settings, services.GetRequiredService<IGrpcProxy>());
        system.ActorOf(Props.Create(() => new RemoteWsSupervisor(remoteWsConfiguration, services)), RemoteWsSupervisor.Name);
        logger.LogInformation("Actors started");
    }
}
