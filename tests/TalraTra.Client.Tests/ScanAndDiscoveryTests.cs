using Akka.Actor;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using TalraTra.Client.Modules.AgentConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.CommandHandlers;
using TalraTra.Client.Modules.CommandsBuffer;
using TalraTra.Client.Modules.Credentials;
using TalraTra.Client.Modules.GrpcClient;
using TalraTra.Client.Modules.Printers;
using TalraTra.Client.Modules.RemoteCommands;

namespace TalraTra.Client.Tests;

/// <summary>
/// SNMP scans and discovery as the agent's container builds them, against the snmpsim printer
/// (127.0.0.1:1161, community public; 127.0.0.2 and .3 do not answer) and the backend stand-in.
/// </summary>
public class ScanAndDiscoveryTests(SnmpSimFixture sim) : IClassFixture<SnmpSimFixture>
{
    private const string Mac = "00-26-73-A1-B2-C3";
    private const string PageCounter = "1.3.6.1.2.1.43.10.2.1.4.1.1";

    private sealed record Agent(BackendStandIn Backend, AgentHarness Harness, Tenant Tenant) : IDisposable
    {
        public T Get<T>() where T : notnull => Harness.Get<T>();

        public Task Handle(Command command) =>
            Harness.Services.GetServices<ICommandHandler>().Single(h => h.CanHandle(command)).Handle(command, CancellationToken.None);

        public async Task<Printer[]> Printers() =>
            await Get<IPrintersService>().GetAllByCustomerConfigurationId(Tenant.CustomerId, 1).ToArrayAsync();

        public void Dispose()
        {
            Harness.Dispose();
            Backend.Dispose();
        }
    }

    /// <summary>
    /// The backend stand-in (its data edited first), the agent activated against it and the
    /// customer's generic credential (community public) stored.
    /// </summary>
    private static async Task<Agent> Start(Action<string>? editData = null)
    {
        var backend = await BackendStandIn.Start();
        editData?.Invoke(Path.Combine(backend.DataFolder, "default"));
        var harness = await AgentHarness.Start(backend.Url, ["ACME"]);
        var configurations = harness.Get<IAgentConfigurationsService>();
        await configurations.Execute(new ActivateAgentCommand(), default);
        await configurations.Execute(new ActivateConfigurationsCommand(), default);
        var tenant = (await harness.Get<ITenantsService>().GetAll(default)).Single();
        await harness.Get<ICredentialsService>().Upsert(new Credential(new CredentialId(1), tenant.CustomerId, new CredentialsV2("public"), null));
        return new Agent(backend, harness, tenant);
    }

    private static void Edit(string folder, string file, Action<JObject> edit)
    {
        var json = JObject.Parse(File.ReadAllText(Path.Combine(folder, file)));
        edit(json);
        File.WriteAllText(Path.Combine(folder, file), json.ToString());
    }

    private static JObject Rule(JObject rules, string brand) =>
        rules["discoveryBrandRules"]!.Children<JObject>().Single(r => (string)r["brand"]! == brand);

    private static Task<Printer> AddPrinter(Agent agent, string ip) =>
        AddPrinter(agent, new Printer(new PrinterId("7"), agent.Tenant.CustomerId, 1, "RICOH", "RICOH IM C3000", PrinterStatus.Managed,
            new PrinterEnvironment(ip, Mac, "3100R012345", [], "", "office-mfp-1", ["V2C"], false, ["1.3.6.1.2.1.1.1.0"], [], null, null, false),
            new CredentialsV2("public"), null, PrinterScanIndex.EMPTY));

    private static async Task<Printer> AddPrinter(Agent agent, Printer printer)
    {
        await agent.Get<IPrintersService>().Upsert(printer, default);
        return printer;
    }

    [Theory]
    [InlineData("Meters", PageCounter, "48213")]
    [InlineData("Supplies", "1.3.6.1.2.1.43.11.1.1.9.1.2", "40")]
    [InlineData("Errors", "1.3.6.1.2.1.25.3.5.1.1.1", "3")]
    [InlineData("Attributes", "1.3.6.1.2.1.43.5.1.1.17.1", "3100R012345")]
    [InlineData("All", PageCounter, "48213")]
    public async Task Scan_posts_the_category_values_read_from_the_printer(string category, string oid, string value)
    {
        using var agent = await Start();
        await AddPrinter(agent, "127.0.0.1");
        var id = CommandId.New();
        Command command = category switch
        {
            "Meters" => new ScanMetersCommand(id, agent.Tenant.Id, "7"),
            "Supplies" => new ScanSuppliesCommand(id, agent.Tenant.Id, "7"),
            "Errors" => new ScanErrorsCommand(id, agent.Tenant.Id, "7"),
            "Attributes" => new ScanAttributesCommand(id, agent.Tenant.Id, "7"),
            _ => new ScanAllCommand(id, agent.Tenant.Id, "7")
        };

        await agent.Handle(command);

        var posted = agent.Backend.Posted("PostPrinterData").Single()["request"]!;
        Assert.Equal(category, (string)posted["category"]!);
        Assert.Equal(value, (string)posted["oids"]![oid]!);
        Assert.Equal(category == "All" ? -1 : 1, (int)posted["lastFullReadIndex"]!);
    }

