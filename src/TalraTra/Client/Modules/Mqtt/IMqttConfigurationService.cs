/*
 * Reads and upserts an MqttConfiguration with cancellation; unlike the repository's Get, this Get
 * takes no id.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TalraTra.Client.Modules.Mqtt;

public interface IMqttConfigurationService
{
    Task<MqttConfiguration> Get(CancellationToken ct);
    Task Upsert(MqttConfiguration configuration, CancellationToken ct);
}
