namespace TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;

/// <summary>
/// Interval of each scheduled scan function; TimeSpan.Zero means the function is not scheduled.
/// </summary>
public record SchedulerSettings(
    TimeSpan All,
    TimeSpan Meters,
    TimeSpan Supplies,
    TimeSpan Errors,
    TimeSpan Attributes,
    TimeSpan Discovery,
    TimeSpan AllNotManaged,
    TimeSpan ZebraSettings,
    TimeSpan HpLfp)
{
    public static SchedulerSettings EMPTY = new(TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero,
        TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero);
}
