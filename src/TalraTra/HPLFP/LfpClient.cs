using System.Net.Http;

namespace TalraTra.HPLFP;

/// <summary>
/// Typed HTTP client of the HP LFP collector; its handler is configured at registration.
/// </summary>
public class LfpClient
{
    public LfpClient(HttpClient client)
    {
        Client = client;
    }

    public HttpClient Client { get; }
}
