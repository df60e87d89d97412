/*
 * Returns the operating system description from RuntimeInformation and the version string from
 * Environment.OSVersion.
 */
using System.Runtime.InteropServices;

namespace TalraTra.Client.Utilities;

public interface IPlatformOsService
{
    string OSDescription { get; }
    string OSVersion { get; }
}

public class PlatformOsService : IPlatformOsService
{
    public string OSDescription => RuntimeInformation.OSDescription;

    public string OSVersion => Environment.OSVersion.VersionString;
}
