/*
 * Remote request to change the log level, held as a string.
 */
namespace TalraTra.Client.Modules.RemoteCommands.Commands;

public record SetLogLevelRemoteCommand(
    string CommandId,
    string LogLevel,
    string Otp) : RemoteCommand(CommandId, Otp);
