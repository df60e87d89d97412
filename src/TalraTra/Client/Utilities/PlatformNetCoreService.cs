/*
 * Reports runtime details: the runtime identifier, version and framework description from the
 * platform APIs, plus a version and a hash parsed from the core library's informational version
 * attribute.
 */
using System.Reflection;
using System.Runtime.InteropServices;

namespace TalraTra.Client.Utilities;

public interface IPlatformNetCoreService
{
    string RuntimeIdentifier { get; }
    string NetCoreVersion { get; }
    string FrameworkDescription { get; }
    string CoreCLRVersion { get; }
    string CoreCLRHash { get; }
}

public class PlatformNetCoreService : IPlatformNetCoreService
{
    public string RuntimeIdentifier => RuntimeInformation.RuntimeIdentifier;

    public string NetCoreVersion => Environment.Version.ToString();

    public string FrameworkDescription => RuntimeInformation.FrameworkDescription;

    public string CoreCLRVersion
    {
        get
        {
            AssemblyInformationalVersionAttribute[] attributes = (AssemblyInformationalVersionAttribute[])
                typeof(object).Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false);

            // The informational version has the form version+hash; this returns the part before
            // the plus sign, e.g. 8.0.1+abc gives 8.0.1.
            return attributes[0].InformationalVersion.Split('+')[0];
        }
    }

    public string CoreCLRHash
    {
        get
        {
            AssemblyInformationalVersionAttribute[] attributes = (AssemblyInformationalVersionAttribute[])
                typeof(object).Assembly.GetCustomAttributes(typeof(AssemblyInformationalVersionAttribute), false);

            // Returns the part after the plus sign, e.g. 8.0.1+abc gives abc.
            return attributes[0].InformationalVersion.Split('+')[1];
        }
    }
}
