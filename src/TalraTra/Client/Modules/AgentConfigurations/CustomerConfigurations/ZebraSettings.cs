/*
 * Record of a timeout, a port and the SGD and ZPL enable flags.
 */
namespace TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;

public record ZebraSettings(TimeSpan Timeout, int Port, bool IsSGDEnabled, bool IsZPLEnabled)
{
    /// <summary>
    /// Default uses a zero timeout, port 0 and both flags off.
    /// </summary>
    public static ZebraSettings EMPTY = new(TimeSpan.Zero, 0, false, false);
}
