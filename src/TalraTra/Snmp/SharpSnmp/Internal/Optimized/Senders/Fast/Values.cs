namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast;

/// <summary>
/// Milliseconds of the tick counter; converts to and from long so it adds and compares as one.
/// </summary>
internal readonly record struct TimeTicks_Values(long Value)
{
    public static implicit operator long(TimeTicks_Values value) => value.Value;

    public static implicit operator TimeTicks_Values(long value) => new(value);

    public override string ToString() => Value.ToString();
}

/// <summary>
/// The id a reply is matched to its request by (msgID for v3, request-id for v1/v2c).
/// </summary>
internal readonly record struct MessageId_Values(int Value)
{
    public static implicit operator int(MessageId_Values value) => value.Value;

    public static implicit operator MessageId_Values(int value) => new(value);

    public override string ToString() => Value.ToString();
}
