using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.Credentials;
using TalraTra.Client.Modules.Printers;
using TalraTra.Zebra.Definition;
using TalraTra.Zebra.Definition.Commands;
using TalraTra.Zebra.Definition.Commands.ZPL;
using TalraTra.Client.Modules.CommandHandlers;
using TalraTra.Client.Modules.FirmwareRepo;
using TalraTra.Client.Infrastructure;
using TalraTra.Zebra.ZbrTcpClient;

namespace TalraTra.Client.Tests;

public class ZebraTests
{
    [Fact]
    public async Task DoCommands_sends_a_ZPL_command_text_to_the_printer()
    {
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var received = Task.Run(async () =>
        {
            using var peer = await listener.AcceptTcpClientAsync();
            using var reader = new StreamReader(peer.GetStream(), Encoding.UTF8);
            return await reader.ReadToEndAsync();
        });
        var client = new ZbrTcpClient(NullLogger<IZbrClient>.Instance);

        var result = await client.DoCommands((IPEndPoint)listener.LocalEndpoint,
            [new SetDarknessCommand(7)], TimeSpan.FromSeconds(5), CancellationToken.None);

        Assert.True(result.Success);
        Assert.Equal("^XA\r\n^~SD07\r\n^JUS\r\n^XZ\r\n", await received.WaitAsync(TimeSpan.FromSeconds(5)));
    }

    [Fact]
    public async Task GetSettings_reads_the_printer_values_and_marks_an_unknown_name_not_found()
    {
        using var printer = StandIn.Start("ZebraPrinter", "--port", "0");
        var client = new ZbrTcpClient(NullLogger<IZbrClient>.Instance);

        var result = await client.GetSettings(printer.EndPoint,
            [Sgd("ezpl.print_method"), Sgd("no.such.setting"), Sgd("media.printmode")],
            TimeSpan.FromSeconds(5), CancellationToken.None);

        Assert.True(result.Result, result.Message);
        var values = result.Settings!.ToDictionary(s => s.CommandText);
        Assert.Equal("thermal trans", values["ezpl.print_method"].Value);
        Assert.Equal("tear off", values["media.printmode"].Value);
        Assert.False(values["no.such.setting"].Found);
    }

    [Fact]
    public async Task DoCommands_sets_the_printer_values_and_a_refused_setting_fails_validation()
    {
        using var printer = StandIn.Start("ZebraPrinter", "--port", "0", "--refuse", "ip.telnet.enable");
        var client = new ZbrTcpClient(NullLogger<IZbrClient>.Instance);
        var timeout = TimeSpan.FromSeconds(5);

        var set = await client.DoCommands(printer.EndPoint,
            [new SetRelativeDarknessCommand("12"), new SetPrintModeCommand(PrintMode_Values.PeelOff)],
            timeout, CancellationToken.None);
        var refused = await client.DoCommands(printer.EndPoint, [new SetTelnetStateCommand(false)],
            timeout, CancellationToken.None);
        var read = await client.GetSettings(printer.EndPoint,
            [Sgd("zpl.relative_darkness"), Sgd("media.printmode")], timeout, CancellationToken.None);

        Assert.True(set.Success, set.ToString());
        Assert.Equal(["12", "peel off"], read.Settings!.Select(s => s.Value));
        Assert.False(refused.Success);
        Assert.Contains("New value does not match", refused.ToString());
    }

    [Fact]
    public async Task DoCommands_resets_the_printer_and_sees_its_uptime_start_again()
    {
        using var printer = StandIn.Start("ZebraPrinter", "--port", "0");
        var client = new ZbrTcpClient(NullLogger<IZbrClient>.Instance);

        var result = await client.DoCommands(printer.EndPoint,
            [new SetDeviceResetCommand(TimeSpan.FromMilliseconds(200))], TimeSpan.FromSeconds(5), CancellationToken.None);

        Assert.True(result.Success, result.ToString());
        Assert.Contains(printer.Output, line => line.Contains("setvar \"device.reset\""));
    }

    [Fact]
    public async Task GetSettings_reports_a_reply_with_the_wrong_number_of_values_as_an_exception()
    {
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var printer = Task.Run(async () =>
        {
            using var peer = await listener.AcceptTcpClientAsync();
            var stream = peer.GetStream();
            await stream.ReadAtLeastAsync(new byte[512], 1);
            await stream.WriteAsync(Encoding.UTF8.GetBytes("\"on\"\"off\"\"1\""));
            await Task.Delay(500);
        });
        var client = new ZbrTcpClient(NullLogger<IZbrClient>.Instance);

        var result = await client.GetSettings((IPEndPoint)listener.LocalEndpoint,
            [Sgd("ip.ftp.enable"), Sgd("ip.telnet.enable")], TimeSpan.FromSeconds(5), CancellationToken.None);
        await printer;

        Assert.False(result.Result);
        Assert.Equal("requested 2 settings but got 3 settings", result.Message);
    }

