/*
 * Remote request to change connector settings; CommandId and Otp are passed on to the
 * RemoteCommand base.
 */
namespace TalraTra.Client.Modules.RemoteCommands.Commands;

public record SetConnectorConfigurationRemoteCommand(
    string CommandId, 
    string RemoteUrl,
    bool UseMqtt,
    int PingInterval,
    bool SnmpAgentUseBlocking,
    string Otp) : RemoteCommand(CommandId, Otp);
