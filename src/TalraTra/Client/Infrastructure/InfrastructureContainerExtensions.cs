/*
 * Registers the infrastructure singletons with the container: the SQLite connection factory and
 * the two crypt/cipher services.
 */
using Microsoft.Extensions.DependencyInjection;
using TalraTra.Client.Infrastructure.Sqlite;
using TalraTra.Client.Utilities;

namespace TalraTra.Client.Infrastructure;

public static class InfrastructureContainerExtensions
{
    public static void AddInfrastructureComponents(this IServiceCollection services)
    {
        // The lambda runs at first resolution, so AppDirectory.AppDataPath is read then; the
        // database is syrivik.db in that folder, and pooling lets Microsoft.Data.Sqlite reuse
        // underlying connections.
        services.AddSingleton<IConnectionFactory>(_ =>
        {
            var dbFile = Path.Combine(AppDirectory.AppDataPath, "syrivik.db");

            return new SqliteConnectionFactory($"Data Source={dbFile};Pooling=True;");
        });
        services.AddSingleton<ICryptService, CryptService>();
        services.AddSingleton<ICipherService, CipherService>();
    }
}
