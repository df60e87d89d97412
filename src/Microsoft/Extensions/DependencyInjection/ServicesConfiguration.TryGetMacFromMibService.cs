/*
 * Registers singleton services for MIB-based MAC lookup and MAC address discovery; the two
 * extension methods differ only in an existence check that guards registration.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

using SyriVik.Extensions.DependencyInjection;

using TalraTra.Common.Services;
using TalraTra.Common.Services.Definition;

namespace Microsoft.Extensions.DependencyInjection
{
    public static partial class ServicesConfiguration
    {
        public static void UseTryGetMacFromMibService(this IServiceCollection services)
        {
            // TryAddSingleton keeps any earlier registration of the same service type, so each
            // line takes effect independently.
            services.TryAddSingleton<ITryGetMacFromMibService, TryGetMacFromMibService>();
            services.TryAddSingleton<IMacAddressDiscoveryService, MacAddressDiscoveryService>();
        }
        public static void AddTryGetMacFromMibService(this IServiceCollection services)
        {
            // When the helper reports ITryGetMacFromMibService as present, both registrations are
            // skipped, even if the discovery service is missing.
            if (!ServiceCollectionBuilderHelper.Exists<ITryGetMacFromMibService>(services))
            {
                services.TryAddSingleton<ITryGetMacFromMibService, TryGetMacFromMibService>();
                services.TryAddSingleton<IMacAddressDiscoveryService, MacAddressDiscoveryService>();
            }
        }
    }
}
