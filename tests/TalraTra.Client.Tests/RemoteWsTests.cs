using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;

namespace TalraTra.Client.Tests;

/// <summary>
/// Remote web access through the started agent: the relay is the sshd stand-in (stubs/sshd, Debian's
/// openssh-server; needs root), the printer the HP LFP stand-in.
/// </summary>
public class RemoteWsTests
{
    [Fact]
    public async Task RemoteWs_opens_a_reverse_tunnel_to_the_printers_web_port_and_reports_a_refused_login_a_closed_printer_or_relay()
    {
        using var printer = StandIn.Start("HpLfpPrinter", "--port", FreePort().ToString());
        var relayPort = FreePort();
        var relayFolder = Path.Combine(TestEnvironment.Home, "relay");
        using var relay = StartRelay(relayPort, relayFolder);
        using var backend = await BackendStandIn.Start();
        File.WriteAllText(Path.Combine(backend.DataFolder, "default", "registration.json"),
            JsonConvert.SerializeObject(new { sshPrivateKey = File.ReadAllText(Path.Combine(relayFolder, "user_key")) }));
        var settings = new Dictionary<string, string>
        {
            ["RemoteWs__RelayHost"] = "127.0.0.1",
            ["RemoteWs__RelayPort"] = relayPort.ToString(),
            ["RemoteWs__RelayHostKey"] = string.Join(' ', File.ReadAllText(Path.Combine(relayFolder, "host_key.pub")).Split(' ').Take(2))
        };
        AgentHarness agent;
        try
        {
            foreach (var setting in settings) Environment.SetEnvironmentVariable(setting.Key, setting.Value);
            agent = await AgentHarness.Start(backend.Url, ["ACME"]);
        }
        finally
        {
            foreach (var setting in settings) Environment.SetEnvironmentVariable(setting.Key, null);
        }

        using (agent)
        {
            await agent.Host.StartAsync();
            var forwardPort = FreePort();
            object Command(string session, int printerPort, string compactSessionId = "relay") => new
            {
                CustomerId = 1, CustomerConfigurationId = 1, DeviceId = 1, IpAddress = "127.0.0.1", Port = printerPort,
                Ports = new[] { printerPort }, SessionId = session, CompactSessionId = compactSessionId, SshServerForwardPort = forwardPort,
                SshTestRetries = 2, SshTestTimeout = 2, UseSsl = false, MpsStack = "EU"
            };

            var opened = await RemoteCommandsTests.Run(backend, agent, ("RemoteWs", Command("S1", printer.EndPoint.Port)));
            var open = (await WaitFor(backend, "SshTunnelSetAsOpen", "S1"))["request"]!;
            var page = await GetThroughTunnel(forwardPort);
            await RemoteCommandsTests.Run(backend, agent, ("RemoteWs", Command("S4", printer.EndPoint.Port, "nosuchuser")));
            var refused = (await WaitFor(backend, "SshTunnelSetInError", "S4"))["request"]!;
            relay.Kill(entireProcessTree: true);
            await RemoteCommandsTests.Run(backend, agent, ("RemoteWs", Command("S2", printer.EndPoint.Port)), ("RemoteWs", Command("S3", FreePort())));
            var relayDown = (await WaitFor(backend, "SshTunnelSetInError", "S2"))["request"]!;
            var printerClosed = (await WaitFor(backend, "SshTunnelSetInError", "S3"))["request"]!;
            await agent.Host.StopAsync();

            Assert.Equal("Complete", (string)opened[0]["status"]);
            Assert.Equal(printer.EndPoint.Port, (int)open["printerPort"]!);
            Assert.Contains("<Current_Printer_Configuration>", page);
            Assert.Equal("ssh ended with exit code 255", (string)refused["error"]);
            Assert.Equal("Check Ssh Port Open failed", (string)relayDown["error"]);
            Assert.StartsWith("Unable to access the printer web page", (string)printerClosed["error"]);
        }
    }

    private static Process StartRelay(int port, string folder)
    {
        var script = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/sshd/start.sh"));
        var start = new ProcessStartInfo("bash") { RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (var argument in new[] { script, port.ToString(), folder, "-D" }) start.ArgumentList.Add(argument);
        var process = Process.Start(start)!;
        for (var attempt = 0; attempt < 100; attempt++, Thread.Sleep(100))
        {
            using var client = new TcpClient();
            try
            {
                client.Connect(IPAddress.Loopback, port);
                return process;
            }
            catch (SocketException)
            {
            }
        }

        process.Kill(entireProcessTree: true);
        throw new InvalidOperationException("sshd stand-in did not start: " + process.StandardError.ReadToEnd());
    }

    private static async Task<Newtonsoft.Json.Linq.JObject> WaitFor(BackendStandIn backend, string rpc, string session)
    {
        for (var deadline = DateTime.UtcNow.AddSeconds(60); ; await Task.Delay(100))
        {
            var posted = backend.Posted(rpc).FirstOrDefault(x => (string)x["request"]!["sessionId"] == session);
            if (posted != null) return posted;
            Assert.True(DateTime.UtcNow < deadline, $"No {rpc} for {session}");
        }
    }

    /// <summary>
    /// The stand-in's status page through the relay's forward port (open once ssh is connected).
    /// </summary>
    private static async Task<string> GetThroughTunnel(int forwardPort)
    {
        using var http = new HttpClient();
        for (var attempt = 0; ; attempt++, await Task.Delay(200))
        {
            try
            {
                return await http.GetStringAsync($"http://127.0.0.1:{forwardPort}/hp/device/webAccess/open_status.xml");
            }
            catch (HttpRequestException) when (attempt < 75)
            {
            }
        }
    }

    private static int FreePort()
    {
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }
}
