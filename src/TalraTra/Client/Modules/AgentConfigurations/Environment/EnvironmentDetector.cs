using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace TalraTra.Client.Modules.AgentConfigurations.Environment;

/// <summary>
/// Builds a flat string-to-string map of host facts. Each key is added once, and a repeated key
/// makes Dictionary.Add throw.
/// </summary>
public static class EnvironmentDetector
{
    /// <summary>
    /// Returns an empty map off Windows, so the proxy flags appear only on the Windows path.
    /// </summary>
    public static Dictionary<string, string> GetWindowsEnvironment(bool hasProxy, bool hasAuthProxy)
    {
        var result = new Dictionary<string, string>();

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            // Each of these WMI queries must return a row. FirstOrDefault gives null on an empty
            // result, and ToString then throws.
            result.Add("Manufacturer", (from x in new ManagementObjectSearcher("select Manufacturer from Win32_ComputerSystem").Get().Cast<ManagementObject>()
                                        select x.GetPropertyValue("Manufacturer")).FirstOrDefault()!.ToString());
            result.Add("Model", (from x in new ManagementObjectSearcher("select Model from Win32_ComputerSystem").Get().Cast<ManagementObject>()
                                 select x.GetPropertyValue("Model")).FirstOrDefault()!.ToString());
            result.Add("OperatingSystem", (from x in new ManagementObjectSearcher("select Caption from Win32_OperatingSystem").Get().Cast<ManagementObject>()
                                           select x.GetPropertyValue("Caption")).FirstOrDefault()!.ToString());
            result.Add("OperatingSystemVersion", (from x in new ManagementObjectSearcher("select Version from Win32_OperatingSystem").Get().Cast<ManagementObject>()
                                                  select x.GetPropertyValue("Version")).FirstOrDefault()!.ToString());
            result.Add("OperatingSystemServicePack", System.Environment.OSVersion.ServicePack);
            result.Add("TimeZoneInfoId", TimeZoneInfo.Local.Id);
            result.Add("TimeZoneInfoDisplayName", TimeZoneInfo.Local.DisplayName);
            result.Add("IsPartOfDomain", (from x in new ManagementObjectSearcher("select PartOfDomain from Win32_ComputerSystem").Get().Cast<ManagementObject>()
                                          select x.GetPropertyValue("PartOfDomain")).FirstOrDefault()!.ToString());
            result.Add("Is64BitOperatingSystem", System.Environment.Is64BitOperatingSystem.ToString());
            result.Add("Is64BitProcess", System.Environment.Is64BitProcess.ToString());
            result.Add("MachineName", System.Environment.MachineName);
            result.Add("NumberOfPhysicalProcessors", (from x in new ManagementObjectSearcher("select NumberOfProcessors from Win32_ComputerSystem").Get().Cast<ManagementObject>()
                                                      select x.GetPropertyValue("NumberOfProcessors")).FirstOrDefault()!.ToString());

            // Win32_Processor returns one row per processor, so cores are summed. For example, two
            // rows of 8 cores give "16".
            int numberOfCores = 0;

            using var processors = new ManagementObjectSearcher("select NumberOfCores from Win32_Processor");
            foreach (var item in processors.Get())
            {
                numberOfCores += int.Parse(item["NumberOfCores"].ToString());
            }

            result.Add("NumberOfCores", numberOfCores.ToString());
            result.Add("NumberOfLogicalProcessors", (from x in new ManagementObjectSearcher("select NumberOfLogicalProcessors from Win32_ComputerSystem").Get().Cast<ManagementObject>()
                                                     select x.GetPropertyValue("NumberOfLogicalProcessors")).FirstOrDefault()!.ToString());
            result.Add("CurrentDirectory", System.Environment.CurrentDirectory);
            result.Add("DotNetCoreVersion", RuntimeInformation.FrameworkDescription);

            using var wmiRam = new ManagementObjectSearcher("select Capacity from Win32_PhysicalMemory");
            // Capacity is in bytes per memory module. For example, two 8 GiB modules give
            // "17179869184".
            UInt64 totalSize = 0;
            foreach (ManagementObject memoryModule in wmiRam.Get())
            {
                totalSize += Convert.ToUInt64(memoryModule.Properties["Capacity"].Value);
            }
            result.Add("PhysicalMemory", totalSize.ToString());

            // Free space is reported only for the drive holding the entry assembly, and the key is
            // absent when that drive is not ready. TryAdd keeps a second match from throwing.
            var appDrive = Path.GetPathRoot(Assembly.GetEntryAssembly()!.Location);
            var allDrives = DriveInfo.GetDrives();
            foreach (var d in allDrives)
            {
                if (d.IsReady == true && d.Name == appDrive)
                {
                    result.TryAdd("TotalFreeSpace", d.TotalFreeSpace.ToString());
                }
            }

            // Both role checks use the identity this process runs under.
            var principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            result.Add("UserIsAdministrator", principal.IsInRole(WindowsBuiltInRole.Administrator).ToString());
            result.Add("UserIsLocalSystem", WindowsIdentity.GetCurrent().User!.IsWellKnown(WellKnownSidType.LocalSystemSid).ToString());

            // Adapters are numbered from 1 in enumeration order, counting only Wi-Fi and Ethernet
            // whatever their status. The three keys for one adapter share its number.
            var interfaceCount = 1;
            foreach (var ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ||
                    ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                {
                    var ipAddresses = string.Empty;
                    foreach (var addr in ni.GetIPProperties().UnicastAddresses)
                    {
                        if (addr.Address.AddressFamily == AddressFamily.InterNetwork)
                        {
                            ipAddresses += string.Format("ip={0};subnet={1}|", addr.Address, addr.IPv4Mask);
                        }
                    }

                    result.Add($"NetworkInfo.NetworkInterface.{interfaceCount}", ni.Description);
                    result.Add($"NetworkInfo.NetworkInterfaceType.{interfaceCount}", ni.NetworkInterfaceType.ToString());
                    result.Add($"NetworkInfo.IPAddresses.{interfaceCount}", ipAddresses);
                    interfaceCount++;
                }
            }

            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                var allProcesses = System.Diagnostics.Process.GetProcesses();
                var processes = new List<string>();
                // svchost is left out. Other names repeat once per running instance.
                foreach (var process in allProcesses.Where(p => p.ProcessName != "svchost"))
                {
                    processes.Add(process.ProcessName);
                }
                result.Add("Processes", string.Join(",", processes));

                using (var search = new ManagementObjectSearcher("select * from Win32_Processor"))
                {
                    // Numbered from 1 per Win32_Processor row, the same rows whose cores are
                    // summed above.
                    var index = 1;
                    foreach (var item in search.Get())
                    {
                        result.Add($"ProcessorInfo.ProcessorName.{index}", item["Name"].ToString()!);
                        result.Add($"ProcessorInfo.ProcessorClockSpeed.{index}", item["CurrentClockSpeed"].ToString()!);
                        result.Add($"ProcessorInfo.ProcessorManufacturer.{index}", item["Manufacturer"].ToString()!);
                        index++;
                    }
                }
            }

