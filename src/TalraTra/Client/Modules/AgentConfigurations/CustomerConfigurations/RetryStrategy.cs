namespace TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;

/// <summary>
/// A named retry strategy with its parameters, as the backend sends it.
/// </summary>
public record RetryStrategy(string Name, string[] Parameters)
{
    public static RetryStrategy EMPTY = new(string.Empty, Array.Empty<string>());
}
