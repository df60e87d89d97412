/*
 * Immutable record for one customer's agent configuration. It groups the timeout, scheduler,
 * discovery, working-day, wake-up and ZebraSettings values, and it provides an all-default EMPTY
 * instance.
 */
namespace TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;

public record CustomerConfiguration
(
    CustomerConfigurationId Id,
    int CustomerId,
    string Description,
    string ContentType,
    string LocalAgentMode,
    int MaxDegreesOfParallelism,
    DateTime LastUpdate,
    TimeoutSettings TimeoutSettings,
    SchedulerSettings SchedulerSettings,
    DiscoverySettings DiscoverySettings,
    WorkingDay[] WorkingDays,
    string[] WakeUpStrategies,
    ZebraSettings ZebraSettings
)
{
    /// <summary>
    /// Default instance with zero ids and counts, empty strings and arrays, DateTime.MinValue, and
    /// the EMPTY instance of each nested settings type.
    /// </summary>
    public static CustomerConfiguration EMPTY = new
    (
        new(0),
        0,
        string.Empty,
        string.Empty,
        string.Empty,
        0,
        DateTime.MinValue,
        TimeoutSettings.EMPTY,
        SchedulerSettings.EMPTY,
        DiscoverySettings.EMPTY,
        Array.Empty<WorkingDay>(),
        Array.Empty<string>(),
        ZebraSettings.EMPTY
    );
}
