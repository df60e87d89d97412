using Microsoft.Extensions.DependencyInjection;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Utilities;

namespace TalraTra.Client.Modules.HttpProxyClient;

public static class HttpProxyContainerExtensions
{
    public static void AddHttpProxyComponents(this IServiceCollection services)
    {
        // The interface resolves to a singleton, so it keeps one HttpClient and one handler for
        // the whole process life.
        services.AddSingleton<IHttpProxy, HttpProxy>();

        services.AddTransient<HttpProxyClientHandler>();

        // The primary handler carries the proxy settings; they are read when the handler is built,
        // not per request.
        services.AddHttpClient<HttpProxy>()
            .ConfigurePrimaryHttpMessageHandler<HttpProxyClientHandler>();
    }
}
