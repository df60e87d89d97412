/*
 * Builds an SNMP variable from a dotted OID and a text value by handing the text to the injected
 * BER encoder, then turning its bytes into a variable.
 */
using System.Text;

namespace SyriVik.Snmp;


public class SnmpVariableFactory_BerTextEncoder
{
    private readonly IBerTextEncoder berEncoder;

    public SnmpVariableFactory_BerTextEncoder( IBerTextEncoder berEncoder )
    {
        this.berEncoder = berEncoder;
    }

    public ISnmpVariable? TryCreate( string dottedOid, string value, Encoding encoding )
    {
        var oid = Oid.TryCreate( dottedOid );
        if (oid == null)
            return null;

        // Any conversion result other than Ok yields null, just like an unparsable OID.
        if (berEncoder.Convert( value ) is IBerTextEncoder.ConvertResult.Ok ok)
            return SnmpVariableFactory.CreateFromBerData( oid, ok.BerData, encoding );

        return null;
    }
}
