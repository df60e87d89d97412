/*
 * Wraps an ISnmpVariable and offers views of its data: hyphen-separated hex, text, emptiness, and
 * a numeric reading that needs the hex form to be exactly eight characters and treats it as an
 * IEEE-754 single-precision float. OctetString.Create returns null unless the variable is an
 * OctetString, while OctetStringFactory.Create wraps any variable.
 */
using System.Text;

namespace SyriVik.Snmp;

internal class OctetString : IOctetString
{
    private readonly ISnmpVariable _SnmpVariable;

    public OctetString(ISnmpVariable snmpVariable)
    {
        _SnmpVariable = snmpVariable;
    }

    /// <summary>
    /// TryCreate
    /// </summary>
    /// <param name="snmpVariable"></param>
    /// <returns></returns>
    public static IOctetString? Create(ISnmpVariable snmpVariable)
    {
        if (SnmpVariableExtensions.IsOctetString(snmpVariable) == false)
        {
            return null;
        }

        return new OctetString(snmpVariable);
    }

    public string ToHexString() => _SnmpVariable.ToHexString('-');

    public string FromHexToString(string encoding, bool isHP = false)
    {
        return _SnmpVariable.AsString();
    }

    /// <param name="encoding"></param>
    /// <param name="isHP"></param>
    /// <returns></returns>
    public string GetString(string encoding, bool isHP = false) => _SnmpVariable.AsString();
    public bool IsEmpty() => _SnmpVariable.IsDataLenZero();
    /// <summary>
    /// '-'区切りHexを返却する
    /// </summary>
    /// <returns></returns>
    public IEnumerable<string> SplitStrings() => ToHexString().Split('-');


    private float? ToFloat()
    {
        //Bit変換 error対応
        try
        {
            //データ部をHexへ変換
            var hexString = this._SnmpVariable.ToHexString();

            // The eight hex characters parse as a uint whose bits are reinterpreted as a float,
            // e.g. 3F800000 becomes 1.0f; any other length or a parse failure yields null.
            return (hexString.Length == 8) && (string.IsNullOrEmpty(hexString) == false)
                ? BitConverter.ToSingle(BitConverter.GetBytes(uint.Parse(hexString, System.Globalization.NumberStyles.AllowHexSpecifier)), 0)
            : null;
        }
        catch
        {
            return null;
        }
    }
    /// <summary>
    /// hexstringをdecimal変換する。
    /// </summary>
    public decimal? ToDecimal()
    {
        var floatRet = ToFloat();
        // Null passes through from ToFloat; Convert.ToDecimal throws OverflowException on NaN or
        // infinity.
        return floatRet.HasValue == false ? null : Convert.ToDecimal(floatRet);
    }

    /// <summary>
    /// hexstringをint32変換する。
    /// </summary>
    /// <returns></returns>
    public int? ToInt32()
    {
        var floatRet = ToFloat();
        // Convert.ToInt32 rounds to nearest with halves to even, so 2.5 gives 2 and 3.5 gives 4.
        return floatRet.HasValue == false ? null : Convert.ToInt32(floatRet);
    }
}


public static class OctetStringFactory
{
	/// <param name="snmpVariable"></param>
	/// <returns></returns>
	public static IOctetString? Create(ISnmpVariable snmpVariable)
	{

		return new OctetString(snmpVariable);
	}
}
