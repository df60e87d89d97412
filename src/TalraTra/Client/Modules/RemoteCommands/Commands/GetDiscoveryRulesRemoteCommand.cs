/*
 * Remote command asking for one customer's discovery rules, keyed by customer id.
 */
namespace TalraTra.Client.Modules.RemoteCommands.Commands;

public record GetDiscoveryRulesRemoteCommand(string CommandId, int CustomerId, string Otp)
    : RemoteCommand(CommandId, Otp);
