using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using NetTools;

namespace TalraTra.Client.Utilities;

public static class IPHelper
{
    private static readonly IPAddressRange[] PrivateRanges =
    [
        IPAddressRange.Parse("10.0.0.0/8"),
        IPAddressRange.Parse("172.16.0.0/12"),
        IPAddressRange.Parse("192.168.0.0/16")
    ];

    /// <summary>
    /// True when the range lies in a network IANA reserves for private use (RFC 1918).
    /// </summary>
    public static bool IsIanaReserved(this IPAddressRange range) =>
        PrivateRanges.Any(x => x.Contains(range.Begin) && x.Contains(range.End));

    /// <summary>
    /// The devices of the Windows ARP table, by IP address.
    /// </summary>
    public static Dictionary<IPAddress, PhysicalAddress> GetAllDevicesOnLAN()
    {
        var devices = new Dictionary<IPAddress, PhysicalAddress>();
        var size = 0;
        GetIpNetTable(IntPtr.Zero, ref size, false);
        var buffer = Marshal.AllocHGlobal(size);
        try
        {
            if (GetIpNetTable(buffer, ref size, false) != 0)
            {
                return devices;
            }

            var count = Marshal.ReadInt32(buffer);
            var rowSize = Marshal.SizeOf<MibIpNetRow>();
            for (var i = 0; i < count; i++)
            {
                var row = Marshal.PtrToStructure<MibIpNetRow>(buffer + sizeof(int) + i * rowSize);
                if (row.PhysAddrLen == 6)
                {
                    devices.TryAdd(new IPAddress(BitConverter.GetBytes(row.Addr)),
                        new PhysicalAddress(row.PhysAddr.Take(6).ToArray()));
                }
            }
        }
        finally
        {
            Marshal.FreeHGlobal(buffer);
        }

        return devices;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct MibIpNetRow
    {
        public int Index;
        public int PhysAddrLen;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] PhysAddr;
        public int Addr;
        public int Type;
    }

    [DllImport("iphlpapi.dll")]
    private static extern int GetIpNetTable(IntPtr table, ref int size, bool order);
}
