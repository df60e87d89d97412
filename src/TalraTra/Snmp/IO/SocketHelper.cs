/*
 * Prepares a new socket by setting its time-to-live to 255. On Windows only, it also sends the
 * SIO_UDP_CONNRESET control code with a zeroed four-byte flag, so a later receive does not fail
 * with a connection reset.
 */
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace TalraTra.Snmp.IO
{
    internal static class SocketHelper
    {
        public const int SIO_UDP_CONNRESET = unchecked((int)0x9800000C);

        public static void InitSocket(this Socket s)
        {
            s.Ttl = 255;
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                s.IOControl(SIO_UDP_CONNRESET, new byte[4], null); // suppress ICMP Port Unreachable
            }
        }
    }
}
