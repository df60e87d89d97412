using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using Akka.Actor;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using TalraTra.Client.Infrastructure;
using TalraTra.Client.Modules.AgentConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.CommandHandlers;
using TalraTra.Client.Modules.CommandsBuffer;
using TalraTra.Client.Modules.Credentials;
using TalraTra.Client.Modules.GrpcClient;
using TalraTra.Client.Modules.Mqtt;
using TalraTra.Client.Modules.OidRegistries;
using TalraTra.Client.Modules.Printers;
using TalraTra.Client.Modules.RemoteCommands;

namespace TalraTra.Client.Tests;

/// <summary>
/// Remote commands queued on the backend stand-in, fetched by the poller, handled and reported with
/// UpdateRemoteCommand (Complete, or Error with the message).
/// </summary>
public class RemoteCommandsTests
{
    private const string Code = "ACME";

    [Fact]
    public async Task Configuration_commands_fetch_the_customers_data_again_and_an_unknown_customer_is_an_error()
    {
        using var backend = await BackendStandIn.Start();
        Directory.CreateDirectory(Path.Combine(backend.DataFolder, Code));
        File.WriteAllText(Path.Combine(backend.DataFolder, Code, "exclusions.json"), """{"exclusions":[{"ipAddress":"127.0.0.9"}]}""");
        File.WriteAllText(Path.Combine(backend.DataFolder, Code, "overrides.json"), """{"overrides":[{"macAddressOrIpAddress":"127.0.0.9","brand":"HP","model":"X"}]}""");
        using var agent = await AgentHarness.Start(backend.Url, [Code]);
        var customerId = await Activate(agent);
        var configurations = agent.Get<ICustomerConfigurationsService>();
        var rules = agent.Get<IDiscoveryRulesService>();
        await configurations.DeleteAllByCustomerId(customerId, default);
        await rules.DeleteAllByCustomerId(customerId);
        await rules.DeleteAllExclusionsByCustomerId(customerId);
        await rules.DeleteAllOverridesByCustomerId(customerId);
        var registrations = backend.Posted("PostRegistration").Count();
        var environments = backend.Posted("PostEnvironmentData").Count();

        var results = await Run(backend, agent,
            ("GetCustomerConfiguration", new { CustomerId = customerId }),
            ("GetDiscoveryRules", new { CustomerId = customerId }),
            ("ReloadExclusions", new { CustomerId = customerId }),
            ("ReloadOverrides", new { CustomerId = customerId }),
            ("RegisterConnector", new { CustomerId = customerId }),
            ("SendEnviroment", new { CustomerId = customerId }),
            ("GetCustomerConfiguration", new { CustomerId = 424242 }));

        Assert.All(results[..6], x => Assert.Equal("Complete", $"{x["status"]}{x["error"]}"));
        Assert.Equal(1, Assert.Single(await configurations.GetAll(default)).Id.Value);
        Assert.NotEmpty(await rules.GetAll());
        Assert.Equal("127.0.0.9", Assert.Single(await rules.GetExclusions(customerId)).IpAddress);
        Assert.Equal("HP", Assert.Single(await rules.GetOverrides(customerId)).Brand);
        Assert.Equal(registrations + 1, backend.Posted("PostRegistration").Count());
        Assert.Equal(environments + 1, backend.Posted("PostEnvironmentData").Count());
        Assert.Equal("Error", (string)results[6]["status"]);
        Assert.Equal("Customer 424242 not found", (string)results[6]["error"]);
    }

    [Fact]
    public async Task Credential_printer_and_registry_commands_change_the_database()
    {
        using var backend = await BackendStandIn.Start();
        using var agent = await AgentHarness.Start(backend.Url, [Code]);
        var customerId = await Activate(agent);
        var credentials = agent.Get<ICredentialsService>();
        var printers = agent.Get<IPrintersService>();
        await credentials.Upsert(new Credential(new CredentialId(8), customerId, new CredentialsV2("old"), null));
        await printers.Upsert(StoredPrinter("31", customerId, "TESTPRINTER"), default);
        var registryId = new OidRegistryId("TESTPRINTER", "M1", OidRegistryCategories.Meters, "1");
        Assert.NotNull(await agent.Get<IOidRegistriesService>().Get(registryId, customerId, default));

        var results = await Run(backend, agent,
            ("SetCustomerCredentials", new { Id = new { Value = 7 }, CustomerId = customerId, CredentialsV2 = new { Community = "private" } }),
            ("DeleteCustomerCredentials", new { Id = new { Value = 8 }, CustomerId = customerId }),
            ("DeletePrinter", new { CustomerId = customerId, PrinterId = 31 }),
            ("ClearOidRegistry", new { }),
            ("DeletePrinter", new { CustomerId = customerId, PrinterId = 32 }));

        Assert.All(results[..4], x => Assert.Equal("Complete", $"{x["status"]}{x["error"]}"));
        Assert.Equal("private", (await credentials.Get(new CredentialId(7))).CredentialsV2.Community);
        Assert.Null(await credentials.Get(new CredentialId(8)));
        Assert.Null(await printers.GetFirst(new PrinterId("31"), default));
        Assert.Null(await agent.Get<IOidRegistriesRepository>().Get(registryId));
        Assert.Equal($"Printer 32 of customer {customerId} not found", (string)results[4]["error"]);
    }

