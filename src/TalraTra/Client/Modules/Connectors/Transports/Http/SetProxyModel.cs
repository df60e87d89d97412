namespace TalraTra.Client.Modules.Connectors.Transports.Http;

/// <summary>
/// Proxy settings; the credentials are stored encrypted.
/// </summary>
public record SetProxyModel(string Host, int Port, string UserName, string Password);
