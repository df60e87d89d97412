using System.Net;
using System.Net.Sockets;
using TalraTra.Snmp.Definition;

namespace TalraTra.Snmp.IO.Definition.Address
{
    /// <summary>
    /// A device's IP address; IPv4 addresses mapped into IPv6 are kept as IPv4, so replies match
    /// requests whichever socket family received them. Equal when the addresses are equal.
    /// </summary>
    public sealed record SnmpAddress
    {
        private SnmpAddress(IPAddress value)
        {
            Value = value;
        }

        public IPAddress Value { get; }

        public static SnmpAddress Create(IPAddress address)
            => new(address.IsIPv4MappedToIPv6 ? address.MapToIPv4() : address);

        public static SnmpAddress Create(SocketAddress socketAddress)
        {
            var any = socketAddress.Family == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any;
            var endPoint = (IPEndPoint)new IPEndPoint(any, 0).Create(socketAddress);
            return Create(endPoint.Address);
        }

        public string ToStringValue() => Value.ToString();

        public override string ToString() => ToStringValue();
    }

    public readonly record struct SnmpPort(int Value)
    {
        public const int Default = 161;

        public override string ToString() => Value.ToString();
    }

    public sealed record SnmpEndPoint : ISnmpEndPoint
    {
        private SnmpEndPoint(SnmpAddress address, SnmpPort port)
        {
            Address = address;
            Port = port;
            EndPoint = new IPEndPoint(address.Value, port.Value);
        }

        public IPEndPoint EndPoint { get; }

        public SnmpAddress Address { get; }

        public SnmpPort Port { get; }

        public override string ToString() => $"{Address}:{Port}";

        public static class Factory
        {
            /// <summary>
            /// A missing port is the SNMP port 161.
            /// </summary>
            public static SnmpEndPoint Create(IPAddress address, int? port = null)
                => new(SnmpAddress.Create(address), new SnmpPort(port ?? SnmpPort.Default));

            /// <summary>
            /// ip is an IP address in text; throws FormatException otherwise.
            /// </summary>
            public static SnmpEndPoint Create(string ip, int? port = null)
                => Create(IPAddress.Parse(ip.Trim()), port);
        }
    }
}
