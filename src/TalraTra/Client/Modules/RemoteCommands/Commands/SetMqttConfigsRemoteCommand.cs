/*
 * Carries only the CommandId and Otp, which it passes to the RemoteCommand base record.
 */
namespace TalraTra.Client.Modules.RemoteCommands.Commands;

public record SetMqttConfigsRemoteCommand(string CommandId, string Otp) : RemoteCommand(CommandId, Otp);
