/*
 * Positional record for sending the environment; CommandId and Otp pass to RemoteCommand, and
 * CustomerId stays here.
 */
namespace TalraTra.Client.Modules.RemoteCommands.Commands;

public record SendEnviromentRemoteCommand(string CommandId, int CustomerId, string Otp) : RemoteCommand(CommandId, Otp);
