/*
 * Registers the agent-configuration services in the dependency container and binds their settings
 * sections from the supplied configuration. The settings classes are bound for reading through the
 * options system. Six of them are also made writable, each tied to the settings file it is saved
 * to. The customer, customer configuration, discovery rule, environment info and tenant services
 * are all registered as singletons, so each interface resolves to one shared instance for the
 * container's lifetime.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations.Sqlite;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.AgentConfigurations.Customers.Sqlite;
using TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules;
using TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules.Sqlite;
using TalraTra.Client.Modules.AgentConfigurations.Environment;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Infrastructure;

namespace TalraTra.Client.Modules.AgentConfigurations
{
    public static class AgentConfigurationsContainerExtensions
    {
        public static void AddAgentConfigurationsComponents(this IServiceCollection services,
            IConfiguration configuration)
        {
            // Each settings class is bound by its own SectionName. If a section is missing from
            // configuration, the bound object keeps its property defaults.
            services.Configure<CustomerCodeProviderSettings>(configuration.GetSection(CustomerCodeProviderSettings.SectionName));
            services.Configure<EmbeddedModeProviderSettings>(configuration.GetSection(EmbeddedModeProviderSettings.SectionName));
            services.Configure<WebProxySettings>(configuration.GetSection(WebProxySettings.SectionName));
            services.Configure<SecuritySettings>(configuration.GetSection(SecuritySettings.SectionName));
            services.Configure<LogLevelSetting>(configuration.GetSection(LogLevelSetting.SectionName));
            services.Configure<EnabledFeaturesSettings>(configuration.GetSection(EnabledFeaturesSettings.SectionName));
            // This service takes every registered IAgentInitializer and every
            // ICustomerConfigurationsAgentInitializer as a collection, so the registration order
            // below is the order those collections enumerate in.
            services.AddSingleton<IAgentConfigurationsService, AgentConfigurationsService>();

            services.AddSingleton<ICustomersService, CustomersService>();
            services.AddSingleton<ICustomersRepository, SqliteCustomersRepository>();
            services.AddSingleton<ICustomerSettingsProvider, CustomerSettingsProvider>();

            services.AddSingleton<IEmbeddedModeProvider, EmbeddedModeProvider>();

            services.AddSingleton<IEnvironmentInfoProvider, EnvironmentInfoProvider>();
            services.AddSingleton<IEnvironmentInfoService, EnvironmentInfoService>();
            // IAgentInitializer is registered twice, here and for discovery rules. Resolving
            // IEnumerable<IAgentInitializer> yields both, while resolving the single interface
            // yields only the last registration.
            services.AddSingleton<IAgentInitializer, EnvironmentInfoAgentInitializer>();

            services.AddSingleton<ICustomerConfigurationsRepository, SqliteCustomerConfigurationsRepository>();
            services.AddSingleton<ICustomerConfigurationsService, CustomerConfigurationsService>();
            // This is a separate interface from IAgentInitializer, so these initializers run in
            // their own later phase of ActivateConfigurationsCommand.
            services.AddSingleton<ICustomerConfigurationsAgentInitializer, CustomerConfigurationsAgentInitializer>();

            services.AddSingleton<IDiscoveryRulesRepository, SqliteDiscoveryRulesRepository>();
            services.AddSingleton<IDiscoveryRulesService, DiscoveryRulesService>();
            services.AddSingleton<IAgentInitializer, DiscoveryRulesAgentInitializer>();

            // Tenants are held in a process-local dictionary, so unlike the Sqlite-backed
            // repositories above they are not persisted.
            services.AddSingleton<ITenantsRepository, InMemoryTenantsRepository>();
            services.AddSingleton<ITenantsService, TenantsService>();

            var commonSettings = AppDirectory.CommonSettingsFile;
            var securitySettings = AppDirectory.SecuritySettingsFile;

            // Security settings are saved to their own file, and every other writable section
            // shares the common settings file. SnmpAgentSettings is bound only through this call.
            services.ConfigureWritable<WebProxySettings>(configuration.GetSection(WebProxySettings.SectionName), commonSettings);
            services.ConfigureWritable<SecuritySettings>(configuration.GetSection(SecuritySettings.SectionName), securitySettings);
            services.ConfigureWritable<LogLevelSetting>(configuration.GetSection(LogLevelSetting.SectionName), commonSettings);
            services.ConfigureWritable<CustomerCodeProviderSettings>(configuration.GetSection(CustomerCodeProviderSettings.SectionName), commonSettings);
            services.ConfigureWritable<EnabledFeaturesSettings>(configuration.GetSection(EnabledFeaturesSettings.SectionName), commonSettings);
            services.ConfigureWritable<SnmpAgentSettings>(configuration.GetSection(SnmpAgentSettings.SectionName), commonSettings);
        }
    }
}
