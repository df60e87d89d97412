using Microsoft.Extensions.DependencyInjection;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Utilities;

namespace TalraTra.Client.Modules.HttpProxyClient;

public static class HttpProxyContainerExtensions
{
    public static void AddHttpProxyComponents(this IServiceCollection services)
    {
        // The interface resolves to the typed client below, so its HttpClient carries the proxy
        // handler.
        services.AddTransient<IHttpProxy>(provider => provider.GetRequiredService<HttpProxy>());

        services.AddTransient<HttpProxyClientHandler>();

        // The primary handler carries the proxy settings; they are read when the handler is built,
        // not per request.
        services.AddHttpClient<HttpProxy>()
            .ConfigurePrimaryHttpMessageHandler<HttpProxyClientHandler>();
    }
}
