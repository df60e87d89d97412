/*
 * Wraps an unbounded channel of UdpRequest so that producers get only a writer interface and
 * consumers only a reader interface. The private records pass calls straight to the underlying
 * channel.
 */
namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast;

using System.Threading.Channels;

public class UdpRequestChannel
{
    public IUdpRequestReader Reader { get; }
    public IUdpRequestWriter Writer { get; }

    public static UdpRequestChannel Create()
    {
        // Unbounded, so writes never wait for room and requests queue in memory until the reader
        // takes them.
        return new UdpRequestChannel(Channel.CreateUnbounded<UdpRequest>());
    }

    private UdpRequestChannel(Channel<UdpRequest> channel)
    {
        Reader = new UdpRequestReader(channel.Reader);
        Writer = new UdpRequestWriter(channel.Writer);
    }

    private record UdpRequestReader(ChannelReader<UdpRequest> Reader) : IUdpRequestReader
    {
        public IAsyncEnumerable<UdpRequest> ReadAllAsync(CancellationToken ct)
        {
            return Reader.ReadAllAsync(ct);
        }
    }

    private record UdpRequestWriter(ChannelWriter<UdpRequest> Writer) : IUdpRequestWriter
    {
        public ValueTask WriteAsync(UdpRequest request, CancellationToken ct)
        {
            return Writer.WriteAsync(request, ct);
        }
    }
}
