/*
 * Record with no data beyond CommandId and Otp, which RemoteCommand receives.
 */
namespace TalraTra.Client.Modules.RemoteCommands.Commands
{
    public record class ClearOidRegistryRemoteCommand(string CommandId, string Otp) : RemoteCommand(CommandId, Otp);
}
