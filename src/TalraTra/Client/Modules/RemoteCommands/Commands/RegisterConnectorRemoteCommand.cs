/*
 * Positional record for registering a connector; CommandId and Otp are passed to the RemoteCommand
 * base.
 */
namespace TalraTra.Client.Modules.RemoteCommands.Commands;

public record RegisterConnectorRemoteCommand(string CommandId, int CustomerId, string Otp) : RemoteCommand(CommandId, Otp);
