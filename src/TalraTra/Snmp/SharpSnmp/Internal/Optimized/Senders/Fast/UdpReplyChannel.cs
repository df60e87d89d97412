/*
 * Wraps an unbounded channel of UdpReply so that producers get only a writer interface and
 * consumers only a reader interface. The private records pass calls straight to the underlying
 * channel.
 */
namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast;

using System.Threading.Channels;

public class UdpReplyChannel
{
    public IUdpReplyReader Reader { get; }
    public IUdpReplyWriter Writer { get; }

    public static UdpReplyChannel Create()
    {
        // Unbounded, so writes never wait for room and replies queue in memory until they are
        // read.
        return new UdpReplyChannel(Channel.CreateUnbounded<UdpReply>());
    }

    private UdpReplyChannel(Channel<UdpReply> channel)
    {
        Reader = new UdpReplyReader(channel.Reader);
        Writer = new UdpReplyWriter(channel.Writer);
    }

    private record UdpReplyReader(ChannelReader<UdpReply> Reader) : IUdpReplyReader
    {
        public IAsyncEnumerable<UdpReply> ReadAllAsync(CancellationToken ct)
        {
            return Reader.ReadAllAsync(ct);
        }
    }

    private record UdpReplyWriter(ChannelWriter<UdpReply> Writer) : IUdpReplyWriter
    {
        public ValueTask WriteAsync(UdpReply udpReply, CancellationToken ct)
        {
            return Writer.WriteAsync(udpReply, ct);
        }
    }
}
