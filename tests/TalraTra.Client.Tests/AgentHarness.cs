using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json.Linq;
using TalraTra.Client.Infrastructure;
using TalraTra.Client.Infrastructure.DbUp;
using TalraTra.Client.Infrastructure.Sqlite;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalraTra.Client.Tests;

/// <summary>
/// The agent's host as Program builds it, on fresh settings files that point at the given backend
/// and on a database of its own; the host's hosted service is not started unless a test starts it.
/// </summary>
internal sealed class AgentHarness : IDisposable
{
    private AgentHarness(IHost host)
    {
        Host = host;
    }

    public IHost Host { get; }
    public IServiceProvider Services => Host.Services;

    public T Get<T>() where T : notnull => Services.GetRequiredService<T>();

    /// <summary>
    /// Writes the settings files (customer codes, backend URL, identifier, encryption key), builds the
    /// host and creates the database schema.
    /// </summary>
    public static async Task<AgentHarness> Start(string backendUrl, string[] customerCodes,
        Action<IServiceCollection>? configure = null)
    {
        WriteSettings(backendUrl, customerCodes);
        var dbFile = Path.Combine(TestEnvironment.Home, $"agent-{Guid.NewGuid():N}.db");
        var host = Program.CreateHost([], services =>
        {
            services.AddSingleton<IConnectionFactory>(new SqliteConnectionFactory($"Data Source={dbFile};Pooling=False;"));
            configure?.Invoke(services);
        });
        var harness = new AgentHarness(host);
        await harness.Get<IDbUpRunner>().Run(CancellationToken.None);
        return harness;
    }

    /// <summary>
    /// Replaces the customer codes of the common settings file.
    /// </summary>
    public static void WriteSettings(string backendUrl, string[] customerCodes)
    {
        var common = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "appsettings.common.json")));
        common["CustomerCodeProvider"]!["CustomerCodes"] = new JArray(customerCodes);
        common["CustomerCodeProvider"]!["BackendUrl"] = backendUrl;
        common["CustomerCodeProvider"]!["Identifier"] = "6c0b4ad1-5d6e-4c42-9f0e-4a1f7d0c2b11";
        common["CustomerCodeProvider"]!["PollingInterval"] = 1;
        File.WriteAllText(AppDirectory.CommonSettingsFile, common.ToString());
        File.WriteAllText(AppDirectory.SecuritySettingsFile, new JObject
        {
            ["Security"] = new JObject
            {
                ["Psk2fa"] = null,
                ["CryptKey"] = Convert.ToBase64String(new byte[32]),
                ["CryptIv"] = Convert.ToBase64String(new byte[16])
            }
        }.ToString());
    }

    public void Dispose() => Host.Dispose();
}
