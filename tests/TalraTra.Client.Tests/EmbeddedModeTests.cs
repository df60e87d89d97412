using Akka.Actor;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using TalraTra.Client.Modules.AgentConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.CommandHandlers;
using TalraTra.Client.Modules.CommandsBuffer;
using TalraTra.Client.Modules.Printers;

namespace TalraTra.Client.Tests;

/// <summary>
/// Embedded mode: stored walks (Data/office-printer.wlk is the agent's own SendGetOrWalk output of
/// the snmpsim office printer, community public) in the EmbeddedModeProvider folder, discovered and
/// scanned without the device, posted to the backend stand-in.
/// </summary>
public class EmbeddedModeTests
{
    private const int CustomerId = 4711;
    private const string PageCounter = "1.3.6.1.2.1.43.10.2.1.4.1.1";
    private static readonly string OfficeWalk = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "office-printer.wlk"));

    [Fact]
    public async Task A_walk_file_in_the_folder_ends_with_the_printer_posted_and_its_values_uploaded_by_the_running_agent()
    {
        using var backend = await BackendStandIn.Start();
        var folder = NewFolder();
        File.WriteAllText(Path.Combine(folder, $"{CustomerId}_127.0.0.1_get_or_walk.wlk"), OfficeWalk);
        using var agent = await Start(backend, folder);

        await agent.Host.StartAsync();
        for (var i = 0; i < 300 && !backend.Posted("PostPrinterData").Any(); i++)
        {
            await Task.Delay(200);
        }
        await agent.Host.StopAsync();

        var printer = backend.Posted("PostDiscoveredPrinter").Single()["request"]!;
        Assert.Equal(("127.0.0.1", "RICOH", "RICOH IM C3000", "3100R012345", "00-26-73-A1-B2-C3"),
            ((string)printer["ipAddress"]!, (string)printer["brand"]!, (string)printer["model"]!, (string)printer["serialNumber"]!, (string)printer["macAddress"]!));
        var values = backend.Posted("PostPrinterData").Single()["request"]!;
        Assert.Equal(("All", "48213", "40", "3100R012345"), ((string)values["category"]!, (string)values["oids"]![PageCounter]!,
            (string)values["oids"]!["1.3.6.1.2.1.43.11.1.1.9.1.2"]!, (string)values["oids"]!["1.3.6.1.2.1.43.5.1.1.17.1"]!));
        Assert.Equal("RICOH", Assert.Single(await agent.Get<IPrintersService>().GetAllByCustomerConfigurationId(CustomerId, 1).ToArrayAsync()).Brand);
        Assert.Empty(Directory.GetFiles(folder, "*", SearchOption.AllDirectories));
    }

    [Fact]
    public async Task Load_logs_a_missing_folder_and_then_moves_the_customers_oldest_walk_files_outside_Working_and_Error()
    {
        using var backend = await BackendStandIn.Start();
        var folder = Path.Combine(NewFolder(), "later");
        using var agent = await Start(backend, folder, files: 2);
        var tenant = await TenantActors.Activate(agent);
        var handler = TenantActors.Handler(agent);
        var system = agent.Get<ActorSystem>();
        var errors = Inbox.Create(system);
        system.EventStream.Subscribe(errors.Receiver, typeof(Akka.Event.Error));

        handler.Tell(new ExecuteCommand(new LoadEmbeddedCommand(CommandId.New(), tenant.Id)));
        var error = (Akka.Event.Error)await errors.ReceiveAsync(TimeSpan.FromSeconds(10));

        Assert.Contains("Directory doesn't exists", error.Cause.ToString());
        var names = new[]
        {
            $"Error/{CustomerId}_127.0.0.2_failed.wlk", $"Working/{CustomerId}_127.0.0.3_inwork.wlk", $"{CustomerId}_127.0.0.4_old.wlk",
            $"999_127.0.0.5_other.wlk", $"sub/{CustomerId}_127.0.0.6_middle.wlk", $"{CustomerId}_127.0.0.7_notes.txt", $"{CustomerId}_127.0.0.8_new.wlk"
        };
        for (var i = 0; i < names.Length; i++)
        {
            var path = Path.Combine(folder, names[i]);
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            File.WriteAllText(path, OfficeWalk);
            File.SetLastWriteTimeUtc(path, DateTime.UtcNow.AddMinutes(i - names.Length));
        }
        await handler.Ask<CommandHandled>(new ExecuteCommand(new LoadEmbeddedCommand(CommandId.New(), tenant.Id)), TimeSpan.FromSeconds(10));

        string[] Names(string sub) => Directory.GetFiles(Path.Combine(folder, sub)).Select(Path.GetFileName).Order().ToArray()!;
        Assert.Equal([$"{CustomerId}_127.0.0.3_inwork.wlk", $"{CustomerId}_127.0.0.4_old.wlk", $"{CustomerId}_127.0.0.6_middle.wlk"], Names("Working"));
        Assert.Equal([$"{CustomerId}_127.0.0.7_notes.txt", $"{CustomerId}_127.0.0.8_new.wlk", "999_127.0.0.5_other.wlk"], Names(""));
        var scans = await agent.Get<ICommandsBufferService>().GetReadyCommands(tenant.Id, 10);
        Assert.Equal([Path.Combine(folder, "Working", $"{CustomerId}_127.0.0.4_old.wlk"), Path.Combine(folder, "Working", $"{CustomerId}_127.0.0.6_middle.wlk")],
            scans.Cast<ScanEmbeddedCommand>().Select(x => x.PrinterId).Order().ToArray());
    }

    /// <summary>
    /// A line that is no ".oid = value" line continues the value before it; a walk that starts with
    /// one, is empty, has no address in its name or holds no printer the rules know is moved to Error.
    /// </summary>
    [Theory]
    [InlineData("continued value", "127.0.0.1", true)]
    [InlineData("no walk line first", "127.0.0.1", false)]
    [InlineData("empty", "127.0.0.1", false)]
    [InlineData("office", "printer-host", false)]
    [InlineData("no printer", "127.0.0.1", false)]
    public async Task Scan_reads_the_walk_file_or_moves_it_to_Error(string content, string address, bool posted)
    {
        using var backend = await BackendStandIn.Start();
        var folder = NewFolder();
        using var agent = await Start(backend, folder);
        var tenant = await TenantActors.Activate(agent);
        var name = $"{CustomerId}_{address}_get_or_walk.wlk";
        var file = Path.Combine(Directory.CreateDirectory(Path.Combine(folder, "Working")).FullName, name);
        File.WriteAllText(file, content switch
        {
            "continued value" => OfficeWalk.Replace(".1.3.6.1.2.1.1.5.0 = office-mfp-1\n", ".1.3.6.1.2.1.1.5.0 = office-mfp-1\nsecond line\n"),
            "no walk line first" => "Walk of the office printer\n" + OfficeWalk,
            "empty" => "",
            "no printer" => ".1.3.6.1.2.1.1.5.0 = office-mfp-1\n",
            _ => OfficeWalk
        });

        await TenantActors.Handler(agent).Ask<CommandHandled>(
            new ExecuteCommand(new ScanEmbeddedCommand(CommandId.New(), tenant.Id, file)), TimeSpan.FromSeconds(30));

        Assert.False(File.Exists(file));
        Assert.Equal(!posted, File.Exists(Path.Combine(folder, "Error", name)));
        var values = backend.Posted("PostPrinterData").SingleOrDefault()?["request"];
        Assert.Equal(posted ? "office-mfp-1\nsecond line" : null, (string?)values?["oids"]?["1.3.6.1.2.1.1.5.0"]);
    }

    [Fact]
    public async Task A_blank_serial_number_is_passed_over_for_the_rules_next_serial_number_oid()
    {
        using var backend = await BackendStandIn.Start();
        var rules = JObject.Parse(File.ReadAllText(Path.Combine(backend.DataFolder, "default", "rules.json")));
        rules["discoveryBrandRules"]![2]!["discoveryModelRules"]![0]!["serialNumberOids"] = new JArray("1.3.6.1.4.1.367.3.2.1.2.1.4.0", "1.3.6.1.2.1.43.5.1.1.17.1");
        File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(backend.DataFolder, "ACME")).FullName, "rules.json"), rules.ToString());
        var folder = NewFolder();
        using var agent = await Start(backend, folder);
        var tenant = await TenantActors.Activate(agent);
        var file = Path.Combine(Directory.CreateDirectory(Path.Combine(folder, "Working")).FullName, $"{CustomerId}_127.0.0.1_get_or_walk.wlk");
        File.WriteAllText(file, OfficeWalk.Replace(".1.3.6.1.4.1.367.3.2.1.2.1.4.0 = 3100R012345", ".1.3.6.1.4.1.367.3.2.1.2.1.4.0 = "));

        await TenantActors.Handler(agent).Ask<CommandHandled>(
            new ExecuteCommand(new ScanEmbeddedCommand(CommandId.New(), tenant.Id, file)), TimeSpan.FromSeconds(30));

        Assert.Equal("3100R012345", (string)backend.Posted("PostDiscoveredPrinter").Single()["request"]!["serialNumber"]!);
    }

    private static string NewFolder() =>
        Directory.CreateDirectory(Path.Combine(TestEnvironment.Home, "embedded-" + Guid.NewGuid().ToString("N"))).FullName;

    /// <summary>
    /// The agent for the customer ACME (id 4711 in the backend's registration answer), with embedded
    /// mode on for the folder.
    /// </summary>
    private static Task<AgentHarness> Start(BackendStandIn backend, string folder, int files = 10)
    {
        var customerFolder = Directory.CreateDirectory(Path.Combine(backend.DataFolder, "ACME")).FullName;
        File.WriteAllText(Path.Combine(customerFolder, "registration.json"), new JObject { ["customerId"] = CustomerId }.ToString());
        return AgentHarness.Start(backend.Url, ["ACME"], services => services.Configure<EmbeddedModeProviderSettings>(x =>
        {
            x.IsEnabled = true;
            x.FileFolder = folder;
            x.NrOfFilesToWork = files;
        }));
    }
}
