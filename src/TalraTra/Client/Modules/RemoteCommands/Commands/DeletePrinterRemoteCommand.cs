/*
 * Record pairing a customer id with a printer id, plus the base CommandId and Otp.
 */
namespace TalraTra.Client.Modules.RemoteCommands.Commands
{
    public record class DeletePrinterRemoteCommand(string CommandId, int CustomerId, int PrinterId, string Otp) : RemoteCommand(CommandId, Otp);
}
