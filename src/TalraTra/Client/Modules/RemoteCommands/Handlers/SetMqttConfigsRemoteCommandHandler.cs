using System.Threading;
using System.Threading.Tasks;
using TalraTra.Client.Modules.Mqtt;
using TalraTra.Client.Modules.RemoteCommands.Commands;

namespace TalraTra.Client.Modules.RemoteCommands.Handlers
{
    /// <summary>
    /// Fetches the MQTT configuration from the backend; the service stores it.
    /// </summary>
    public class SetMqttConfigsRemoteCommandHandler : RemoteCommandHandler<SetMqttConfigsRemoteCommand>
    {
        private readonly IMqttConfigurationService mqttConfigurationService;

        public SetMqttConfigsRemoteCommandHandler(IMqttConfigurationService mqttConfigurationService)
        {
            this.mqttConfigurationService = mqttConfigurationService;
        }

        public override Task Handle(SetMqttConfigsRemoteCommand command, CancellationToken ct) =>
            mqttConfigurationService.Get(ct);
    }
}
