namespace TalraTra.Client.Modules.RemoteCommands.Commands;

/// <summary>
///     Remote command for pinging a URL or IP
/// </summary>
/// <param name="CommandId">The command's ID</param>
/// <param name="CustomerId">The customer ID</param>
/// <param name="IpAddress">The IP address to do the ping to</param>
public record SendPingRemoteCommand (
    string CommandId,
    int CustomerId,
    string IpAddress,
    string Otp
) : RemoteCommand(CommandId, Otp);
