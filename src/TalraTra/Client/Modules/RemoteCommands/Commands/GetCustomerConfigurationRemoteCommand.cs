/*
 * Remote command asking for one customer's configuration, keyed by customer id.
 */
namespace TalraTra.Client.Modules.RemoteCommands.Commands;

public record GetCustomerConfigurationRemoteCommand(string CommandId, int CustomerId, string Otp)
    : RemoteCommand(CommandId, Otp);
