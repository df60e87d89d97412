using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using TalraTra.Client.Infrastructure;

namespace TalraTra.Client.Modules.Jamc;

/// <summary>
/// The JAMC connector as the agent keeps it: its package extracted under
/// downloads/jamc/extract (where the monitor installs it from), its registration in jamc.json of the
/// data folder.
/// </summary>
public class JamcService : IJamcService
{
    private static string PackageFolder => Path.Combine(AppDirectory.DownloadsFolder, AppDirectory.JamcModuleName, AppDirectory.DownloadsExtractRelativePath);

    private static string RegistrationFile => Path.Combine(AppDirectory.AppDataPath, AppDirectory.JamcModuleName + ".json");

    public Task<ConnectorState> CheckStatus() => Task.FromResult(
        !Directory.Exists(PackageFolder) ? ConnectorState.NotInstalled
        : File.Exists(RegistrationFile) ? ConnectorState.Registered
        : ConnectorState.Installed);

    /// <summary>
    /// Throws when the package is not in place.
    /// </summary>
    public async Task<JamcConnector> RegisterJamc(string regKey)
    {
        if (await CheckStatus() == ConnectorState.NotInstalled)
        {
            throw new InvalidOperationException("The Jamc connector is not installed");
        }

        var connector = new JamcConnector(regKey, DateTime.UtcNow);
        await File.WriteAllTextAsync(RegistrationFile, JsonSerializer.Serialize(connector));
        return connector;
    }
}
