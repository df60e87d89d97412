/*
 * Uploads a firmware image, then checks that the printer reports the expected version. The
 * constructor turns the firmware description into three things: an SGD set of
 * device.download_connection_timeout, a reconnect delay and an expected version. The caller must
 * assign FirmwareStream before calling Send. Send writes the timeout setting and then copies the
 * image to the printer. Validate reads device.host_identification and compares the version it
 * reports.
 */
using TalraTra.Zebra.Definition.Settings;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace TalraTra.Zebra.Definition.Commands
{
    public class UploadFirmwareCommand : SetSGDCommand
    {
        public string FirmwareFilename { get; private set; }
        /// <summary>
        /// Can be set from outside but not read. Send disposes the stream, so each Send needs a
        /// fresh one.
        /// </summary>
        public Stream FirmwareStream { private get; set; }
        public string ExpectedVersion { get; }

        public readonly TimeSpan UploadTimeout;
        /// <summary>
        /// UploadTimeout and WaitForReboot are in seconds; for example an UploadTimeout of 300
        /// sends "300" as the setting value and gives the copy a five-minute limit.
        /// </summary>
        public UploadFirmwareCommand(ZbrUploadFirmware firmware) : base(new("device.download_connection_timeout", ZbrCommandType.SGD, firmware.UploadTimeout.ToString()))
        {
            FirmwareFilename = firmware.Filename;
            ReconnectAfter = TimeSpan.FromSeconds(firmware.WaitForReboot);
            ExpectedVersion = firmware.NewVersion;
            UploadTimeout = TimeSpan.FromSeconds(firmware.UploadTimeout);
        }
        public override async Task<bool> Send(ZebraComms stream, TimeSpan timeout, CancellationToken ct)
        {
            // Checked before anything is sent, so a missing stream leaves the printer untouched.
            if (FirmwareStream == null)
            {
                throw new InvalidOperationException("FirmwareStream has not been set");
            }
            using (var fs = FirmwareStream)
            {
                // The timeout setting is written before the image copy starts, and only the result
                // of the copy is returned.
                await base.Send(stream, timeout, ct);

                return await stream.CopyFromAsync(fs, UploadTimeout, ct);
            }
        }

        private async Task<string?> GetFirmwareVersion(ZebraComms stream, CancellationToken ct)
        {
            var hostIdentificationSetting = new ZbrSettingBase("device.host_identification", ZbrCommandType.SGD);
            if (await stream.SendZebraGetSetting(hostIdentificationSetting, ct))
            {
                var settingValue = await stream.ReadZebraSetting(hostIdentificationSetting, ct);
                if (settingValue.Found && DeviceHostIdentification.TryParse(settingValue.Value, out var identification))
                {
                    return identification.Version;
                }
            }
            return null;
        }

        public override async Task<ZbrCommandResult> Validate(ZebraComms stream, TimeSpan timeout, CancellationToken ct)
        {
            var hostIdentificationSetting = new ZbrSettingBase("device.host_identification", ZbrCommandType.SGD);
            // Stays null when the send or read fails, when the setting is not found or when
            // parsing fails; each of these ends as a validation error.
            string? newVersion = null;
            if (await stream.SendZebraGetSetting(hostIdentificationSetting, ct))
            {
                var settingValue = await stream.ReadZebraSetting(hostIdentificationSetting, ct);
                if (settingValue.Found &&
                    DeviceHostIdentification.TryParse(settingValue.Value, out var identification))
                {
                    newVersion = identification.Version;
                }
            }
            if (newVersion == null)
            {
                return ZbrCommandResult.FromSingle(this, ZbrResultState.FailedValidationError("Could not get new firmware version"));
            }
            // Exact, case-sensitive string comparison, so "1.2" and "1.2.0" count as different
            // versions.
            if (!newVersion.Equals(ExpectedVersion))
            {
                return ZbrCommandResult.FromSingle(this, ZbrResultState.FailedValidationError($"After update, the new version {newVersion} does not match the expected version {ExpectedVersion}"));
            }
            return ZbrCommandResult.FromSingle(this, ZbrResultState.Succeeded());
        }
    }
}
