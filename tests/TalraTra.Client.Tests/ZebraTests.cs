using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Zebra.Definition;
using TalraTra.Zebra.Definition.Commands.ZPL;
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
}
