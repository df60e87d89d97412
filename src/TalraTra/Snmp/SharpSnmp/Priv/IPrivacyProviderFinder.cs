/*
 * Declares a lookup that yields a SharpSnmpLib privacy provider from SNMPv3 protocol settings.
 */
using Lextm.SharpSnmpLib.Security;
using TalraTra.Snmp.Definition;

namespace TalraTra.Snmp.SharpSnmp.Priv;
interface IPrivacyProviderFinder
{
    IPrivacyProvider GetPrivacyProvider(IProtocolSettingsV3 protocolSettings);
}
