/*
 * Names the SGD settings for firmware download timeout, device reset, FTP, Telnet, print method,
 * sensor, print mode and relative darkness as constants of the shared partial ZbrCommandStrings
 * class.
 */
namespace TalraTra.Zebra.Definition
{
    public static partial class ZbrCommandStrings
    {
        public const string SGD_UploadFirmwareWithTimeout = "device.download_connection_timeout";
        public const string SGD_DoDeviceReset = "device.reset";
        public const string SGD_FtpEnable = "ip.ftp.enable";
        public const string SGD_TelnetEnable = "ip.telnet.enable";

        public const string SGD_PrintMethod = "ezpl.print_method";
        public const string SGD_SensorSelect = "device.sensor_select";
        public const string SGD_PrintMode = "media.printmode";
        public const string SGD_RelativeDarkness = "zpl.relative_darkness";
    }
}
