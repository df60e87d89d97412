/*
 * Stores MqttConfiguration by MqttConfigurationId; neither call accepts a CancellationToken.
 */
using System.Threading.Tasks;

namespace TalraTra.Client.Modules.Mqtt;

public interface IMqttConfigurationsRepository
{
    Task<MqttConfiguration> Get(MqttConfigurationId id);
    Task Upsert(MqttConfiguration configuration);
}
