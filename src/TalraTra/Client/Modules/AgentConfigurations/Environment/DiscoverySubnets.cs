using TalraTra.Client.Utilities;
using NetTools;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace TalraTra.Client.Modules.AgentConfigurations.Environment;

/// <summary>
/// Collects candidate IPv4 subnets to scan: first from adapters that are up, then, if asked, from
/// the route and ARP tables.
/// </summary>
public static class DiscoverySubnets
{
    private const string INTERFACE = "I";
    private const string ROUTE_TABLE = "R";
    private const string ARP_TABLE = "A";

    public static List<NetworkInfo> GetNetworkInfo(bool useRouteTable = false,
                                                   bool useArpTable = false)
    {
        // All three sources share this list and add each range they keep, so a range found on an
        // adapter is skipped when the route or ARP table yields it again. The call order therefore
        // decides which source a range is reported under.
        var ipAddresses = new List<IPAddressRange>();
        var networks = new List<NetworkInfo>();
        var subnetsByInterface = GetNetworkInfoByNetworkInterface(ipAddresses);
        networks.AddRange(subnetsByInterface);

        // The route and ARP sources are read only on Windows and only when their flag is set.
        // Elsewhere the result holds adapter subnets alone.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) & useRouteTable)
        {
            var subnetsByRouteTable = GetNetworkInfoByWMI(ipAddresses);
            networks.AddRange(subnetsByRouteTable);
        }

        if(RuntimeInformation.IsOSPlatform(OSPlatform.Windows) & useArpTable)
        {
            var subnetsByArpTable = GetNetworkInfoByArp(ipAddresses);
            networks.AddRange(subnetsByArpTable);
        }

        return networks;
    }

    static List<IPAddressRange> AddSafely(List<IPAddressRange> ipsToAdd,
                                          List<IPAddressRange> ipAddressesRange)
    {
        foreach (var ipToAdd in ipsToAdd)
        {
            var contains = ipAddressesRange
                                    .Where(p => p.Begin != p.End)
                                    .Contains(ipToAdd);
            if (!contains)
            {
                ipAddressesRange.Add(ipToAdd);
            }
        }
        return ipAddressesRange;
    }

    static readonly IPAddress zeroConf = new(0);

    private static List<NetworkInfo> GetNetworkInfoByNetworkInterface(List<IPAddressRange> ipAddresses)
    {
        var networks = new List<NetworkInfo>();

        var networkInterfaces = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();

        foreach (var networkInterface in networkInterfaces)
        {
            // Loopback, unknown-type and not-Up adapters contribute nothing.
            if (networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback &&
                networkInterface.NetworkInterfaceType != NetworkInterfaceType.Unknown &&
                networkInterface.OperationalStatus == OperationalStatus.Up)
            {
                var properties = networkInterface.GetIPProperties();

                var gateways = properties.GatewayAddresses;
                string gatewayAddress = string.Empty;
                if (gateways.Count > 0)
                {
                    foreach (var gateway in gateways)
                    {
                        if (!gateway.Address.Equals(zeroConf))
                        { gatewayAddress = gateway.Address.ToString(); }
                    }
                }

                var addresses = properties.UnicastAddresses;

                foreach (var address in addresses)
                {
                    if (address.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) // preferindo e trabalhando com IpV4
                    {
                        var ipAddress = IPAddressRange.Parse($"{address.Address}/{address.IPv4Mask}");
                        // Only multi-address ranges already collected count as duplicates. A
                        // single-host range collected earlier does not block a repeat.
                        var contains = ipAddresses
                                        .Where(p => p.Begin != p.End)
                                        .Contains(ipAddress);
                        // Ranges failing IsIanaReserved are dropped even when new.
                        if (!contains && ipAddress.IsIanaReserved())
                        {
                            // The mask goes in dotted form here, e.g. 255.255.255.0. The route and
                            // ARP paths pass a prefix length instead.
                            var networkInfo = new NetworkInfo(address.Address.ToString(),
                                                              address.IPv4Mask.ToString(),
                                                              networkInterface.Description,
                                                              INTERFACE,
                                                              !string.IsNullOrEmpty(gatewayAddress));
                            networks.Add(networkInfo);
                            ipAddresses.Add(ipAddress);
                        }
                    }
                }
            }
        }
        return networks;
    }

    private static List<NetworkInfo> GetNetworkInfoByWMI(List<IPAddressRange> ipAddresses)
    {
        var networks = new List<NetworkInfo>();

        // The default route, loopback and the multicast block are never scan targets.
        string[] invalidAddresses = new string[] { "0.0.0.0", "127.0.0.0", "127.0.0.1", "224.0.0.0" };
        using var search = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_IP4RouteTable");
        using var routes = search.Get();
        foreach (ManagementObject o in routes)
        {
            string destination = o["Destination"].ToString();
            string mask = o["Mask"].ToString();
            string nextHop = o["NextHop"].ToString();
            nextHop = nextHop != zeroConf.ToString() ? nextHop : string.Empty;

            // Skips broadcast destinations and host routes such as mask 255.255.255.255.
            if (!invalidAddresses.Contains(destination) &&
                !destination.EndsWith(".255") &&
                !mask.EndsWith(".255"))
            {
                var ipAddress = IPAddressRange.Parse($"{destination + "/" + mask}");
                var contains = ipAddresses
                                .Where(p => p.Begin != p.End)
                                .Contains(ipAddress);
                if (!contains && ipAddress.IsIanaReserved())
                {
                    var networkInfo = new NetworkInfo(destination,
                                                      ipAddress.ToCidrString().Split("/".ToCharArray())[1],
                                                      $"WMI-{destination}",
                                                      ROUTE_TABLE,
                                                      !string.IsNullOrEmpty(nextHop));
                    networks.Add(networkInfo);
                    ipAddresses.Add(ipAddress);
                }
            }
        }
        return networks;
    }

    private static List<NetworkInfo> GetNetworkInfoByArp(List<IPAddressRange> ipAddresses)
    {
        var networks = new List<NetworkInfo>();
        var arpAddresses = IPHelper.GetAllDevicesOnLAN();
        foreach (var arpAddress in arpAddresses)
        {
            // Each ARP entry is one address, so the range is a single host and its prefix is "32".
            var ipAddress = IPAddressRange.Parse($"{arpAddress.Key}");
            var contains = ipAddresses
                            .Where(p => p.Begin != p.End)
                            .Contains(ipAddress);
            if (!contains && ipAddress.IsIanaReserved())
            {
                // The last argument is always false for ARP entries.
                var networkInfo = new NetworkInfo(arpAddress.Key.ToString(),
                                                  ipAddress.ToCidrString().Split("/".ToCharArray())[1],
                                                  $"ARP-{arpAddress.Key}",
                                                  ARP_TABLE,
                                                  false);
                networks.Add(networkInfo);
                ipAddresses.Add(ipAddress);
            }
        }
        return networks;
    }

}
