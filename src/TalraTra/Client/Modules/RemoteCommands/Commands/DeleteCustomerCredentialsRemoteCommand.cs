/*
 * Record naming a customer and the CredentialId to delete; the Credentials namespace supplies the
 * CredentialId type.
 */
using TalraTra.Client.Modules.Credentials;

namespace TalraTra.Client.Modules.RemoteCommands.Commands
{
    public record class DeleteCustomerCredentialsRemoteCommand (string CommandId, CredentialId Id, int CustomerId, string Otp) : RemoteCommand(CommandId, Otp);

}
