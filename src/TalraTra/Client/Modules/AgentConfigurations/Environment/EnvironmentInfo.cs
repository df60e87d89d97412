namespace TalraTra.Client.Modules.AgentConfigurations.Environment;

/// <summary>
/// OtherInfo has the same string-to-string shape that EnvironmentDetector returns. Build numbers
/// and dates come in pairs per component.
/// </summary>
public record EnvironmentInfo(NetworkInfo[] NetworksInfo,
                              IReadOnlyDictionary<string, string> OtherInfo,
                              string ClientBuildNumber,
                              string ClientBuildDate,
                              string ClientMonitorBuildNumber,
                              string ClientMonitorBuildDate,
                              string ClientIdentityBuildNumber,
                              string ClientIdentityBuildDate,
                              bool SshCommandExists);