    [Fact]
    public async Task Second_scan_without_change_posts_no_values_and_moves_the_no_change_index()
    {
        using var agent = await Start();
        await AddPrinter(agent, "127.0.0.1");

        await agent.Handle(new ScanMetersCommand(CommandId.New(), agent.Tenant.Id, "7"));
        await agent.Handle(new ScanMetersCommand(CommandId.New(), agent.Tenant.Id, "7"));

        var posts = agent.Backend.Posted("PostPrinterData").Select(p => p["request"]!).ToArray();
        Assert.Equal(2, posts.Length);
        Assert.Equal("48213", (string)posts[0]["oids"]![PageCounter]!);
        Assert.Null(posts[1]["oids"]);
        Assert.Equal(1, (int)posts[1]["lastFullReadIndex"]!);
        Assert.Equal(1, (int)posts[1]["lastNoChangeReadIndex"]!);
        var index = (await agent.Printers()).Single().PrinterScanIndex;
        Assert.Equal((1, 1), (index.MetersFull, index.MetersNoChange));
    }

    [Fact]
    public async Task Printer_that_does_not_answer_is_marked_offline_and_posted_as_such()
    {
        using var agent = await Start();
        await AddPrinter(agent, "127.0.0.2");

        await agent.Handle(new ScanMetersCommand(CommandId.New(), agent.Tenant.Id, "7"));

        Assert.True((await agent.Printers()).Single().Environment.IsOffline);
        var posted = agent.Backend.Posted("PostPrinterData").Single()["request"]!;
        Assert.True((bool)posted["isOffline"]!);
        Assert.Null(posted["oids"]);
        Assert.Equal(-99, (int)posted["lastFullReadIndex"]!);
    }

    [Fact]
    public async Task Discovery_posts_and_stores_the_answering_printer_and_reports_one_device()
    {
        using var agent = await Start();

        await agent.Handle(new DiscoverPrintersCommand(CommandId.New(), agent.Tenant.Id));

        var posted = agent.Backend.Posted("PostDiscoveredPrinter").Single()["request"]!;
        Assert.Equal(("127.0.0.1", "RICOH", "RICOH IM C3000", "3100R012345", Mac),
            ((string)posted["ipAddress"]!, (string)posted["brand"]!, (string)posted["model"]!, (string)posted["serialNumber"]!, (string)posted["macAddress"]!));
        var stored = Assert.Single(await agent.Printers());
        Assert.Equal(("RICOH", Mac, "public"), (stored.Brand, stored.Environment.MacAddress, stored.CredentialsV2?.Community));
        Assert.Equal(1, (int)agent.Backend.Posted("NotifyEndOfDiscovery").Single()["request"]!["numberOfDevices"]!);
    }

    /// <summary>
    /// Brand by MAC prefix, by the COMMON rule's text when no rule knows the MAC, a model directive
    /// and an exact model rule, a model no rule covers (no serial), and no brand at all (nothing posted).
    /// </summary>
    [Theory]
    [InlineData("mac", "RICOH", "RICOH IM C3000", "3100R012345", Mac)]
    [InlineData("common", "RICOH", "RICOH IM C3000", "3100R012345", Mac)]
    [InlineData("directive", "RICOH", "IM C3000", "3100R012345", Mac)]
    [InlineData("no model rule", "RICOH", "RICOH IM C3000", null, Mac)]
    [InlineData("no brand", null, null, null, null)]
    public async Task Discovery_finds_brand_model_and_serial_by_the_rules(string rules, string? brand, string? model, string? serial, string? mac)
    {
        using var agent = await Start(data => Edit(data, "rules.json", json =>
        {
            var ricoh = Rule(json, "RICOH");
            switch (rules)
            {
                case "common":
                    ricoh["macAddresses"] = new JArray();
                    break;
                case "directive":
                    ricoh["modelOids"] = new JArray("1.3.6.1.2.1.25.3.2.1.3.1,L-6");
                    ricoh["discoveryModelRules"]![0]!["model"] = "im c3000";
                    break;
                case "no model rule":
                    ricoh["discoveryModelRules"]![0]!["model"] = "OTHER*";
                    break;
                case "no brand":
                    ricoh.Remove();
                    break;
            }
        }));

        await agent.Handle(new DiscoverPrintersCommand(CommandId.New(), agent.Tenant.Id));

        var posted = agent.Backend.Posted("PostDiscoveredPrinter").SingleOrDefault()?["request"];
        Assert.Equal((brand, model, serial, mac),
            ((string?)posted?["brand"], (string?)posted?["model"], (string?)posted?["serialNumber"], (string?)posted?["macAddress"]));
        Assert.Equal(brand == null ? 0 : 1, (int?)agent.Backend.Posted("NotifyEndOfDiscovery").Single()["request"]!["numberOfDevices"] ?? 0);
    }

