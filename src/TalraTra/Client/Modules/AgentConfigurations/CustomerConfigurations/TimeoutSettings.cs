/*
 * Record of nullable timeouts for each operation, plus retry strategies for the discovery, get and
 * walk operations.
 */
namespace TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;

public record TimeoutSettings
(
    int? Discovery,
    int? Get,
    int? Walk,
    int? PortScan,
    int? Ping,
    RetryStrategy DiscoveryRetryStrategy,
    RetryStrategy GetRetryStrategy,
    RetryStrategy WalkRetryStrategy
)
{
    /// <summary>
    /// Default leaves every timeout null rather than zero, and sets each retry strategy to
    /// RetryStrategy.EMPTY.
    /// </summary>
    public static TimeoutSettings EMPTY = new
    (
        null,
        null,
        null,
        null,
        null,
        RetryStrategy.EMPTY,
        RetryStrategy.EMPTY,
        RetryStrategy.EMPTY
    );
}
