/*
 * Sends a batch of SGD settings in one call and validates them together through the stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TalraTra.Zebra.Definition.Commands
{
    public class SetSGDCommands : ZbrCommandBase
    {
        /// <summary>
        /// Holds the caller's list itself, not a copy, so later changes to that list change what is
        /// sent and validated.
        /// </summary>
        protected readonly List<ZbrSettingToSet> Settings;

        public SetSGDCommands(List<ZbrSettingToSet> settings) : base("SetSettings", ZbrCommandType.SGD)
        {
            // Rejects the whole batch if any setting is not SGD; an empty list passes.
            if (settings.Any(b => b.CommandType != ZbrCommandType.SGD))
            {
                throw new ArgumentException("All settings must be SGD", nameof(settings));
            }
            Settings = settings;
        }
        public override async Task<bool> Send(ZebraComms stream, TimeSpan timeout, CancellationToken ct)
        {
            return await stream.SendZebraSetSettings(Settings, ct);
        }

        public override async Task<ZbrCommandResult> Validate(ZebraComms stream, TimeSpan timeout, CancellationToken ct)
        {
            return new ZbrCommandResult(await stream.ValidateZebraSettings(Settings, ct));
        }
    }
}
