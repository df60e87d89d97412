/*
 * Contract exposing the OS platform, architecture, bitness, processor count and byte order.
 */
using System.Runtime.InteropServices;

namespace TalraTra.Client.Utilities;

public interface IPlatformService
{
    OSPlatform GetOsPlatform();
    Architecture GetOsArchitecture { get; }
    bool Is64BitOperatingSystem { get; }
    bool Is64BitProcess { get; }
    int ProcessorCount { get; }
    bool IsLittleEndian { get; }
}
