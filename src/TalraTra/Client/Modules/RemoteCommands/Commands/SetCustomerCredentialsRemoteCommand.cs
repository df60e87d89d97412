/*
 * Remote request to set one customer's credentials, carrying both CredentialsV2 and CredentialsV3
 * values under a single CredentialId.
 */
using TalraTra.Client.Modules.Credentials;

namespace TalraTra.Client.Modules.RemoteCommands.Commands;

public record SetCustomerCredentialsRemoteCommand(
    string CommandId, 
    CredentialId Id,
    int CustomerId,
    CredentialsV2 CredentialsV2,
    CredentialsV3 CredentialsV3,
    string Otp) : RemoteCommand(CommandId, Otp);
