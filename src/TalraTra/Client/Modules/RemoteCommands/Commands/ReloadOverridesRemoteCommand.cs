/*
 * Positional record for reloading overrides; only CommandId and Otp reach the RemoteCommand base
 * constructor.
 */
namespace TalraTra.Client.Modules.RemoteCommands.Commands;

public record ReloadOverridesRemoteCommand(string CommandId, int CustomerId, string Otp) : RemoteCommand(CommandId, Otp);
