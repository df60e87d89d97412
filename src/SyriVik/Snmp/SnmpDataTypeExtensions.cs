/*
 * Maps SnmpDataType values to display names, covering both the value types carried in variable
 * bindings and the PDU message kinds. Each listed case returns the same text as its case label, so
 * the result equals the member's name.
 */
namespace SyriVik.Snmp;

public static class SnmpDataTypeExtensions
{
	public static string Name(this SnmpDataType value)
	{
		switch (value)
		{
			case SnmpDataType.EndMarker:
				return "EndMarker";
			case SnmpDataType.Integer32:
				return "Integer32";
			case SnmpDataType.OctetString:
				return "OctetString";
			case SnmpDataType.Null:
				return "Null";
			case SnmpDataType.ObjectIdentifier:
				return "ObjectIdentifier";
			case SnmpDataType.Sequence:
				return "Sequence";
			case SnmpDataType.IPAddress:
				return "IPAddress";
			case SnmpDataType.Counter32:
				return "Counter32";
			case SnmpDataType.Gauge32:
				return "Gauge32";
			case SnmpDataType.TimeTicks:
				return "TimeTicks";
			case SnmpDataType.Opaque:
				return "Opaque";
			case SnmpDataType.NetAddress:
				return "NetAddress";
			case SnmpDataType.Counter64:
				return "Counter64";
			case SnmpDataType.Unsigned32:
				return "Unsigned32";
			case SnmpDataType.NoSuchObject:
				return "NoSuchObject";
			case SnmpDataType.NoSuchInstance:
				return "NoSuchInstance";
			case SnmpDataType.EndOfMibView:
				return "EndOfMibView";
			case SnmpDataType.GetRequestPdu:
				return "GetRequestPdu";
			case SnmpDataType.GetNextRequestPdu:
				return "GetNextRequestPdu";
			case SnmpDataType.ResponsePdu:
				return "ResponsePdu";
			case SnmpDataType.SetRequestPdu:
				return "SetRequestPdu";
			case SnmpDataType.TrapV1Pdu:
				return "TrapV1Pdu";
			case SnmpDataType.GetBulkRequestPdu:
				return "GetBulkRequestPdu";
			case SnmpDataType.InformRequestPdu:
				return "InformRequestPdu";
			case SnmpDataType.TrapV2Pdu:
				return "TrapV2Pdu";
			case SnmpDataType.ReportPdu:
				return "ReportPdu";
			// Values not listed above fall back to Enum.ToString, which gives the member name if
			// one exists or else the decimal number.
			default:
				return value.ToString();
		}
	}
}
