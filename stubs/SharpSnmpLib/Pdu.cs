// Stand-in for Lextm.SharpSnmpLib (NuGet package not served here): SNMP PDUs (RFC 3416 section 3).
namespace Lextm.SharpSnmpLib;

/// <summary>
/// A PDU: request-id, error-status, error-index (for GetBulk: non-repeaters, max-repetitions) and
/// the variable bindings.
/// </summary>
public interface ISnmpPdu : ISnmpData
{
    Integer32 RequestId { get; }

    Integer32 ErrorStatus { get; }

    Integer32 ErrorIndex { get; }

    IList<Variable> Variables { get; }
}

internal sealed class Pdu : SnmpData, ISnmpPdu
{
    private readonly SnmpType type;

    public Pdu(SnmpType type, int requestId, int errorStatus, int errorIndex, IList<Variable> variables)
    {
        this.type = type;
        RequestId = new Integer32(requestId);
        ErrorStatus = new Integer32(errorStatus);
        ErrorIndex = new Integer32(errorIndex);
        Variables = variables;
    }

    public override SnmpType TypeCode => type;

    public Integer32 RequestId { get; }

    public Integer32 ErrorStatus { get; }

    public Integer32 ErrorIndex { get; }

    public IList<Variable> Variables { get; }

    protected override byte[] Contents()
    {
        using var stream = new MemoryStream();
        RequestId.AppendBytesTo(stream);
        ErrorStatus.AppendBytesTo(stream);
        ErrorIndex.AppendBytesTo(stream);
        new Sequence(Variables.Select(v => (ISnmpData)v.ToSequence())).AppendBytesTo(stream);
        return stream.ToArray();
    }

    public static Pdu Decode(SnmpType type, IList<ISnmpData> items)
    {
        if (items.Count != 4 || items[0] is not Integer32 id || items[1] is not Integer32 status
            || items[2] is not Integer32 index || items[3] is not Sequence bindings)
            throw new SnmpException($"malformed {type}");
        var variables = new List<Variable>();
        for (var i = 0; i < bindings.Length; i++)
        {
            if (bindings[i] is not Sequence binding || binding.Length != 2 || binding[0] is not ObjectIdentifier oid)
                throw new SnmpException("malformed variable binding");
            variables.Add(new Variable(oid, binding[1]));
        }
        return new Pdu(type, id.ToInt32(), status.ToInt32(), index.ToInt32(), variables);
    }
}
