namespace TalraTra.Snmp.Definition;

/// <summary>
/// Envelope for message content
/// </summary>
/// <param name="Id">the unique identifier of a message</param>
/// <param name="ProtocolSettings">the protocol definition of a message</param>
public sealed record ProtocolEnvelope<T>(T Id, IProtocolSettings ProtocolSettings)
{
    /// <inheritdoc/>
    public override string ToString()
        => this.ProtocolSettings.ToString();
}
