/*
 * Carries a customer's command text and request time, passing CommandId and Otp to the
 * RemoteCommand base record.
 */
namespace TalraTra.Client.Modules.RemoteCommands.Commands;

public record UpRemoteCommand(string CommandId, int CustomerId, string Command, DateTime DateRequest, string Otp) : RemoteCommand(CommandId, Otp);
