using System.Threading;
using System.Threading.Tasks;
using TalraTra.Client.Modules.Connectors;
using TalraTra.Client.Modules.RemoteCommands.Commands;

namespace TalraTra.Client.Modules.RemoteCommands.Handlers
{
    /// <summary>
    /// Writes the backend address, MQTT switch, polling interval and SNMP agent mode to the settings.
    /// </summary>
    public class SetConnectorConfigurationRemoteCommandHandler : RemoteCommandHandler<SetConnectorConfigurationRemoteCommand>
    {
        private readonly IConnectorsService connectorsService;

        public SetConnectorConfigurationRemoteCommandHandler(IConnectorsService connectorsService)
        {
            this.connectorsService = connectorsService;
        }

        public override Task Handle(SetConnectorConfigurationRemoteCommand command, CancellationToken ct) =>
            connectorsService.Execute(new SetConnectorConfigCommand(command.RemoteUrl, command.UseMqtt, command.PingInterval, command.SnmpAgentUseBlocking));
    }
}
