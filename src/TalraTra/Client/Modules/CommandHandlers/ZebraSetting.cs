using TalraTra.Zebra.Definition;

namespace TalraTra.Client.Modules.CommandHandlers;

/// <summary>
/// A Zebra setting as the agent stores it (OID registry values, command parameters): "TYPE:name"
/// with TYPE SGD or ZPL, or a bare SGD name.
/// </summary>
public static class ZebraSetting
{
    public static (string, ZbrCommandType) FromStorage(string value)
    {
        var separator = value.IndexOf(':');
        return separator < 0
            ? (value, ZbrCommandType.SGD)
            : (value[(separator + 1)..], value[..separator].ParseZbrCommandType());
    }
}
