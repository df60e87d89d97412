namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.BufferSenders;

/// <summary>
/// One socket with its send and receive loops; disposing stops them and closes the socket.
/// </summary>
internal interface IUdpSocketHandler : IAsyncDisposable
{
}

/// <summary>
/// The socket handlers of each address family (v6 may be missing).
/// </summary>
internal interface IUdpSocketHandlers : IAsyncDisposable
{
    IUdpSocketHandler v4 { get; }

    IUdpSocketHandler? v6 { get; }
}
