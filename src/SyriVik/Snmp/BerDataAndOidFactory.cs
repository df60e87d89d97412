/*
 * Pairs BER-encoded bytes with a dotted OID string as an IBerDataAndOid, built either from
 * explicit values or from an ISnmpVariable's dotted OID and its full encoded bytes.
 */
namespace SyriVik.Snmp;

public class BerDataAndOidFactory
{
	private class BerDataAndOid : BerData, IBerDataAndOid
	{
		private readonly string oid;

		public BerDataAndOid(string oid, ReadOnlySpan<byte> bytes) : base(bytes)
		{
			this.oid = oid;
		}

		public string Oid => oid;
	}

	public static IBerDataAndOid Create(string oid, ReadOnlySpan<byte> bytes)
	{
		return new BerDataAndOid(oid, bytes);
	}

	public static IBerDataAndOid Create(ISnmpVariable snmpVariable)
	{
		return new BerDataAndOid(snmpVariable.ToDottedString(), snmpVariable.AsBytes());
	}

}
