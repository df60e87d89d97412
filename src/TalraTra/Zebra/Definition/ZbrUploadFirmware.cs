
/*
 * Describes a firmware upload command: the file name, the expected new version, and two timing
 * values that are raised to at least 120 when set.
 */
namespace TalraTra.Zebra.Definition;

[Command("ZbrUploadFirmware")]
public record ZbrUploadFirmware
{
    private int uploadTimeout;
    private int waitForReboot;

    public ZbrUploadFirmware(string Filename,
                             int UploadTimeout,
                             string NewVersion,
                             int WaitForReboot)
    {
        this.Filename = Filename;
        this.UploadTimeout = UploadTimeout;
        this.NewVersion = NewVersion;
        this.WaitForReboot = WaitForReboot;
    }

    public string Filename { get; init; }

    public int UploadTimeout
    {
        get => uploadTimeout;
        // Values below 120 become 120, so 30 turns into 120 while 300 stays 300. The constructor
        // and with-expressions both go through this accessor.
        init => uploadTimeout = value < 120 ? 120 : value;
    }

    public string NewVersion { get; init; }

    public int WaitForReboot
    {
        get => waitForReboot;
        init => waitForReboot = value < 120 ? 120 : value;
    }
}
