using Microsoft.Extensions.DependencyInjection;
using TalraTra.Client.Modules.RemoteData;

namespace TalraTra.Client.Modules.RemoteCommands;

public static class RemoteCommandsContainerExtensions
{
    /// <summary>
    /// The parser, the dispatcher and every remote command handler of the assembly.
    /// </summary>
    public static void AddRemoteCommandsComponents(this IServiceCollection services)
    {
        services.AddSingleton<IParse, RemoteDataParser>();
        services.AddSingleton<IHandleRemoteData, RemoteDataHandler>();
        foreach (var handler in typeof(IRemoteCommandsHandler).Assembly.GetTypes()
                     .Where(t => !t.IsAbstract && typeof(IRemoteCommandsHandler).IsAssignableFrom(t)))
        {
            services.AddSingleton(typeof(IRemoteCommandsHandler), handler);
        }
    }
}