            result.Add("HasProxy", hasProxy.ToString());
            result.Add("HasProxyAuth", hasAuthProxy.ToString());
        }

        return result;
    }

    /// <summary>
    /// Carries fewer keys than the Windows map: no WMI hardware data, no user rights and no process
    /// list.
    /// </summary>
    public static Dictionary<string, string> GetNonWindowsEnvironment(bool hasProxy, bool hasAuthProxy)
    {
        var result = new Dictionary<string, string>();

        result.Add("OperatingSystem", Utilities.ExtensionsMethod.GetOsPlatform());
        // Holds the runtime identifier, not a kernel version.
        result.Add("OperatingSystemVersion", RuntimeInformation.RuntimeIdentifier);
        result.Add("TimeZoneInfoId", TimeZoneInfo.Local.Id);
        result.Add("TimeZoneInfoDisplayName", TimeZoneInfo.Local.DisplayName);
        result.Add("Is64BitOperatingSystem", System.Environment.Is64BitOperatingSystem.ToString());
        result.Add("Is64BitProcess", System.Environment.Is64BitProcess.ToString());
        result.Add("MachineName", System.Environment.MachineName);
        // Counts processors available to this process, not physical cores.
        result.Add("NumberOfLogicalProcessors", System.Environment.ProcessorCount.ToString());
        result.Add("CurrentDirectory", System.Environment.CurrentDirectory);
        result.Add("DotNetCoreVersion", RuntimeInformation.FrameworkDescription);

        var appDrive = Path.GetPathRoot(Assembly.GetEntryAssembly()!.Location);
        var allDrives = DriveInfo.GetDrives();
        foreach (var d in allDrives)
        {
            if (d.IsReady == true && d.Name == appDrive)
            {
                result.TryAdd("TotalFreeSpace", d.TotalFreeSpace.ToString());
            }
        }

        // Uses the same numbering and address format as the Windows path.
        var interfaceCount = 1;
        foreach (var ni in NetworkInterface.GetAllNetworkInterfaces())
        {
            if (ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211 ||
                ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
            {
                var ipAddresses = string.Empty;
                foreach (var addr in ni.GetIPProperties().UnicastAddresses)
                {
                    if (addr.Address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        ipAddresses += string.Format("ip={0};subnet={1}|", addr.Address, addr.IPv4Mask);
                    }
                }

                result.Add($"NetworkInfo.NetworkInterface.{interfaceCount}", ni.Description);
                result.Add($"NetworkInfo.NetworkInterfaceType.{interfaceCount}", ni.NetworkInterfaceType.ToString());
                result.Add($"NetworkInfo.IPAddresses.{interfaceCount}", ipAddresses);
                interfaceCount++;
            }
        }

        result.Add("HasProxy", hasProxy.ToString());
        result.Add("HasProxyAuth", hasAuthProxy.ToString());

        return result;
    }
}
