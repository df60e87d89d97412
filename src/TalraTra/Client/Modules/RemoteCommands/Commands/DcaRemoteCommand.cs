/*
 * Record holding a customer id, Command text and a DateRequest time; System is imported for
 * DateTime.
 */
using System;

namespace TalraTra.Client.Modules.RemoteCommands.Commands
{
    public record class DcaRemoteCommand(string CommandId, int CustomerId, string Command, DateTime DateRequest, string Otp) : RemoteCommand(CommandId, Otp);
}
