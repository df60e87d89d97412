/*
 * Registers FirmwareFileRepo as the IFirmwareRepo singleton, and TryAdd keeps any earlier
 * registration of that interface.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace TalraTra.Client.Modules.FirmwareRepo;

public static class Startup {
    public static void AddFirmwareFileRepoComponents(
        this IServiceCollection services
    ) {
        services.TryAddSingleton<IFirmwareRepo, FirmwareFileRepo>();
    }
}
