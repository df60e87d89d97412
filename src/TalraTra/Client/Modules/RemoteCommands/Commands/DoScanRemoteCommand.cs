/*
 * Remote command data asking for a scan of one customer configuration.
 */
namespace TalraTra.Client.Modules.RemoteCommands.Commands;

public record DoScanRemoteCommand(string CommandId, int CustomerId, int CustomerConfigurationId, string Otp)
    : RemoteCommand(CommandId, Otp);
