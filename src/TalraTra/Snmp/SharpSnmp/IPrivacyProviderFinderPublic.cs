/*
 * Interface that maps SNMPv3 protocol settings to a SharpSnmpLib privacy provider.
 */
using TalraTra.Snmp.Definition;
using Lextm.SharpSnmpLib.Security;

namespace TalraTra.Snmp.SharpSnmp;

public interface IPrivacyProviderFinder
{
    IPrivacyProvider GetPrivacyProvider(IProtocolSettingsV3 protocolSettings);
}
