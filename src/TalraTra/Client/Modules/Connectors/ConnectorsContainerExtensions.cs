using Microsoft.Extensions.DependencyInjection;

namespace TalraTra.Client.Modules.Connectors;

/// <summary>
/// A single ConnectorsService instance serves every resolution from this container.
/// </summary>
public static class ConnectorsContainerExtensions
{
    /// <summary>
    /// Register services responsible for connectors.
    /// </summary>
    public static void AddConnectorsComponents(this IServiceCollection services)
    {
        // We register service as singleton.
        services.AddSingleton<IConnectorsService, ConnectorsService>();
    }
}
