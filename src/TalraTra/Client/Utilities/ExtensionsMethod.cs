using System.Runtime.InteropServices;

namespace TalraTra.Client.Utilities;

public static class ExtensionsMethod
{
    /// <summary>
    /// The platform's name as the backend knows it: Windows, Linux, MacOS or the OS description.
    /// </summary>
    public static string GetOsPlatform() =>
        RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? "Windows"
        : RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? "Linux"
        : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? "MacOS"
        : RuntimeInformation.OSDescription;
}