    [Fact]
    public async Task Settings_and_upload_commands_write_the_settings_and_post_to_the_backend()
    {
        using var backend = await BackendStandIn.Start();
        File.WriteAllText(Path.Combine(backend.DataFolder, "default", "mqtt.json"), """{"clientId":"agent","host":"127.0.0.1","port":1883}""");
        // The endpoints CheckEndpoints tests are outside this machine: their connections fail here.
        using var agent = await AgentHarness.Start(backend.Url, [Code], services =>
            services.AddHttpClient<TalraTra.Client.Modules.HttpProxyClient.HttpProxy>().ConfigurePrimaryHttpMessageHandler(() =>
                new SocketsHttpHandler { ConnectCallback = (_, _) => throw new HttpRequestException("no network") }));
        var customerId = await Activate(agent);
        Directory.CreateDirectory(AppDirectory.LogFolderPath);
        File.WriteAllText(Path.Combine(AppDirectory.LogFolderPath, "old.log"), "old");
        File.SetLastWriteTimeUtc(Path.Combine(AppDirectory.LogFolderPath, "old.log"), DateTime.UtcNow.AddDays(-1));
        File.WriteAllText(Path.Combine(AppDirectory.LogFolderPath, "new.log"), "new");

        var results = await Run(backend, agent,
            ("SetConnectorConfiguration", new { RemoteUrl = backend.Url, UseMqtt = true, PingInterval = 30, SnmpAgentUseBlocking = true }),
            ("SetMqttConfigs", new { }),
            ("SendLog", new { CustomerId = customerId, SendFullLogs = true, UseStream = true }),
            ("SendLog", new { CustomerId = customerId, SendFullLogs = false, UseStream = false }),
            ("CheckEndpoints", new { }));

        Assert.All(results, x => Assert.Equal("Complete", $"{x["status"]}{x["error"]}"));
        var settings = JObject.Parse(File.ReadAllText(AppDirectory.CommonSettingsFile));
        Assert.Equal(30, (int)settings["CustomerCodeProvider"]!["PollingInterval"]!);
        Assert.True((bool)settings["SnmpAgent"]!["UseBlocking"]!);
        Assert.Equal("127.0.0.1", (await agent.Get<IMqttConfigurationsRepository>().Get(new MqttConfigurationId("mqtt"))).Host);
        // The agent's own log (client-<date>.log) is in the folder too, and it is the newest file.
        Assert.Superset(new HashSet<string> { "new.log", "old.log" }, ZipEntries((string)backend.Posted("UploadLogs").Single()["request"]!["chunkData"]!).ToHashSet());
        Assert.StartsWith("client-", Assert.Single(ZipEntries((string)backend.Posted("PostLogs").Single()["request"]!["logsBase64"]!)));
        Assert.Contains("KO", backend.Posted("PostCheckEndpoints").Single()["request"]!.ToString());
    }

