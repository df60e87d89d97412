/*
 * Carries both CredentialsV2 and CredentialsV3 for one printer, tied to a customer and customer
 * configuration ID, with CommandId and Otp handed to RemoteCommand.
 */
using TalraTra.Client.Modules.Credentials;
using TalraTra.Client.Modules.Printers;

namespace TalraTra.Client.Modules.RemoteCommands.Commands;

public record SetPrinterCredentialsRemoteCommand(string CommandId, PrinterId Id, int CustomerId, int CustomerConfigurationId, CredentialsV2 CredentialsV2, CredentialsV3 CredentialsV3, string Otp) : RemoteCommand(CommandId, Otp);
