using System.Net;
using TalraTra.Client.Infrastructure;
using TalraTra.Client.Modules.AgentConfigurations;
using TalraTra.Monitor.Modules.Security;
using TalraTra.Monitor.Modules.Security.Transports.Http;

namespace TalraTra.Monitor;

/// <summary>
/// The monitor's start: settings from the AppData folder, the Dca and Jamc endpoints on 127.0.0.1 at the
/// port of the setting Monitor:Port.
/// </summary>
public static class Program
{
    public static async Task Main(string[] args)
    {
        await using var app = CreateApp(args);
        await app.RunAsync();
    }

    public static WebApplication CreateApp(string[] args)
    {
        PrepareSettingsFiles();

        var builder = WebApplication.CreateBuilder(args);
        builder.Configuration
            .AddJsonFile(AppDirectory.MonitorCommonSettingsFile, optional: false, reloadOnChange: true)
            .AddJsonFile(AppDirectory.SecuritySettingsFile, optional: false, reloadOnChange: true)
            .AddEnvironmentVariables()
            .AddCommandLine(args);

        var port = builder.Configuration.GetValue<int>("Monitor:Port");
        builder.WebHost.ConfigureKestrel(options => options.Listen(IPAddress.Loopback, port));

        builder.Services.Configure<SecuritySettings>(builder.Configuration.GetSection(SecuritySettings.SectionName));
        builder.Services.AddSingleton<IServiceControlService, ServiceControlService>();
        builder.Services.AddControllers()
            .AddApplicationPart(typeof(DcaController).Assembly);

        var app = builder.Build();
        app.MapControllers();
        return app;
    }

    /// <summary>
    /// Copies the shipped monitor settings into AppData on the first start, and seeds the security
    /// settings file the agent shares.
    /// </summary>
    private static void PrepareSettingsFiles()
    {
        if (!File.Exists(AppDirectory.MonitorCommonSettingsFile))
        {
            File.Copy(Path.Combine(AppContext.BaseDirectory, "appsettings.monitor.common.json"),
                AppDirectory.MonitorCommonSettingsFile);
        }

        AppDirectory.CreateSecuritySettingsFile();
    }
}