    [Fact]
    public async Task Zebra_commands_are_scheduled_for_the_printer_and_the_operation_is_reported()
    {
        using var backend = await BackendStandIn.Start();
        using var agent = await AgentHarness.Start(backend.Url, [Code]);
        var customerId = await Activate(agent);
        await agent.Get<IPrintersService>().Upsert(StoredPrinter("41", customerId, "ZEBRA"), default);
        var operation = Guid.NewGuid().ToString();
        var failed = Guid.NewGuid().ToString();

        var results = await Run(backend, agent,
            ("DoZebraRemoteCommands", new { CustomerId = customerId, PrinterId = 41, OperationId = operation, JsonCommands = """{"Reboot":120}""" }),
            ("DoZebraSettingsCollect", new { CustomerId = customerId, CustomerConfigurationId = 1, DeviceId = 41, SettingsToCollect = new[] { "ip.ftp.enable" } }),
            ("DoZebraRemoteCommands", new { CustomerId = customerId, PrinterId = 42, OperationId = failed, JsonCommands = "{}" }));

        Assert.All(results[..2], x => Assert.Equal("Complete", $"{x["status"]}{x["error"]}"));
        var tenant = (await agent.Get<ITenantsService>().GetAll(default)).Single(x => x.CustomerId == customerId);
        var scheduled = await agent.Get<ICommandsBufferService>().GetReadyCommands(tenant.Id, 100);
        Assert.Equal("""{"Reboot":120}""", scheduled.OfType<DoZebraCommandsCommand>().Single(x => x.PrinterId == "41").JsonCommands);
        Assert.Equal(["ip.ftp.enable"], scheduled.OfType<ScanZebraSettingsCommand>().Single(x => x.PrinterId == "41").SettingsToCollect);
        var operations = backend.Posted("UpdateOperation").Select(x => x["request"]!).ToList();
        Assert.Equal("100", (string)operations.Single(x => (string)x["operationId"] == operation)["statusCode"]);
        var failure = operations.Single(x => (string)x["operationId"] == failed);
        Assert.Equal(("Failure", "154"), ((string)failure["status"], (string)failure["statusCode"]));
        Assert.Equal("Error", (string)results[2]["status"]);
    }

    [Fact]
    public async Task Update_commands_download_the_package_and_hand_it_to_the_monitor_from_the_vendors_domain_only()
    {
        // One loopback web app plays the download server and the monitor; every HTTP connection of
        // the agent is led to it, so the download URL keeps the vendor's host name the check wants.
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.ConfigureKestrel(x => x.Listen(IPAddress.Loopback, 0));
        await using var web = builder.Build();
        var monitorCalls = new List<string>();
        web.MapGet("/{name}", (string name) => Results.Bytes(Zip("version.txt", name)));
        web.MapPost("/{controller}/Update", async (HttpRequest request) =>
        {
            var body = await new StreamReader(request.Body).ReadToEndAsync();
            lock (monitorCalls) monitorCalls.Add(body);
            return Results.Json(true);
        });
        await web.StartAsync();
        var port = new Uri(web.Urls.First()).Port;

        using var backend = await BackendStandIn.Start();
        var data = Path.Combine(backend.DataFolder, "default");
        File.WriteAllText(Path.Combine(data, "dcacommand.json"), $$"""{"url":"http://dl.syrivik.com:{{port}}/client.zip"}""");
        File.WriteAllText(Path.Combine(data, "jamccommand.json"), $$"""{"url":"http://dl.syrivik.com:{{port}}/jamc.zip"}""");
        File.WriteAllText(Path.Combine(data, "upcommand.json"), $$"""{"url":"http://dl.syrivik.com:{{port}}/up.zip"}""");
        Directory.CreateDirectory(Path.Combine(backend.DataFolder, "OTHER"));
        File.WriteAllText(Path.Combine(backend.DataFolder, "OTHER", "dcacommand.json"), $$"""{"url":"http://127.0.0.1:{{port}}/client.zip"}""");
        HttpMessageHandler ToWebApp() => new SocketsHttpHandler
        {
            ConnectCallback = async (_, ct) =>
            {
                var socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
                await socket.ConnectAsync(IPAddress.Loopback, port, ct);
                return new NetworkStream(socket, ownsSocket: true);
            }
        };
        using var agent = await AgentHarness.Start(backend.Url, [Code, "OTHER"], services =>
        {
            services.ConfigureHttpClientDefaults(x => x.ConfigurePrimaryHttpMessageHandler(ToWebApp));
            services.AddHttpClient<TalraTra.Client.Modules.HttpProxyClient.HttpProxy>().ConfigurePrimaryHttpMessageHandler(ToWebApp);
        });
        var customerId = await Activate(agent);
        var other = (await agent.Get<ICustomersService>().GetByCode("OTHER", default)).Id.Value;
        var date = DateTime.UtcNow;

        var results = await Run(backend, agent,
            ("DcaRemote", new { CustomerId = customerId, Command = "client", DateRequest = date, Otp = "111111" }),
            ("JamcRemote", new { CustomerId = customerId, Command = "update", RegistrationKey = "KEY-1", SdsStack = "EU", DateRequest = date, Otp = "222222" }),
            ("Up", new { CustomerId = customerId, Command = "up", DateRequest = date, Otp = "333333" }),
            ("DcaRemote", new { CustomerId = other, Command = "client", DateRequest = date, Otp = "444444" }));

        Assert.All(results[..3], x => Assert.Equal("Complete", $"{x["status"]}{x["error"]}"));
        Assert.Equal("client.zip", File.ReadAllText(Path.Combine(AppDirectory.DownloadsFolder, "client", "extract", "version.txt")));
        Assert.Equal("jamc.zip", File.ReadAllText(Path.Combine(AppDirectory.DownloadsFolder, "jamc", "extract", "version.txt")));
        Assert.Equal("up.zip", File.ReadAllText(Path.Combine(AppDirectory.DownloadsFolder, "up", "extract", "version.txt")));
        Assert.Contains("KEY-1", File.ReadAllText(Path.Combine(AppDirectory.AppDataPath, "jamc.json")));
        Assert.Contains(monitorCalls, x => x.Contains("\"client\"") && x.Contains("111111"));
        Assert.Contains(monitorCalls, x => x.Contains("KEY-1") && x.Contains("222222"));
        Assert.Contains(monitorCalls, x => x.Contains("\"up\"") && x.Contains("333333"));
        Assert.DoesNotContain(monitorCalls, x => x.Contains("444444"));
        Assert.StartsWith("Invalid SyriVik Url detected", (string)results[3]["error"]);
    }