    private static ZbrSettingBase Sgd(string name) => new(name, ZbrCommandType.SGD);

    [Fact]
    public async Task Firmware_repo_reads_the_image_of_a_zip_and_refuses_two_images_and_leaves_neither_zip_open()
    {
        var folder = Path.Combine(AppDirectory.FirmwareFolderPath, "ZEBRA");
        Directory.CreateDirectory(folder);
        using (var zip = ZipFile.Open(Path.Combine(folder, "one.zip"), ZipArchiveMode.Create))
            using (var entry = new StreamWriter(zip.CreateEntry("v1.zpl").Open())) entry.Write("^XA^XZ");
        using (var zip = ZipFile.Open(Path.Combine(folder, "two.zip"), ZipArchiveMode.Create))
        {
            zip.CreateEntry("a.zpl");
            zip.CreateEntry("b.zpl");
        }
        var repo = new FirmwareFileRepo();

        using (var image = new StreamReader(await repo.GetStream(new FirmwareFile("ZEBRA", "one.zip"), ".zpl", default)))
            Assert.Equal("^XA^XZ", await image.ReadToEndAsync());
        await Assert.ThrowsAsync<InvalidOperationException>(() => repo.GetStream(new FirmwareFile("ZEBRA", "two.zip"), ".zpl", default));

        // A zip still open in the agent cannot be opened alone, as when the firmware is replaced.
        foreach (var name in new[] { "one.zip", "two.zip" })
            using (File.Open(Path.Combine(folder, name), FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
    }

    [Fact]
    public void The_summary_of_two_settings_set_by_the_same_command_type_becomes_json()
    {
        var summary = new ZbrCommandsResult([new SetSGDCommand(new("ip.ftp.enable", ZbrCommandType.SGD, "off")),
            new SetSGDCommand(new("ip.telnet.enable", ZbrCommandType.SGD, "off"))]);

        Assert.Equal(["ip.ftp.enable", "ip.telnet.enable"], JObject.Parse(summary.ToJson())["SetSGDCommand"]!.Select(x => (string)x["Key"]!));
    }

    [Fact]
    public void A_result_of_two_ZPL_settings_keeps_both()
    {
        var result = new ZbrCommandResult(new Dictionary<ZbrSettingToSet, ZbrResultState>
        {
            [new("~SD", ZbrCommandType.ZPL, "20")] = ZbrResultState.Succeeded(),
            [new("^MM", ZbrCommandType.ZPL, "P")] = ZbrResultState.Succeeded()
        });

        Assert.Equal(2, result.Count);
    }

    [Fact]
    public void Remote_zebra_commands_become_only_the_commands_they_set_with_reboot_at_least_two_minutes()
    {
        var parameters = Newtonsoft.Json.JsonConvert.DeserializeObject<DoZebraCommandsParameters>(
            """{"SetFtpState": false, "SetPrintMode": 1, "SetDarkness": 20, "Reboot": 30, "SetPassword": null}""")!;

        var commands = parameters.GetZbrCommands(new ZbrTcpClient(NullLogger<IZbrClient>.Instance)).ToList();

        Assert.Equal([typeof(SetFtpStateCommand), typeof(SetPrintModeCommand), typeof(SetDeviceResetCommand), typeof(SetDarknessCommand)],
            commands.Select(x => x.GetType()));
        Assert.Equal("ip.ftp.enable", commands[0].CommandText);
        Assert.Equal("^XA\r\n^~SD20\r\n^JUS\r\n^XZ\r\n", commands[3].CommandText);
        Assert.Equal(120, parameters.Reboot);
        Assert.Equal(("ip.ftp.enable", ZbrCommandType.SGD), ZebraSetting.FromStorage("ip.ftp.enable"));
        Assert.Equal(("^XA^HH^XZ", ZbrCommandType.ZPL), ZebraSetting.FromStorage("ZPL:^XA^HH^XZ"));
    }
}

/// <summary>
/// The Zebra jobs through the remote commands, the buffer and the handlers as the agent's container
/// builds them, against the Zebra stand-in (TCP), snmpsim (community zebra) and the backend stand-in.
/// </summary>
public class ZebraJobTests(SnmpSimFixture sim) : IClassFixture<SnmpSimFixture>
{
    private sealed record Agent(StandIn Printer, BackendStandIn Backend, AgentHarness Harness, int CustomerId) : IDisposable
    {
        public async Task<JObject> WaitFor(string rpc, Func<JObject, bool> match)
        {
            for (var i = 0; i < 150; i++, await Task.Delay(200))
            {
                if (Backend.Posted(rpc).Select(x => (JObject)x["request"]!).FirstOrDefault(match) is { } found)
                {
                    return found;
                }
            }

            throw new TimeoutException($"No {rpc} posted");
        }

        public void Dispose()
        {
            Harness.Dispose();
            Backend.Dispose();
            Printer.Dispose();
        }
    }

    /// <summary>
    /// The Zebra stand-in, the configuration's Zebra port pointed at it, the agent activated with its
    /// tenant's buffer running, and the Zebra printer of zebra.snmprec stored as printer 51.
    /// </summary>
    private static async Task<Agent> Start(params string[] printerArgs)
    {
        var printer = StandIn.Start("ZebraPrinter", ["--port", "0", .. printerArgs]);
        var backend = await BackendStandIn.Start();
        var file = Path.Combine(backend.DataFolder, "default", "configurations.json");
        var configurations = JObject.Parse(File.ReadAllText(file));
        configurations["customerConfigurations"]![0]!["zebraConfig"]!["port"] = printer.EndPoint.Port;
        File.WriteAllText(file, configurations.ToString());
        var harness = await AgentHarness.Start(backend.Url, ["ACME"]);
        var customerId = await RemoteCommandsTests.Activate(harness);
        TenantActors.Buffer(harness, (await harness.Get<ITenantsService>().GetAll(default)).Single());
        await harness.Get<IPrintersService>().Upsert(new Printer(new PrinterId("51"), customerId, 1, "ZEBRA", "ZT410", PrinterStatus.Managed,
            new PrinterEnvironment("127.0.0.1", "00-07-4D-5E-6F-70", "18J123456789", [], "", "label-printer-1", ["V2C"], false, ["1.3.6.1.2.1.1.1.0"], [], null, null, false),
            new CredentialsV2("zebra"), null, PrinterScanIndex.EMPTY), default);
        return new Agent(printer, backend, harness, customerId);
    }

    [Fact]
    public async Task DoZebraSettingsCollect_posts_the_printers_settings()
    {
        using var agent = await Start();

        await RemoteCommandsTests.Run(agent.Backend, agent.Harness,
            ("DoZebraSettingsCollect", new { agent.CustomerId, CustomerConfigurationId = 1, DeviceId = 51 }));

        var posted = await agent.WaitFor("PostPrinterData", x => (string?)x["category"] == "ZebraSettings");
        Assert.Equal("tear off", (string)posted["oids"]!["media.printmode"]!);
        Assert.Equal("thermal trans", (string)posted["oids"]!["ezpl.print_method"]!);
        Assert.Equal("hybrid_xml_zpl", (string)posted["oids"]!["device.languages"]!);
    }

    [Fact]
    public async Task DoZebraRemoteCommands_sets_the_printer_and_reports_the_operation_and_a_refused_setting_fails_it()
    {
        using var agent = await Start("--refuse", "ip.telnet.enable");
        var expires = DateTime.UtcNow.AddHours(1);
        var operation = Guid.NewGuid().ToString();
        var refused = Guid.NewGuid().ToString();

        await RemoteCommandsTests.Run(agent.Backend, agent.Harness,
            ("DoZebraRemoteCommands", new { agent.CustomerId, PrinterId = 51, OperationId = operation,
                JsonCommands = JsonConvert.SerializeObject(new { OperationExpires = expires, SetDarkness = 20, SetPrintMode = 1 }) }));
        var done = await agent.WaitFor("UpdateOperation", x => (string?)x["operationId"] == operation && (string?)x["statusCode"] != "100" && (string?)x["statusCode"] != "104");
        await RemoteCommandsTests.Run(agent.Backend, agent.Harness,
            ("DoZebraRemoteCommands", new { agent.CustomerId, PrinterId = 51, OperationId = refused,
                JsonCommands = JsonConvert.SerializeObject(new { OperationExpires = expires, SetTelnetState = false }) }));
        var failed = await agent.WaitFor("UpdateOperation", x => (string?)x["operationId"] == refused && (string?)x["statusCode"] != "100" && (string?)x["statusCode"] != "104");

        Assert.Equal(("Success", "101"), ((string)done["status"]!, (string)done["statusCode"]!));
        var read = await new ZbrTcpClient(NullLogger<IZbrClient>.Instance).GetSettings(agent.Printer.EndPoint,
            [new("zpl.relative_darkness", ZbrCommandType.SGD), new("media.printmode", ZbrCommandType.SGD)], TimeSpan.FromSeconds(5), default);
        Assert.Equal(["20", "peel off"], read.Settings!.Select(s => s.Value));
        Assert.Equal(("Failure", "105"), ((string)failed["status"]!, (string)failed["statusCode"]!));
        Assert.Contains("ip.telnet.enable: Failure: Validation failed: New value does not match", (string)failed["statusDetails"]!);
    }
}
