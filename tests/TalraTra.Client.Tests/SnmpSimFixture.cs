using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.IO.Definition.Address;

namespace TalraTra.Client.Tests;

/// <summary>
/// The SNMP printer stand-in (stubs/snmpsim, started by stubs/snmpsim/start.sh unless its port is
/// taken already) and the agent's container.
/// </summary>
public sealed class SnmpSimFixture : IDisposable
{
    public const int Port = 1161;

    public SnmpSimFixture()
    {
        if (PortIsFree(Port))
        {
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "stubs", "snmpsim", "start.sh")))
                root = Path.GetDirectoryName(root) ?? throw new InvalidOperationException("stubs/snmpsim not found");
            using var start = Process.Start("bash", [Path.Combine(root, "stubs", "snmpsim", "start.sh")]);
            start.WaitForExit(30000);
            Assert.Equal(0, start.ExitCode);
        }
        Host = Program.CreateHost([]);
    }

    public IHost Host { get; }

    public ISnmpLibService Snmp => Host.Services.GetRequiredService<ISnmpLibService>();

    private static bool PortIsFree(int port)
    {
        try
        {
            using var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            return true;
        }
        catch (SocketException)
        {
            return false;
        }
    }

    /// <summary>
    /// version V1, V2C or V3; v3 with the stand-in's user (SHA/AES) unless other passwords or protocols are given.
    /// </summary>
    public static ICommonParm Common(string version, string community = "public", int port = Port, int timeout = 2000,
        int retries = 1, string authPassword = "authpass123", string authProtocol = "SHA1", string privProtocol = "AES128")
    {
        var settings = ProtocolSettings.Factory.Create(version, community, authPassword, authProtocol, "privpass123", privProtocol, "talratra", community);
        var sendTo = new SnmpSendToOptions.Builder()
            .With(OptionsSelector.Get, timeout, new SnmpRetry(retries))
            .With(OptionsSelector.Walk, timeout, new SnmpRetry(retries))
            .Build();
        return new CommonParm(new EndPointAndOptions(SnmpEndPoint.Factory.Create("127.0.0.1", port), sendTo), settings, Encoding.UTF8);
    }

    public void Dispose() => Host.Dispose();
}
