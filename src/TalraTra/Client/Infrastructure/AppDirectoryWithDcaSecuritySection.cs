/*
 * Resolves the agent's folder and file locations once, in the static constructor, from the running
 * platform and the environment. On Windows the data folder comes from the ProgramDataFolder
 * variable, or failing that from ProgramData plus SyriVik\DcaConnector. On Linux and macOS it is
 * HOME/SyriVik/DcaConnector. The data folder is created on disk, and every settings, key,
 * download, walk, log and firmware path is built under it. CreateSecuritySettingsFile relies on
 * SecuritySettingsFile already being set, so the constructor must have run first, which any access
 * to the class ensures.
 */
using System.Reflection;
using System.Runtime.InteropServices;

// ReSharper disable InconsistentNaming

namespace TalraTra.Client.Infrastructure;

public static class AppDirectory
{
    public static readonly string ExecutionPath;
    public static readonly string AppDataPath;
    public static readonly string LogFolderPath;

    public static readonly string PrivateKeyFile;
    public static readonly string DownloadsFolder;
    public static readonly string GetOrWalkFolder;
    /// <summary>
    /// Relative folder names that are never combined with AppDataPath here, so callers must join
    /// them to a base folder themselves.
    /// </summary>
    public static readonly string DownloadsExtractRelativePath = "extract";
    public static readonly string ResourcesPath = "resources";

    public static readonly string SecuritySettingsFile;
    public static readonly string CommonSettingsFile;
    public static readonly string MonitorCommonSettingsFile;
    public static readonly string FirmwareFolderPath;

    /// <summary>
    /// Stays empty on Linux and macOS, because only the Windows branch assigns the two service
    /// names.
    /// </summary>
    public static readonly string TalraTraClientServiceName = string.Empty;
    public static readonly string TalraTraMonitorServiceName = string.Empty;
    public static readonly string SshCommandPath = string.Empty;

    public const string ClientModuleName = "client";
    public const string MonitorModuleName = "monitor";
    public const string JamcModuleName = "jamc";
    public const string IdentityModuleName = "identity";

    static AppDirectory()
    {
        // Location is the file path of the assembly that contains this class, so ExecutionPath is
        // its folder and not the process working directory.
        ExecutionPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)!;

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            TalraTraClientServiceName = "SyriVik.Dca.Client";
            TalraTraMonitorServiceName = "SyriVik.Dca.Monitor";
            SshCommandPath = @"C:\Windows\System32\OpenSSH\ssh.exe";
            // The variable is read twice, once for the check and once for the value; an empty
            // value counts as unset and falls through to the ProgramData path.
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ProgramDataFolder")))
            {
                AppDataPath = Environment.GetEnvironmentVariable("ProgramDataFolder")!;
            }
            else
            {
                AppDataPath = Path.Combine(Environment.GetEnvironmentVariable("ProgramData"), "SyriVik",
                    "DcaConnector");
            }
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            SshCommandPath = "/usr/bin/ssh";
            AppDataPath = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "SyriVik", "DcaConnector");
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            SshCommandPath = "/usr/bin/ssh";
            AppDataPath = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "SyriVik", "DcaConnector");
        }

        // On any platform that matches none of the three branches, AppDataPath stays null and
        // every path derived below is left null.
        if (AppDataPath != null)
        {
            // CreateDirectory does nothing if the folder already exists, so running this on every
            // start is harmless.
            Directory.CreateDirectory(AppDataPath);

            PrivateKeyFile = Path.Combine(AppDataPath, "privatekey.txt");
            SecuritySettingsFile = Path.Combine(AppDataPath, "appsettings.security.json");
            CommonSettingsFile = Path.Combine(AppDataPath, "appsettings.common.json");
            MonitorCommonSettingsFile = Path.Combine(AppDataPath, "appsettings.monitor.common.json");
            DownloadsFolder = Path.Combine(AppDataPath, "downloads");
            GetOrWalkFolder = Path.Combine(AppDataPath, "walks");
            LogFolderPath = Path.Combine(AppDataPath, "logs");
            FirmwareFolderPath = Path.Combine(AppDataPath, "firmware");
        }
    }

    public static void CreateSecuritySettingsFile()
    {
        // An existing file is never overwritten, so stored secrets survive restarts.
        if (!File.Exists(SecuritySettingsFile))
        {
            // System.Text.Json keeps the property names as written and writes the three defaults
            // as nulls, giving {"DCASecurity":{"Psk2fa":null,"CryptKey":null,"CryptIv":null}}.
            File.WriteAllText(SecuritySettingsFile,
                System.Text.Json.JsonSerializer.Serialize(new
                {
                    DCASecurity = new
                    {
                        Psk2fa = default(string),
                        CryptKey = default(string),
                        CryptIv = default(string)
                    }
                }));
        }
    }
}
