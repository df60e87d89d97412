/*
 * Builds two unbounded in-memory queues, one for replies and one for requests, and exposes each
 * queue through separate write-only and read-only wrappers. Producers and consumers therefore see
 * only their own end. Items written through a writer come out of the matching reader in the order
 * they were written. Because the queues are unbounded, writes never wait for a reader, so the
 * queues grow for as long as nothing drains them.
 */
using System.Threading.Channels;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Channels;

internal class UdpChannels : IUdpChannels
{
    public UdpChannels()
    {
        var replyChannel = Channel.CreateUnbounded<UdpReply>();
        this.ReplyReader = new UdpReplyReader(replyChannel.Reader);
        this.ReplyWriter = new UdpReplyWriter(replyChannel.Writer);

        // Only one request queue is created, and both of its ends are exposed under the IPv4
        // names.
        var requestChannel = Channel.CreateUnbounded<UdpRequest>();
        this.RequestReader_IPv4 = new UdpRequestReader(requestChannel.Reader);
        this.RequestWriter_IPv4 = new UdpRequestWriter(requestChannel.Writer);
    }


    public IUdpReplyReader ReplyReader { get; }
    public IUdpReplyWriter ReplyWriter { get; }

    public IUdpRequestReader RequestReader_IPv4 { get; }

    public IUdpRequestWriter RequestWriter_IPv4 { get; }

    /// <summary>
    /// These records only forward to the channel end they wrap. Nothing in this class completes a
    /// channel, so ReadAllAsync ends only when the token is cancelled.
    /// </summary>
    private record UdpReplyReader(ChannelReader<UdpReply> Reader) : IUdpReplyReader
    {
        public IAsyncEnumerable<UdpReply> ReadAllAsync(CancellationToken ct)
        {
            return this.Reader.ReadAllAsync(ct);
        }
    }

    private record UdpReplyWriter(ChannelWriter<UdpReply> Writer) : IUdpReplyWriter
    {
        public ValueTask WriteAsync(UdpReply udpReply, CancellationToken ct)
        {
            return this.Writer.WriteAsync(udpReply, ct);
        }
    }

    private record UdpRequestReader(ChannelReader<UdpRequest> Reader) : IUdpRequestReader
    {
        public IAsyncEnumerable<UdpRequest> ReadAllAsync(CancellationToken ct)
        {
            return this.Reader.ReadAllAsync(ct);
        }
    }

    private record UdpRequestWriter(ChannelWriter<UdpRequest> Writer) : IUdpRequestWriter
    {
        public ValueTask WriteAsync(UdpRequest request, CancellationToken ct)
        {
            return this.Writer.WriteAsync(request, ct);
        }
    }
}
