/*
 * Registers the command-handling services in the dependency injection container, all as
 * singletons, so each one is created once and shared for the container's lifetime. Many classes
 * are registered against the same ICommandHandler interface. A consumer that asks for
 * IEnumerable<ICommandHandler> gets all of them in registration order. A consumer that asks for a
 * single ICommandHandler gets only the last one registered. The SNMP proxy factory and the two HP
 * LFP services are support services that handlers can take as constructor dependencies.
 */
using Microsoft.Extensions.DependencyInjection;
using TalraTra.Client.Modules.CommandHandlers.HpLfpComponents;
using TalraTra.Client.Modules.Snmp;

namespace TalraTra.Client.Modules.CommandHandlers;

public static class CommandHandlersContainerExtensions
{
    public static void AddCommandHandlersComponents(this IServiceCollection services)
    {
        services.AddSingleton<ICommandHandler, ScanEmbeddedCommandHandler>();
        services.AddSingleton<IEmbeddedSnmpProxyFactory, EmbeddedSnmpProxyFactory>();
               
        services.AddSingleton<ICommandHandler, ScanPaperCutCommandHandler>();
               
        services.AddSingleton<ICommandHandler, ScanAttributesCommandHandler>();
        services.AddSingleton<ICommandHandler, ScanErrorsCommandHandler>();
        services.AddSingleton<ICommandHandler, ScanMetersCommandHandler>();
        services.AddSingleton<ICommandHandler, ScanSuppliesCommandHandler>();
        services.AddSingleton<ICommandHandler, ScanAllCommandHandler>();
        services.AddSingleton<ICommandHandler, ScanAllNotManagedCommandHandler>();
                
        services.AddSingleton<ICommandHandler, LoadEmbeddedCommandHandler>();
        services.AddSingleton<ICommandHandler, LoadPaperCutCommandHandler>();
        services.AddSingleton<ICommandHandler, ScanZebraSettingsCommandHandler>();
        
        services.AddSingleton<ICommandHandler, ScanHpLfpCommandHandler>();
        services.AddSingleton<ICommandHandler, DiscoverPrintersCommandHandler>();
        // Because this is the last ICommandHandler registration, it is the one a plain
        // single-handler resolve returns.
        services.AddSingleton<ICommandHandler, DoZebraCommandsCommandHandler>();
        services.AddSingleton<IHpLfpConfigService, HpLfpConfigService>();
        services.AddSingleton<IOnHpLfpCollectSuccessService, OnHpLfpCollectSuccess>();
        
    }
}
