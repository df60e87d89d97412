/*
 * Registers DbUpRunner as the single shared IDbUpRunner for the container.
 */
using Microsoft.Extensions.DependencyInjection;

namespace TalraTra.Client.Infrastructure.DbUp;

public static class DbUpContainerExtensions
{
    public static void AddDbUpComponents(this IServiceCollection services)
    {
        services.AddSingleton<IDbUpRunner, DbUpRunner>();
    }
}
