namespace SyriVik.Snmp;

/// <summary>
/// A dotted object identifier such as 1.3.6.1.2.1.1.1.0; equal when the text is equal.
/// </summary>
public sealed record Oid
{
    private Oid(string value)
    {
        Value = value;
    }

    public string Value { get; }

    /// <summary>
    /// Throws for text that is not a dotted list of unsigned numbers.
    /// </summary>
    public static Oid Create(string value)
        => TryCreate(value) ?? throw new ArgumentException($"Invalid OID '{value}'", nameof(value));

    /// <summary>
    /// Surrounding spaces are trimmed; a leading dot, empty arcs or non-numeric arcs give null.
    /// </summary>
    public static Oid? TryCreate(string? value)
    {
        value = value?.Trim();
        if (string.IsNullOrEmpty(value))
            return null;
        foreach (var arc in value.Split('.'))
        {
            if (arc.Length == 0 || !uint.TryParse(arc, System.Globalization.NumberStyles.None, null, out _))
                return null;
        }
        return new Oid(value);
    }

    public string ToDottedString() => Value;

    public override string ToString() => Value;
}
