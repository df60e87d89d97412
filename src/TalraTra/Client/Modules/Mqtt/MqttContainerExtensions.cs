using Microsoft.Extensions.DependencyInjection;
using TalraTra.Client.Modules.Mqtt.Sqlite;

namespace TalraTra.Client.Modules.Mqtt;

public static class MqttContainerExtensions
{
    public static void AddMqttComponents(this IServiceCollection services)
    {
        services.AddSingleton<IMqttConfigurationsRepository, SqliteMqttConfigurationsRepository>();
        services.AddSingleton<IMqttConfigurationService, MqttConfigurationService>();
    }
}
