/*
 * Contract for reading a set of settings from, or running a set of commands on, a printer at a
 * network endpoint.
 */
namespace TalraTra.Zebra.Definition
{
    using System.Net;
    using TalraTra.Zebra.Definition;

    public interface IZbrClient
    {
        Task<ZbrGetSettingsResult> GetSettings(IPEndPoint endPoint, HashSet<ZbrSettingBase> settings, TimeSpan timeout, CancellationToken ct);
        Task<ZbrCommandsResult> DoCommands(IPEndPoint endPoint, HashSet<ZbrCommandBase> commands, TimeSpan timeout, CancellationToken ct);
    }
}
