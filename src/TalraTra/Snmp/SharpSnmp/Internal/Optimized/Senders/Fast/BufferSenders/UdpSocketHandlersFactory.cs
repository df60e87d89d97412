/*
 * Builds the handlers that share one pair of UDP channels. For each address family it asks the
 * socket factory for a socket and wraps it in a UdpSocketHandler, which starts its send and
 * receive loops at once. It returns the handlers in a set whose disposal shuts them down. A
 * SocketException thrown while building a handler becomes null in the Try methods and a general
 * exception in Create.
 */
namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.BufferSenders
{
    using Microsoft.Extensions.Logging;
    using TalraTra.Snmp.IO.Definition;
    using TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Channels;
    using System;
    using System.Net.Sockets;
    using System.Threading.Tasks;

    internal class UdpSocketHandlersFactory : IUdpSocketHandlersFactory
    {
        private readonly IUdpSocketFactory udpSocketFactory;
        private readonly IUdpChannels udpChannels;
        private readonly ILogger<UdpSocketHandlersFactory> logger;

        public UdpSocketHandlersFactory(IUdpSocketFactory udpSocketFactory, IUdpChannels udpChannels, ILogger<UdpSocketHandlersFactory> logger)
        {
            this.udpSocketFactory = udpSocketFactory;
            this.udpChannels = udpChannels;
            this.logger = logger;
        }

        /// <summary>
        /// Only a SocketException from the handler constructor is turned into null; other
        /// exceptions propagate to the caller.
        /// </summary>
        private IUdpSocketHandler? TryCreate(IUdpSocket udpSocket)
        {
            try
            {
                return new UdpSocketHandler(udpSocket, udpChannels, logger);
            }
            catch (SocketException)
            {
                return null;
            }
        }

        private IUdpSocket CreateUdpSocket(AddressFamily addressFamily)
        {
            return udpSocketFactory.Create(addressFamily, logger);
        }

        private IUdpSocketHandler? TryCreate(IUdpReplyWriter? replyWriter, AddressFamily addressFamily)
        {
            return TryCreate(CreateUdpSocket(addressFamily));
        }

        /// <summary>
        /// Turns a null from TryCreate into an exception that names the socket's address family.
        /// </summary>
        private IUdpSocketHandler Create(IUdpSocket udpSocket)
        {
            var handler = TryCreate(udpSocket);
            if (handler == null)
            {
                throw new Exception($"Unable to create socket for {udpSocket.AddressFamily}");
            }
            return handler;
        }

        private IUdpSocketHandler Create(AddressFamily addressFamily)
        {
            return Create(CreateUdpSocket(addressFamily));
        }

        /// <summary>
        /// Holds nothing to release, because each socket is owned and disposed by its handler
        /// through the returned set.
        /// </summary>
        public void Dispose()
        {

        }

        /// <summary>
        /// Only the IPv4 handler is built. The IPv6 slot stays null, so the set holds one running
        /// handler.
        /// </summary>
        public IUdpSocketHandlers Create()
        {
            var v4 = Create(AddressFamily.InterNetwork);
            IUdpSocketHandler? v6 = null;
            return new UdpSocketHandlers(v4, v6);
        }

        private class UdpSocketHandlers : IUdpSocketHandlers
        {
            private bool disposed = false;

            public IUdpSocketHandler v4 { get; }

            public IUdpSocketHandler? v6 { get; }

            public UdpSocketHandlers(IUdpSocketHandler v4, IUdpSocketHandler? v6)
            {
                this.v4 = v4;
                this.v6 = v6;
            }

            /// <summary>
            /// The flag makes later calls return at once. The IPv4 handler is disposed first, then
            /// the IPv6 handler if one exists.
            /// </summary>
            public async ValueTask DisposeAsync()
            {
                if (disposed)
                    return;
                disposed = true;
                await v4.DisposeAsync();
                if (v6 != null) await v6.DisposeAsync();                
            }
        }
    }
}
