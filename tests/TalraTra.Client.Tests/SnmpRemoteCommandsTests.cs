using System.IO.Compression;
using Newtonsoft.Json.Linq;
using TalraTra.Client.Modules.Credentials;
using TalraTra.Client.Modules.Printers;

namespace TalraTra.Client.Tests;

/// <summary>
/// The remote commands that read the snmpsim office printer (127.0.0.1:1161, community public) or
/// ping an address, through the dispatch chain, with the result posted to the backend stand-in.
/// </summary>
public class SnmpRemoteCommandsTests(SnmpSimFixture sim) : IClassFixture<SnmpSimFixture>
{
    private const string PageCounter = ".1.3.6.1.2.1.43.10.2.1.4.1.1 = 48213";

    [Fact]
    public async Task SendGetOrWalk_posts_the_walk_or_the_get_of_the_device_and_an_offline_device_is_an_error()
    {
        using var backend = await BackendStandIn.Start();
        using var agent = await AgentHarness.Start(backend.Url, ["ACME"]);
        var customerId = await RemoteCommandsTests.Activate(agent);
        object Args(string ip, string rootOid, bool doWalk) => new
        {
            CustomerId = customerId, IpAddress = ip, Port = SnmpSimFixture.Port, Timeout = 1000, Version = "v2c",
            Community = "public", RootOid = rootOid, DoWalk = doWalk, ContentType = "UTF-8", Otp = ""
        };

        var walk = await RemoteCommandsTests.Run(backend, agent, ("SendGetOrWalk", Args("127.0.0.1", "1.3.6.1.2.1.43", true)));
        var get = await RemoteCommandsTests.Run(backend, agent, ("SendGetOrWalk", Args("127.0.0.1", "1.3.6.1.2.1.1.5.0", false)));
        var offline = await RemoteCommandsTests.Run(backend, agent, ("SendGetOrWalk", Args("127.0.0.2", "1.3.6.1.2.1.1.5.0", false)));

        Assert.All(walk.Concat(get), x => Assert.Equal("Complete", $"{x["status"]}{x["error"]}"));
        var posted = backend.Posted("PostWalk").Select(x => x["request"]!).ToArray();
        Assert.Equal(2, posted.Length);
        Assert.All(posted, x => Assert.Equal($"{customerId}_127.0.0.1", (string)x["deviceId"]!));
        var lines = Unzip(posted[0]);
        Assert.Contains(PageCounter, lines);
        Assert.All(lines, x => Assert.StartsWith(".1.3.6.1.2.1.43.", x));
        Assert.Equal([".1.3.6.1.2.1.1.5.0 = office-mfp-1"], Unzip(posted[1]));
        Assert.Equal("Printer is OFFLINE or SNMP not available by IpAddress or Hostname: 127.0.0.2", (string)offline[0]["error"]);
    }

    [Fact]
    public async Task SendGetOrWalkByPrinterConfig_walks_the_stored_printer_with_its_configuration_and_an_unknown_printer_is_an_error()
    {
        using var backend = await BackendStandIn.Start();
        using var agent = await AgentHarness.Start(backend.Url, ["ACME"]);
        var customerId = await RemoteCommandsTests.Activate(agent);
        await agent.Get<IPrintersService>().Upsert(new Printer(new PrinterId("7"), customerId, 1, "RICOH", "RICOH IM C3000", PrinterStatus.Managed,
            new PrinterEnvironment("127.0.0.1", "00-26-73-A1-B2-C3", "3100R012345", [], "", "", ["V2C"], false, ["1.3.6.1.2.1.1.1.0"], [], null, null, false),
            new CredentialsV2("public"), null, PrinterScanIndex.EMPTY), default);
        object Args(int printerId) => new
        {
            DoWalk = true, CustomerId = customerId, CustomerConfigurationId = 1, PrinterId = printerId, RootOid = "1.3.6.1.2.1.43.10",
            ContentType = "", UseBulkWalk = false, Otp = ""
        };

        var results = await RemoteCommandsTests.Run(backend, agent, ("SendGetOrWalkByPrinterConfig", Args(7)), ("SendGetOrWalkByPrinterConfig", Args(8)));

        Assert.Equal("Complete", $"{results[0]["status"]}{results[0]["error"]}");
        var posted = backend.Posted("PostWalk").Single()["request"]!;
        Assert.Equal($"{customerId}_127.0.0.1", (string)posted["deviceId"]!);
        Assert.Equal([PageCounter], Unzip(posted));
        Assert.Equal($"Printer 8 of customer {customerId} not found", (string)results[1]["error"]);
    }

    [Fact]
    public async Task SendPing_posts_ten_ping_lines_for_the_address()
    {
        using var backend = await BackendStandIn.Start();
        using var agent = await AgentHarness.Start(backend.Url, ["ACME"]);
        var customerId = await RemoteCommandsTests.Activate(agent);

        var results = await RemoteCommandsTests.Run(backend, agent, ("SendPing", new { CustomerId = customerId, IpAddress = "127.0.0.1", Otp = "" }));

        Assert.Equal("Complete", $"{results[0]["status"]}{results[0]["error"]}");
        var posted = backend.Posted("SendPing").Single()["request"]!;
        Assert.Matches(@"^ACME_127\.0\.0\.1_\d{4}-\d\d-\d\dT\d\d_\d\d_\d\d_PING\.TXT$", (string)posted["filename"]!);
        var lines = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String((string)posted["contentBase64"]!))
            .Split('\n', StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(10, lines.Length);
        Assert.All(lines, x => Assert.Matches(@"^\.127\.0\.0\.1: \d+ ms ", x));
    }

    private static string[] Unzip(JToken request)
    {
        using var zip = new ZipArchive(new MemoryStream(Convert.FromBase64String((string)request["walkBase64"]!)));
        using var reader = new StreamReader(zip.Entries.Single().Open());
        return reader.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(x => x.TrimEnd('\r')).ToArray();
    }
}
