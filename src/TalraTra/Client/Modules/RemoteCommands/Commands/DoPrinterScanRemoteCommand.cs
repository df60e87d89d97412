/*
 * Record adding DeviceId and ScanFunction; Otp comes before ScanFunction, so positional
 * construction must keep that order.
 */
namespace TalraTra.Client.Modules.RemoteCommands.Commands
{
    public record class DoPrinterScanRemoteCommand(string CommandId, int CustomerId, int CustomerConfigurationId, int DeviceId, string Otp, string ScanFunction) : RemoteCommand(CommandId, Otp);
}
