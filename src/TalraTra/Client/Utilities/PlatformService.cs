/*
 * Reports facts about the running operating system and process through IPlatformService, reading
 * them from RuntimeInformation, Environment and BitConverter on every access.
 */
using System.Runtime.InteropServices;

namespace TalraTra.Client.Utilities;

public class PlatformService : IPlatformService
{
    /// <summary>
    /// Checks Windows, Linux, macOS and FreeBSD in that order and returns the first match; any
    /// other platform throws a plain Exception.
    /// </summary>
    public OSPlatform GetOsPlatform()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            return OSPlatform.Windows;
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            return OSPlatform.Linux;
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            return OSPlatform.OSX;
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.FreeBSD))
        {
            return OSPlatform.FreeBSD;
        }

        throw new Exception("Invalid operating system detected");
    }

    public Architecture GetOsArchitecture => RuntimeInformation.OSArchitecture;

    public string RuntimeIdentifier => RuntimeInformation.RuntimeIdentifier;

    public bool Is64BitOperatingSystem => Environment.Is64BitOperatingSystem;

    public bool Is64BitProcess => Environment.Is64BitProcess;

    public int ProcessorCount => Environment.ProcessorCount;

    public bool IsLittleEndian => BitConverter.IsLittleEndian;
}
