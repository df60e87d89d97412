/*
 * The three platforms AppDirectory handles; Windows is 0, Linux is 1 and MacOS is 2.
 */
namespace TalraTra.Client.Modules.Connectors.Transports.Http;

public enum EnvironmentOperatingSystemEnum
{
    Windows,
    Linux,
    MacOS
}
