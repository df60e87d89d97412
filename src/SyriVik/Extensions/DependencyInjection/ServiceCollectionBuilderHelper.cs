using Microsoft.Extensions.DependencyInjection;

namespace SyriVik.Extensions.DependencyInjection;

public static class ServiceCollectionBuilderHelper
{
    /// <summary>
    /// True when a service of type T is registered.
    /// </summary>
    public static bool Exists<T>(IServiceCollection services)
        => services.Any(d => d.ServiceType == typeof(T));
}
