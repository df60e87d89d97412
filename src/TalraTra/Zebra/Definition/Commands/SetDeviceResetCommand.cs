/*
 * Resets the printer over SGD and confirms the reboot by comparing uptimes. Send reads
 * device.uptime and keeps it. Only if that read and parse succeed does it write an empty value to
 * device.reset. Validate reads the uptime again and succeeds only when it is now smaller. Send
 * must run before Validate on the same instance, because Validate compares against the uptime that
 * Send stored.
 */
using System;
using System.Text.RegularExpressions;
namespace TalraTra.Zebra.Definition.Commands
{
    using Definition;

    public class SetDeviceResetCommand : ZbrCommandBase
    {
        /// <summary>
        /// Uptime read just before the reset. It stays zero until Send parses one, and a parsed
        /// uptime is never below zero.
        /// </summary>
        TimeSpan lastUptime;

        public SetDeviceResetCommand(TimeSpan timeToWaitForReboot) : base("SetDeviceReset", ZbrCommandType.SGD)
        {
            ReconnectAfter = timeToWaitForReboot;
        }
        public override async Task<bool> Send(ZebraComms stream, TimeSpan timeout, CancellationToken ct)
        {
            var uptimeZbrSetting = new ZbrSettingBase("device.uptime", ZbrCommandType.SGD);
            //get uptime
            if(await stream.SendZebraGetSetting(uptimeZbrSetting, ct))
            {
                var result = await stream.ReadZebraSetting(uptimeZbrSetting, ct);
                if(result.Found && TryParseUptimeString(result.Value, out lastUptime))
                {
                    var resetSetting = new ZbrSettingToSet("device.reset", ZbrCommandType.SGD, "");
                    return await stream.SendZebraSetSetting(resetSetting, ct);
                }
            }
            return false;
        }

        /// <summary>
        /// Keeps only digits and dots, then parses exactly eight digits as days, hours, minutes and
        /// seconds; for example "00:01:02:03" becomes "00010203", which is one hour, two minutes
        /// and three seconds.
        /// </summary>
        private bool TryParseUptimeString(string uptime, out TimeSpan ts)
        {
            uptime = Regex.Replace(uptime, "[^.0-9]", "");
            return TimeSpan.TryParseExact(uptime, "ddhhmmss", null, out ts);
        }

        public override async Task<ZbrCommandResult> Validate(ZebraComms stream, TimeSpan timeout, CancellationToken ct)
        {
            var uptimeZbrSetting = new ZbrSettingBase("device.uptime", ZbrCommandType.SGD);
            //get uptime
            if (await stream.SendZebraGetSetting(uptimeZbrSetting, ct))
            {
                var result = await stream.ReadZebraSetting(uptimeZbrSetting, ct);
                TimeSpan newTime;
                if (result.Found && TryParseUptimeString(result.Value, out newTime) && newTime < lastUptime)
                {
                    return ZbrCommandResult.FromSingle(this, ZbrResultState.Succeeded());
                }
            }
            return ZbrCommandResult.FromSingle(this, ZbrResultState.FailedValidation());
        }
    }
}
