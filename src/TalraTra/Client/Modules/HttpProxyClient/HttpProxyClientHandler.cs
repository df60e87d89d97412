/*
 * Sets up the primary HTTP handler's proxy from the customer settings and decrypts the stored
 * proxy credentials with the crypt service. When no proxy host is configured, Proxy is set to null
 * and the handler keeps its default proxy behaviour.
 */
using System.Net;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Utilities;

namespace TalraTra.Client.Modules.HttpProxyClient;

public class HttpProxyClientHandler : HttpClientHandler
{
    public HttpProxyClientHandler(ICustomerSettingsProvider customerCodeProvider, ICryptService cryptService)
    {
        WebProxy? webProxy = default;

        var proxyServer = customerCodeProvider.ProxyServer();
        var port = customerCodeProvider.ProxyPort();
        var username = customerCodeProvider.ProxyUsername();
        var password = customerCodeProvider.ProxyPassword();

        if (!string.IsNullOrEmpty(proxyServer))
        {
            webProxy = new WebProxy
            {
                Address = new Uri($"http://{proxyServer}:{port}"),
                BypassProxyOnLocal = true
            };

            if (!string.IsNullOrEmpty(username))
            {
                webProxy.UseDefaultCredentials = false;
                webProxy.Credentials = new NetworkCredential(cryptService.Decrypt(username), cryptService.Decrypt(password) ?? "");
            }
        }

        Proxy = webProxy;
    }
}
