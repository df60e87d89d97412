/*
 * V3 is 3, not 2; no member has value 2, so casting 2 yields an unnamed VersionCode.
 */
namespace TalraTra.Client.Modules.Snmp;

public enum VersionCode
{
    V1 = 0,
    V2 = 1,
    V3 = 3
}