    /// <summary>
    /// Exclusions by IP, MAC and serial number keep the printer from being posted; an override by
    /// MAC changes brand and model, unless the configuration does not activate overrides.
    /// </summary>
    [Theory]
    [InlineData("exclusions.json", "{\"exclusions\":[{\"ipAddress\":\"127.0.0.1\"}]}", true, null, null)]
    [InlineData("exclusions.json", "{\"exclusions\":[{\"macAddress\":\"" + Mac + "\"}]}", true, null, null)]
    [InlineData("exclusions.json", "{\"exclusions\":[{\"serialNumber\":\"3100R012345\"}]}", true, null, null)]
    [InlineData("exclusions.json", "{\"exclusions\":[{\"ipAddress\":\"127.0.0.1\"}]}", false, "RICOH", "RICOH IM C3000")]
    [InlineData("overrides.json", "{\"overrides\":[{\"macAddressOrIpAddress\":\"" + Mac + "\",\"brand\":\"HP\",\"model\":\"LASERJET X\"}]}", true, "HP", "LASERJET X")]
    [InlineData("overrides.json", "{\"overrides\":[{\"macAddressOrIpAddress\":\"" + Mac + "\",\"brand\":\"HP\",\"model\":\"LASERJET X\"}]}", false, "RICOH", "RICOH IM C3000")]
    public async Task Discovery_applies_exclusions_and_overrides(string file, string content, bool activate, string? brand, string? model)
    {
        using var agent = await Start(data =>
        {
            File.WriteAllText(Path.Combine(data, file), content);
            Edit(data, "configurations.json", json =>
            {
                json["customerConfigurations"]![0]!["activateExclusions"] = activate;
                json["customerConfigurations"]![0]!["activateOverrides"] = activate;
            });
        });

        await agent.Handle(new DiscoverPrintersCommand(CommandId.New(), agent.Tenant.Id));

        var posted = agent.Backend.Posted("PostDiscoveredPrinter").SingleOrDefault()?["request"];
        Assert.Equal((brand, model), ((string?)posted?["brand"], (string?)posted?["model"]));
    }

    [Fact]
    public async Task DoDiscovery_queues_a_discovery_in_the_tenant_buffer()
    {
        using var agent = await Start();
        agent.Backend.Queue("DoDiscovery", new { CommandId = "remote-2", agent.Tenant.CustomerId, CustomerConfigurationId = 1, Otp = "" });

        await agent.Get<IRemoteCommandsGrpcPoller>().Poll(default);

        var buffer = agent.Get<ICommandsBufferService>();
        Command[] ready = [];
        for (var i = 0; i < 50 && ready.Length == 0; i++)
        {
            await Task.Delay(100);
            ready = await buffer.GetReadyCommands(agent.Tenant.Id, 10);
        }

        Assert.IsType<DiscoverPrintersCommand>(Assert.Single(ready));
    }

    [Fact]
    public async Task DoPrinterScan_for_meters_reaches_the_scan_through_the_buffer()
    {
        using var agent = await Start();
        await agent.Handle(new DiscoverPrintersCommand(CommandId.New(), agent.Tenant.Id));
        var printer = Assert.Single(await agent.Printers());
        agent.Backend.Queue("DoPrinterScan", new
        {
            CommandId = "remote-1", agent.Tenant.CustomerId, CustomerConfigurationId = 1, DeviceId = int.Parse(printer.Id.Value), Otp = "",
            ScanFunction = "Meters"
        });

        // The poller and the actors as AgentService starts them, with short intervals.
        var system = agent.Get<ActorSystem>();
        var poller = system.ActorOf(Props.Create(() => new RemoteCommandsGrpcPollerActor(new RemoteCommandsGrpcPollerActor.Configuration(
            agent.Get<IRemoteCommandsGrpcPoller>(), TimeSpan.FromMilliseconds(500), NullLogger.Instance))));
        system.EventStream.Subscribe(poller, typeof(RemoteCommandHandled));
        var handlers = system.ActorOf(Props.Create(() => new CommandsHandlerActor(
            new CommandsHandlerActor.Configuration(agent.Harness.Services.GetServices<ICommandHandler>(), NullLogger.Instance))));
        system.ActorOf(Props.Create(() => new CommandsBufferActor(new CommandsBufferActor.Configuration(agent.Get<ICommandsBufferService>(),
            agent.Get<IPrintersService>(), handlers, agent.Tenant, 1, TimeSpan.FromMilliseconds(200), NullLogger.Instance))));

        for (var i = 0; i < 100 && !agent.Backend.Posted("UpdateRemoteCommand").Any(p => (string?)p["request"]!["status"] == "Complete"); i++)
        {
            await Task.Delay(200);
        }

        for (var i = 0; i < 100 && !agent.Backend.Posted("PostPrinterData").Any(); i++)
        {
            await Task.Delay(200);
        }

        Assert.Contains(agent.Backend.Posted("UpdateRemoteCommand"), p => (string?)p["request"]!["status"] == "Complete");
        var posted = agent.Backend.Posted("PostPrinterData").Single()["request"]!;
        Assert.Equal(("Meters", "48213"), ((string)posted["category"]!, (string)posted["oids"]![PageCounter]!));
    }
}
