namespace TalraTra.Client.Modules.RemoteCommands.Commands;

/// <summary>
///     Remote command for sending logs
/// </summary>
/// <param name="CommandId">The command's ID</param>
/// <param name="CustomerId">The customer ID</param>
/// <param name="SendFullLogs">Whether the logs should be full</param>
/// <param name="UseStream">Whether to use streaming</param>
public record SendLogRemoteCommand (
    string CommandId,
    int CustomerId,
    bool SendFullLogs,
    bool UseStream,
    string Otp
) : RemoteCommand(CommandId, Otp);
