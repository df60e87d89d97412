namespace TalraTra.Client.Modules.Health.Transports.Http;

/// <summary>
/// Customer returned by the service: /rest/customerbase
/// </summary>
/// <param name="Id">This is a string because some IDs contain letters too</param>
public record CustomerBase(
    string CustomerCode,
    string Id,
    string Status
);