    /// <summary>
    /// Registers the customers and builds the tenants as AgentService does, and reports handled
    /// commands as the poller actor does; returns the customer's id.
    /// </summary>
    internal static async Task<int> Activate(AgentHarness agent)
    {
        var configurations = agent.Get<IAgentConfigurationsService>();
        await configurations.Execute(new ActivateAgentCommand(), default);
        await configurations.Execute(new ActivateConfigurationsCommand(), default);
        var system = agent.Get<ActorSystem>();
        var poller = agent.Get<IRemoteCommandsGrpcPoller>();
        system.EventStream.Subscribe(system.ActorOf(Props.Create(() => new Reporter(poller))), typeof(RemoteCommandHandled));
        return (await agent.Get<ICustomersService>().GetByCode(Code, default)).Id.Value;
    }

    /// <summary>
    /// Queues the commands, polls once and waits for each one's final report, in the given order.
    /// </summary>
    internal static async Task<JObject[]> Run(BackendStandIn backend, AgentHarness agent, params (string Command, object Args)[] commands)
    {
        var ids = new List<string>();
        foreach (var (command, args) in commands)
        {
            var message = JObject.FromObject(args);
            message["CommandId"] = Guid.NewGuid().ToString();
            backend.Queue(command, message);
            ids.Add((string)message["CommandId"]!);
        }

        await agent.Get<IRemoteCommandsGrpcPoller>().Poll(default);
        for (var deadline = DateTime.UtcNow.AddSeconds(90); ; await Task.Delay(100))
        {
            var done = backend.Posted("UpdateRemoteCommand").Select(x => (JObject)x["request"]!)
                .Where(x => (string)x["status"] is "Complete" or "Error")
                .GroupBy(x => (string)x["commandId"]!).ToDictionary(x => x.Key, x => x.First());
            if (ids.All(done.ContainsKey))
            {
                return ids.Select(x => done[x]).ToArray();
            }

            Assert.True(DateTime.UtcNow < deadline, "Not all remote commands were reported");
        }
    }

    internal static Printer StoredPrinter(string id, int customerId, string brand) =>
        new(new PrinterId(id), customerId, 1, brand, "M1", PrinterStatus.Managed,
            new PrinterEnvironment("127.0.0.1", "02-00-00-00-00-" + id, "SN" + id, [161], "", "", ["V2C"], false, [], [], "", "", false),
            null, null, null);

    private static string[] ZipEntries(string base64)
    {
        using var zip = new ZipArchive(new MemoryStream(Convert.FromBase64String(base64)));
        return zip.Entries.Select(x => x.Name).Order().ToArray();
    }

    private static byte[] Zip(string entry, string content)
    {
        var stream = new MemoryStream();
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, leaveOpen: true))
        {
            using var writer = new StreamWriter(zip.CreateEntry(entry).Open());
            writer.Write(content);
        }
        return stream.ToArray();
    }

    private sealed class Reporter : ReceiveActor
    {
        public Reporter(IRemoteCommandsGrpcPoller poller) => ReceiveAsync<RemoteCommandHandled>(poller.PollResult);
    }
}
