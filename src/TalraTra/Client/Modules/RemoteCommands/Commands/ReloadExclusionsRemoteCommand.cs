/*
 * Positional record for reloading exclusions; CommandId and Otp are passed up, and CustomerId
 * stays here.
 */
namespace TalraTra.Client.Modules.RemoteCommands.Commands;

public record ReloadExclusionsRemoteCommand(string CommandId, int CustomerId, string Otp) : RemoteCommand(CommandId, Otp);
