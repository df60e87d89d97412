/*
 * Registers the gRPC client services as singletons in a dependency container, so each interface
 * resolves to one shared instance for the container's lifetime.
 */
using Microsoft.Extensions.DependencyInjection;

namespace TalraTra.Client.Modules.GrpcClient;

public static class GrpcClientContainerExtensions {
    public static void AddGrpcClientComponents(
        this IServiceCollection services
    ) {
        // A single GrpcProxy instance is shared by every consumer.
        services.AddSingleton<IGrpcProxy, GrpcProxy>();
        services.AddSingleton<IDcaClientHandler, DcaClientHandlerNew>();
        services.AddSingleton<IGrpcClient, GrpcClientNew>();
        // Resolving through IGrpcClient makes the query and command interfaces return that same
        // GrpcClientNew instance instead of building separate ones.
        services.AddSingleton<IGrpcClientQuery>(provider => provider.GetRequiredService<IGrpcClient>());
        services.AddSingleton<IGrpcClientCommand>(provider => provider.GetRequiredService<IGrpcClient>());
        services.AddSingleton<IRemoteCommandsGrpcPoller, RemoteCommandsGrpcPoller>();
    }
}
