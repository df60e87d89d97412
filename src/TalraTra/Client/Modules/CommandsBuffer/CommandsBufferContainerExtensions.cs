/*
 * Registers the commands buffer in the container, backed by the SQLite repository.
 */
using Microsoft.Extensions.DependencyInjection;
using TalraTra.Client.Modules.CommandsBuffer.Sqlite;

namespace TalraTra.Client.Modules.CommandsBuffer;

public static class CommandsBufferContainerExtensions
{
    public static void AddCommandsBufferComponents(this IServiceCollection services)
    {
        // Both are registered as singletons, so one repository instance is shared for the app's
        // lifetime.
        services.AddSingleton<ICommandsBufferRepository, SqliteCommandsBufferRepository>();
        services.AddSingleton<ICommandsBufferService, CommandsBufferService>();
    }
}
