using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Serilog;
using Akka.Actor;
using TalraTra.Client.Infrastructure;
using TalraTra.Client.Infrastructure.DbUp;
using TalraTra.Client.Modules.AgentConfigurations;
using TalraTra.Client.Modules.CommandHandlers;
using TalraTra.Client.Modules.Jamc;
using TalraTra.Client.Modules.OperationWorkflow;
using TalraTra.Client.Modules.CommandsBuffer;
using TalraTra.Client.Modules.Connectors;
using TalraTra.Client.Modules.Credentials;
using TalraTra.Client.Modules.FirmwareRepo;
using TalraTra.Client.Modules.GrpcClient;
using TalraTra.Client.Modules.Mqtt;
using TalraTra.Client.Modules.OidRegistries;
using TalraTra.Client.Modules.PrinterOids;
using TalraTra.Client.Modules.Printers;
using TalraTra.Client.Modules.RemoteCommands;
using TalraTra.Client.Modules.HttpLocalClient;
using TalraTra.Client.Modules.HttpProxyClient;
using TalraTra.Client.Modules.Snmp;
using TalraTra.Snmp.SharpSnmp;
using TalraTra.Zebra.ZbrTcpClient;

namespace TalraTra.Client;

/// <summary>
/// The agent's start: settings from the AppData folder, the parts' registrations, a host that runs
/// until it is stopped.
/// </summary>
public static class Program
{
    public static async Task Main(string[] args)
    {
        using var host = CreateHost(args);
        var logger = host.Services.GetRequiredService<ILogger<AgentStart>>();
        logger.LogInformation("Agent started, data folder {AppDataPath}", AppDirectory.AppDataPath);
        await host.RunAsync();
        logger.LogInformation("Agent stopped");
    }

    /// <summary>
    /// The agent's host; configure, when given, adjusts the registrations after the parts' own.
    /// </summary>
    public static IHost CreateHost(string[] args, Action<IServiceCollection>? configure = null)
    {
        PrepareSettingsFiles();

        var builder = Host.CreateApplicationBuilder(args);
        builder.Configuration
            .AddJsonFile(AppDirectory.CommonSettingsFile, optional: false, reloadOnChange: true)
            .AddJsonFile(AppDirectory.SecuritySettingsFile, optional: false, reloadOnChange: true)
            .AddEnvironmentVariables()
            .AddCommandLine(args);

        builder.Services.AddSerilog((_, configuration) => configuration
            .ReadFrom.Configuration(builder.Configuration)
            .WriteTo.Console()
            .WriteTo.File(Path.Combine(AppDirectory.LogFolderPath, "client-.log"), rollingInterval: RollingInterval.Day,
                shared: true));

        AddComponents(builder.Services, builder.Configuration);
        builder.Services.AddHostedService<AgentService>();
        configure?.Invoke(builder.Services);
        return builder.Build();
    }

    /// <summary>
    /// The registrations of every part in the build.
    /// </summary>
    public static void AddComponents(IServiceCollection services, IConfiguration configuration)
    {
        services.AddSingleton(_ => ActorSystem.Create("agent"));
        services.AddInfrastructureComponents();
        services.AddDbUpComponents();
        services.AddAgentConfigurationsComponents(configuration);
        services.AddPrintersComponents();
        services.AddCredentialsComponents();
        services.AddOidRegistriesComponents();
        services.AddPrinterOidsComponents();
        services.AddCommandsBufferComponents();
        services.AddGrpcClientComponents();
        services.AddRemoteCommandsComponents();
        services.AddConnectorsComponents();
        services.AddMqttComponents();
        services.AddFirmwareFileRepoComponents();
        services.AddHttpProxyComponents();
        services.AddHpLfpCollectorWithoutAccounting();
        services.AddZebraComponents();
        services.AddHttpLocalClientComponents();
        services.AddSnmpService();
        services.AddTryGetMacFromMibService();
        services.AddSnmpProxyComponents();
        services.AddCommandHandlersComponents();
        services.AddSingleton<IOperationWorkflow, OperationWorkflowService>();
        services.AddSingleton<IJamcService, JamcService>();
    }

    /// <summary>
    /// Copies the shipped common settings into AppData on the first start, and seeds the security
    /// settings file.
    /// </summary>
    private static void PrepareSettingsFiles()
    {
        if (!File.Exists(AppDirectory.CommonSettingsFile))
        {
            File.Copy(Path.Combine(AppContext.BaseDirectory, "appsettings.common.json"),
                AppDirectory.CommonSettingsFile);
        }

        AppDirectory.CreateSecuritySettingsFile();
    }

    /// <summary>
    /// Category of the start-up log lines.
    /// </summary>
    public sealed class AgentStart
    {
    }
}
