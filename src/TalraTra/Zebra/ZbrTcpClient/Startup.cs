/*
 * Registers the Zebra support and TCP client services as singletons, leaving any earlier
 * registration for either interface in place.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using TalraTra.Zebra.Definition;

namespace TalraTra.Zebra.ZbrTcpClient;

public static class Startup
{
    public static void AddZebraComponents(this IServiceCollection services)
    {
        services.TryAddSingleton<IZbrSupported, ZbrSupported>();
        services.TryAddSingleton<IZbrClient, ZbrTcpClient>();
    }
}
