using SyriVik.Snmp;

namespace TalraTra.Snmp.Definition;

/// <summary>
/// A validated dotted OID passed to the SNMP library.
/// </summary>
public readonly record struct SnmpOid
{
    private readonly string value;

    private SnmpOid(string value)
    {
        this.value = value;
    }

    public string ToDottedString() => value;

    public override string ToString() => value;

    public static class Factory
    {
        public static SnmpOid Create(string oid) => new(Oid.Create(oid).Value);

        /// <summary>
        /// Null for text that is not an OID.
        /// </summary>
        public static SnmpOid? TryCreate(string? oid) => Oid.TryCreate(oid) is { } o ? new SnmpOid(o.Value) : null;

        /// <summary>
        /// Entries that are not OIDs are left out.
        /// </summary>
        public static IEnumerable<SnmpOid> CreateList(IEnumerable<string>? oids)
            => (oids ?? []).Select(TryCreate).Where(p => p.HasValue).Select(p => p!.Value).ToList();
    }
}

/// <summary>
/// One value read from a device: its OID and its text.
/// </summary>
public record OidValue(string Key, string Value);
