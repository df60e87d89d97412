/*
 * Record holding customer and customer configuration ids alongside the base CommandId and Otp.
 */
namespace TalraTra.Client.Modules.RemoteCommands.Commands
{
    public record class DoDiscoveryRemoteCommand(string CommandId, int CustomerId, int CustomerConfigurationId, string Otp) : RemoteCommand(CommandId, Otp);
}
