using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Serilog;
using TalraTra.Client.Infrastructure;
using TalraTra.Client.Modules.HttpProxyClient;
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

    public static IHost CreateHost(string[] args)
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
            .WriteTo.Console());

        AddComponents(builder.Services, builder.Configuration);
        return builder.Build();
    }

    /// <summary>
    /// The registrations of every part in the build.
    /// </summary>
    public static void AddComponents(IServiceCollection services, IConfiguration configuration)
    {
        services.AddHttpProxyComponents();
        services.AddHpLfpCollectorWithoutAccounting();
        services.AddZebraComponents();
        services.AddSnmpService();
        services.AddTryGetMacFromMibService();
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
