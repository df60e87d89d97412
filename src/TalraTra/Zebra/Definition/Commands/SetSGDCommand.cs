/*
 * Wraps one SGD setting as a command: Send hands the stored setting to the comms object to write,
 * and Validate asks it to check that same setting, wrapping the single outcome as this command's
 * result.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TalraTra.Zebra.Definition.Commands
{
    /// <summary>
    /// Sends one SGD setting, then validates by reading it back from the printer.
    /// </summary>
    public class SetSGDCommand : ZbrCommandBase
    {
        protected readonly ZbrSettingToSet Setting;

        /// <summary>
        /// The setting's name also serves as the command name, and the type is always SGD.
        /// </summary>
        public SetSGDCommand(ZbrSettingToSet setting) : base(setting.Name, ZbrCommandType.SGD)
        {
            Setting = setting;
        }

        public override async Task<bool> Send(ZebraComms stream, TimeSpan timeout, CancellationToken ct)
        {
            return await stream.SendZebraSetSetting(Setting, ct);
        }

        public override async Task<ZbrCommandResult> Validate(ZebraComms stream, TimeSpan timeout, CancellationToken ct)
        {
            return ZbrCommandResult.FromSingle(this, await stream.ValidateZebraSetting(Setting, ct));
        }
    }
}
