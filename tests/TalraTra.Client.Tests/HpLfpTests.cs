using System.IO.Compression;
using System.Net;
using System.Text;
using Akka.Actor;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using TalraTra.Client.Modules.CommandHandlers;
using TalraTra.Client.Modules.CommandsBuffer;
using TalraTra.Client.Modules.Credentials;
using TalraTra.Client.Modules.GrpcClient;
using TalraTra.Client.Modules.Printers;
using TalraTra.HPLFP;
using TalraTra.HPLFP.Definition;
using TalraTra.HPLFP.Interfaces;
using ITimeProvider = TalraTra.HPLFP.Interfaces.ITimeProvider;

namespace TalraTra.Client.Tests;

/// <summary>
/// The collector tests start the HP LFP stand-in on port 80 (the port the agent always uses); the
/// tests of one class run one after another.
/// </summary>
public class HpLfpTests(SnmpSimFixture sim) : IClassFixture<SnmpSimFixture>
{
    private const string Marker = "<Current_Printer_Configuration>";

    [Fact]
    public void Date_range_is_split_into_chunks_and_the_last_one_is_clamped()
    {
        var splitter = new DateRangeSplitter(daysPerRange: 4);

        var ranges = splitter.SplitDateRange(new DateRange(new DateOnly(2024, 1, 1), new DateOnly(2024, 1, 10))).ToList();

        Assert.Equal(
            [
                new DateRange(new DateOnly(2024, 1, 1), new DateOnly(2024, 1, 5)),
                new DateRange(new DateOnly(2024, 1, 5), new DateOnly(2024, 1, 9)),
                new DateRange(new DateOnly(2024, 1, 9), new DateOnly(2024, 1, 11)),
            ],
            ranges);
    }

    [Fact]
    public async Task Collect_reads_the_status_and_usage_pages_and_hashes_them_without_the_timestamp()
    {
        using var printer = StandIn.Start("HpLfpPrinter");

        var first = Assert.IsType<CollectHttpReplyOk<LfpData>>(await Collect(new ServiceCollection())).Data;
        var second = Assert.IsType<CollectHttpReplyOk<LfpData>>(await Collect(new ServiceCollection())).Data;

        Assert.Contains("<Printer_Status>", first.Status.XmlContent.Value);
        Assert.Contains("<Printer_Usage>", first.Usage.XmlContent.Value);
        Assert.Equal(TransferEncoding.NotCompressed, first.Status.XmlContent.Encoding);
        // The printer stamps each page with the time it was read; unchanged pages keep their hash.
        Assert.NotEqual(first.Status.XmlContent, second.Status.XmlContent);
        Assert.Equal(first.Status.UnCompressedXmlHash, second.Status.UnCompressedXmlHash);
        Assert.Equal(first.Usage.UnCompressedXmlHash, second.Usage.UnCompressedXmlHash);
    }

    [Fact]
    public async Task Collect_wakes_a_sleeping_printer_and_then_reads_it()
    {
        using var printer = StandIn.Start("HpLfpPrinter", "--asleep");

        var reply = await Collect(new ServiceCollection());

        var data = Assert.IsType<CollectHttpReplyOk<LfpData>>(reply).Data;
        Assert.Contains(Marker, data.Status.XmlContent.Value);
        Assert.Contains(Marker, data.Usage.XmlContent.Value);
        Assert.Contains(printer.Output, line => line.StartsWith("POST /wakeup.htm/config"));
    }

    [Fact]
    public async Task Collect_fails_when_the_printer_does_not_wake_up_in_time()
    {
        using var printer = StandIn.Start("HpLfpPrinter", "--never-wake");
        var services = new ServiceCollection();
        // Each reading of the clock moves it on a minute, so the 120 s limit passes at once.
        services.AddSingleton<ITimeProvider>(new SteppingClock(TimeSpan.FromMinutes(1)));

        var reply = await Collect(services);

        Assert.IsType<CollectHttpReplyFail.WithException>(reply);
        Assert.Contains(printer.Output, line => line.StartsWith("POST /wakeup.htm/config"));
    }

    [Fact]
    public void Hash_ignores_the_timestamp_but_not_the_content()
    {
        static Hash HashOf(string xml) => XmlContent.Create(xml).RemoveTimestamp().GetHash();
        const string body = "<Printer_Status>\n<Timestamp>{0}</Timestamp>\n<Status>{1}</Status>\n</Printer_Status>";

        var first = HashOf(string.Format(body, "2026-01-01T10:00:00Z", "ready"));

        Assert.Equal(first, HashOf(string.Format(body, "2026-01-01T10:05:00Z", "ready")));
        Assert.NotEqual(first, HashOf(string.Format(body, "2026-01-01T10:00:00Z", "printing")));
        Assert.Matches("^[0-9A-F]{40}$", first.Value);
    }

