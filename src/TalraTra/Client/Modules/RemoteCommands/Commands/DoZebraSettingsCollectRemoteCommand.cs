/*
 * Remote command naming which settings to collect from one device under a customer configuration.
 */
using System.Collections.Generic;

namespace TalraTra.Client.Modules.RemoteCommands.Commands;

public record DoZebraSettingsCollectRemoteCommand(string CommandId, int CustomerId, int CustomerConfigurationId, int DeviceId, string Otp, IEnumerable<string> SettingsToCollect) : RemoteCommand(CommandId, Otp);
