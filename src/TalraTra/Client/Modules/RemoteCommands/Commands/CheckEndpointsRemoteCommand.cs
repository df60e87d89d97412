/*
 * Record carrying only CommandId and Otp, both passed unchanged to RemoteCommand.
 */
namespace TalraTra.Client.Modules.RemoteCommands.Commands
{
    public record class CheckEndpointsRemoteCommand(string CommandId, string Otp) : RemoteCommand(CommandId, Otp);
}
