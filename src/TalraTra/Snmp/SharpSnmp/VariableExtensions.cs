/*
 * Converts SharpSnmpLib variables into the program's ISnmpVariable form and drops those whose type
 * carries no value. The ValidToReturn overloads all reduce to one type check. The ToInterface
 * overloads filter first and then build each result from the OID string and the raw encoded bytes,
 * decoded with the given text encoding. VariableFactory wraps a library Variable as an IVariable
 * whose properties are recomputed on every read.
 */
using System.Text;
using Lextm.SharpSnmpLib;
using SyriVik.Snmp;

namespace TalraTra.Snmp.SharpSnmp;

static internal class VariableExtensions
{
	/// <summary>
	/// NoSuchInstance and NoSuchObject are the SNMPv2 markers an agent sends in place of a value,
	/// and Null is an empty value; all three are filtered out.
	/// </summary>
	private static readonly HashSet<SnmpType> InvalidTypes = new HashSet<SnmpType>(
		new List<SnmpType>
		{
			SnmpType.NoSuchInstance,
			SnmpType.NoSuchObject,
			SnmpType.Null
		});

	private static readonly  HashSet<SnmpType> ValidTypes = new HashSet<SnmpType>(
		new List<SnmpType>
		{
			SnmpType.Integer32,
			SnmpType.OctetString,
			SnmpType.ObjectIdentifier,
			SnmpType.Sequence,
			SnmpType.IPAddress,
			SnmpType.Counter32,
			SnmpType.Gauge32,
			SnmpType.TimeTicks,
			SnmpType.Opaque,
			SnmpType.NetAddress,
			SnmpType.Counter64,
			SnmpType.Unsigned32
		});

	public static bool ValidToReturn(this SnmpType snmpType)
	{
		// Any type outside the set counts as valid, so Integer32 gives true and Null gives false.
		return !InvalidTypes.Contains(snmpType);
	}


	public static bool ValidToReturn(this ISnmpData data)
	{
		return ValidToReturn(data.TypeCode);
	}


	public static bool ValidToReturn(this Variable variable)
	{
		return ValidToReturn(variable.Data);
	}


	public static bool ValidToReturn(this IVariable variable)
	{
		return ValidToReturn(variable.TypeCode);
	}


	public static IList<ISnmpVariable> ToInterface(this IList<Variable> variables, Encoding encoding)
	{
		return variables
			.Where(p => p.ValidToReturn())
			.Select(p => VariableSharpSnmpFactory.Create(p, encoding))
			.ToList();
	}


	public static IList<ISnmpVariable> ToInterface(this IEnumerable<Variable> variables, Encoding encoding)
	{
		return variables
			.Where(p => p.ValidToReturn())
			.Select(p => VariableSharpSnmpFactory.Create(p, encoding))
			.ToList();
	}


	public static IList<ISnmpVariable> ToInterface(this IEnumerable<IVariable> variables, Encoding encoding)
	{
		return variables
			.Where(p => p.ValidToReturn())
			.Select(p => VariableSharpSnmpFactory.Create(p, encoding))
			.ToList();
	}


	/// <summary>
	/// Always decodes text as ASCII, whatever the agent sent.
	/// </summary>
	public static IList<ISnmpVariable> ToInterfaceWithDefaultEncoding(this IList<Variable> variables)
	{
		return variables
			.Where(p => p.ValidToReturn())
			.Select(p => VariableSharpSnmpFactory.Create(p, Encoding.ASCII))
			.ToList();
	}


	/// <summary>
	/// Gives null rather than throwing when the single variable carries a marker type, so callers
	/// must check the result.
	/// </summary>
	public static ISnmpVariable? ToInterface(this Variable variable, Encoding encoding)
	{
		if (variable.ValidToReturn())
			return VariableSharpSnmpFactory.Create(variable, encoding);
		return null;
	}
}


internal class VariableFactory
{
	public static IVariable Create(Variable variable)
	{
		return new SharpSnmpVariable(variable);
	}


	public static IEnumerable<IVariable> Create(IEnumerable<Variable> variables)
	{
		// Select is lazy, so each enumeration of the result builds new wrappers.
		return variables.Select(v => new SharpSnmpVariable(v));
	}

	private class SharpSnmpVariable : IVariable
	{
		private readonly Variable variable;

		public SharpSnmpVariable(Variable variable)
		{
			this.variable = variable;
		}

		/// <summary>
		/// The library id is turned into a string and parsed again on each read.
		/// </summary>
		public Oid Oid => Oid.Create(variable.Id.ToString());

		public byte[] Bytes => variable.Data.ToBytes();

		public SnmpType TypeCode => variable.Data.TypeCode;
	}
}


internal sealed class VariableSharpSnmpFactory
{
	public static ISnmpVariable Create(Variable variable, Encoding encoding)
	{
		// Passes the full encoded bytes of the data; SnmpVariableFactory decodes them using the
		// type and the encoding.
		return SnmpVariableFactory.CreateFromBytes(Oid.Create(variable.Id.ToString()), variable.Data.ToBytes(),
			encoding);
	}

	public static ISnmpVariable Create(IVariable variable, Encoding encoding)
	{
		return SnmpVariableFactory.CreateFromBytes(variable.Oid, variable.Bytes,
			encoding);
	}
}
