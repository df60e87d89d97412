/*
 * Reads the data part of a BER value: decodes integer-typed content as a signed big-endian long,
 * turns TimeTicks into a TimeSpan, and checks for 7-bit ASCII content.
 */
namespace SyriVik.Snmp;

public static class BerDataExtensions
{
    public static long DataAsLong(this IBerData berData)
    {
        var data = berData.AsData();

        // Seeding with -1 when the first byte's top bit is set sign-extends the two's-complement
        // value; e.g. data FF 38 gives (-1<<8)+0xFF = -1, then (-1<<8)+0x38 = -200. At least one
        // data byte is required.
        long result = (data[0] & 0x80) == 0x80 ? -1 : 0;
        var i = data.Length;
        var b = 0;

        while (i-- > 0)
        {
            result = (result << 8) + data[b++];
        }

        return result;
    }

    public static long? AsInteger(this IBerData berData)
    {
        switch (berData.DataType)
        {
            case SnmpDataType.Integer32:
            case SnmpDataType.Counter32:
            case SnmpDataType.Gauge32:
            case SnmpDataType.Counter64:
            case SnmpDataType.Unsigned32:
                return berData.DataAsLong();
            default:
                return null;
        }
    }
    public static bool IsTimeSpan(this IBerData berData) =>
      berData.DataType == SnmpDataType.TimeTicks;

    /// <summary>
    /// TimeTicks count hundredths of a second and a TimeSpan tick is 100 ns, hence ×100000; e.g.
    /// 150 becomes 1.5 s.
    /// </summary>
    public static TimeSpan ToTimeSpan(this IBerData berData) =>
      !berData.IsTimeSpan() ? TimeSpan.Zero : new TimeSpan(berData.DataAsLong() * 100000);


    public static bool IsDataAllAscii(this IBerData berData)
    {
        var span = berData.AsData();
        for (int i = 0; i < span.Length; i++)
        {
            if (span[i] >= 0x80)
                return false;
        }
        return true;
    }

}
