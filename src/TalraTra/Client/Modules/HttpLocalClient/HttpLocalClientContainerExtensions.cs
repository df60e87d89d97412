using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace TalraTra.Client.Modules.HttpLocalClient
{
    public static class HttpLocalClientContainerExtensions
    {
        /// <summary>
        /// A typed HttpClient aimed at the monitor, at the address of the setting Monitor:BaseUrl.
        /// </summary>
        public static void AddHttpLocalClientComponents(this IServiceCollection services)
        {
            services.AddHttpClient<IHttpLocalClient, HttpLocalClient>((provider, client) =>
                client.BaseAddress = new Uri(provider.GetRequiredService<IConfiguration>()["Monitor:BaseUrl"]));
        }
    }
}
