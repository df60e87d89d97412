/*
 * Carries JSON Zebra printer commands for one customer's printer.
 */
namespace TalraTra.Client.Modules.RemoteCommands.Commands;

public record DoZebraRemoteCommands(
    string CommandId, 
    int CustomerId, 
    int PrinterId, 
    string Otp,
    string OperationId,
    string JsonCommands
    ) : RemoteCommand(CommandId, Otp)
{
    /// <summary>
    /// Reports only whether Otp is non-empty, never its value, and leaves JsonCommands out.
    /// </summary>
    public override string ToString()
    {
        return $"CommandId={CommandId}, CustomerId={CustomerId}, PrinterId={PrinterId}, Otp={!string.IsNullOrEmpty(Otp)}, OperationId={OperationId}";
    }
}
