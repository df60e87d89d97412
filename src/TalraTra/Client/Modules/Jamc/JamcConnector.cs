namespace TalraTra.Client.Modules.Jamc;

/// <summary>
/// Whether the JAMC connector's package is in place and registered.
/// </summary>
public enum ConnectorState
{
    NotInstalled = 0,
    Installed = 1,
    Registered = 2
}

/// <summary>
/// The JAMC connector's registration: the key it was registered with and when.
/// </summary>
public record JamcConnector(string RegistrationKey, DateTime RegisteredAt);
