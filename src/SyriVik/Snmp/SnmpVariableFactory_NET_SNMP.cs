/*
 * Preconfigures the BER text factory with a new NET_SNMP_BerEncoder instance.
 */
namespace SyriVik.Snmp;

public class SnmpVariableFactory_NET_SNMP : SnmpVariableFactory_BerTextEncoder
{
    public SnmpVariableFactory_NET_SNMP()
        : base( new NET_SNMP_BerEncoder() )
    {   
    }
}