    [Fact]
    public async Task A_queued_DoPrinterScan_of_the_LFP_printer_posts_status_and_usage_and_a_second_scan_no_change()
    {
        using var backend = await BackendStandIn.Start();
        using var agent = await AgentHarness.Start(backend.Url, ["ACME"]);
        using var device = StandIn.Start("HpLfpPrinter");
        var tenant = await TenantActors.Activate(agent);
        // snmpsim's DesignJet answers discovery with its community; the backend stand-in's
        // printertypes.json makes it an HP LFP printer.
        await agent.Get<ICredentialsService>().Upsert(new Credential(new CredentialId(1), tenant.CustomerId, new CredentialsV2("designjet"), null));
        var discovery = new DiscoverPrintersCommand(CommandId.New(), tenant.Id);
        await agent.Services.GetServices<ICommandHandler>().Single(h => h.CanHandle(discovery)).Handle(discovery, default);
        var printer = Assert.Single(await agent.Get<IPrintersService>().GetAllByCustomerConfigurationId(tenant.CustomerId, 1).ToArrayAsync());
        Assert.True(printer.Environment.IsHPLFP);

        var buffer = TenantActors.Buffer(agent, tenant);
        backend.Queue("DoPrinterScan", new { CommandId = "c-lfp", CustomerId = tenant.CustomerId, CustomerConfigurationId = 1, DeviceId = int.Parse(printer.Id.Value), ScanFunction = "All", Otp = "" });
        await agent.Get<IRemoteCommandsGrpcPoller>().Poll(default);

        var first = await ScanUntilPosted(backend, null, 1);
        var second = await ScanUntilPosted(backend, buffer, 2);

        Assert.Equal(printer.Id.Value, (string)first["deviceId"]!);
        Assert.Equal("HP", (string)first["brand"]!);
        Assert.Null(first["noChange"]);
        Assert.Equal("Zip64", (string)first["lfpData"]!["status"]!["encoding"]!);
        Assert.Contains("<Printer_Status>", Unzip(first["lfpData"]!["status"]!));
        Assert.Contains("<Printer_Usage>", Unzip(first["lfpData"]!["usage"]!));
        // Only the timestamps changed: the backend hears NoChange with empty pages.
        Assert.True((bool)second["noChange"]!);
        Assert.Null(second["lfpData"]!["status"]?["content"]);
        Assert.Null(second["lfpData"]!["usage"]?["content"]);
    }

    /// <summary>
    /// Asks the buffer, when given, for an HP LFP scan (a scan still buffered is not scheduled twice) until the
    /// backend has the given number of PostHPLFPData calls; returns the last request.
    /// </summary>
    private static async Task<JObject> ScanUntilPosted(BackendStandIn backend, IActorRef? buffer, int count)
    {
        for (var attempt = 0; attempt < 100 && backend.Posted("PostHPLFPData").Count() < count; attempt++)
        {
            buffer?.Tell(ScheduleScanHPLFPCommand.Instance);
            await Task.Delay(300);
        }

        return (JObject)backend.Posted("PostHPLFPData").ElementAt(count - 1)["request"]!;
    }

    /// <summary>
    /// The page of a posted XmlData: protobuf bytes holding the base64 of a zip with one entry.
    /// </summary>
    private static string Unzip(JToken xmlData)
    {
        var zip64 = Encoding.UTF8.GetString(Convert.FromBase64String((string)xmlData["content"]!));
        using var archive = new ZipArchive(new MemoryStream(Convert.FromBase64String(zip64)));
        using var reader = new StreamReader(archive.Entries.Single().Open());
        return reader.ReadToEnd();
    }

    /// <summary>
    /// Collects from 127.0.0.1 through the collector the agent's container builds.
    /// </summary>
    private static async Task<ICollectHttpReply> Collect(ServiceCollection services)
    {
        services.AddLogging();
        Program.AddComponents(services, new ConfigurationBuilder().Build());
        await using var provider = services.BuildServiceProvider();
        var collector = provider.GetRequiredService<IHpLfpCollector>();

        return await collector.Collect(
            new HpLfpParm(new IPEndPoint(IPAddress.Loopback, 80), null, DateOnly.FromDateTime(DateTime.UtcNow), false),
            CancellationToken.None);
    }

    private sealed class SteppingClock(TimeSpan step) : ITimeProvider
    {
        private DateTime now = DateTime.UtcNow;

        public DateTime Now => now += step;
    }
}
