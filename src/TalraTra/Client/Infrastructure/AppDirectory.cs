/*
 * Resolves, once and in a static constructor, the folders, file paths, service names and ssh
 * location the client uses, choosing them by operating system. Every path for settings, keys,
 * downloads, logs, firmware, backups and the database is built from AppDataPath, so that one
 * folder decides where they all live. CreateSecuritySettingsFile relies on these values and writes
 * a default security settings file only where none exists yet.
 */
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json;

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
    /// These are relative folder names, not full paths; callers combine them with another folder
    /// such as DownloadsFolder.
    /// </summary>
    public static readonly string DownloadsExtractRelativePath = "extract";
    public static readonly string ResourcesPath = "resources";
    public static readonly string SecuritySettingsFile;
    public static readonly string CommonSettingsFile;
    public static readonly string MonitorCommonSettingsFile;
    public static readonly string FirmwareFolderPath;
    public static readonly string BackupFolderPath;

    /// <summary>
    /// Set only on Windows; on Linux and macOS both service names stay empty.
    /// </summary>
    public static readonly string TalraTraClientServiceName;
    public static readonly string TalraTraMonitorServiceName;

    public static readonly string SshCommandPath;

    public const string ClientModuleName = "client";

    public const string MonitorModuleName = "monitor";

    public const string JamcModuleName = "jamc";

    public const string IdentityModuleName = "identity";

    public const string DbFileName = "syrivik.db";
    public static readonly string DbPathAndFileName;

    static AppDirectory()
    {
        // Every field starts empty, so a platform branch that skips a value leaves it empty rather
        // than null.
        ExecutionPath = string.Empty;
        AppDataPath = string.Empty;
        LogFolderPath = string.Empty;
        PrivateKeyFile = string.Empty;
        DownloadsFolder = string.Empty;
        GetOrWalkFolder = String.Empty;
        SecuritySettingsFile = string.Empty;
        CommonSettingsFile = string.Empty;
        MonitorCommonSettingsFile = string.Empty;
        FirmwareFolderPath = string.Empty;
        BackupFolderPath = string.Empty;
        TalraTraClientServiceName = string.Empty;
        TalraTraMonitorServiceName = string.Empty;
        SshCommandPath = string.Empty;
        DbPathAndFileName = string.Empty;

        // Location is empty for single-file apps; the app's base folder is taken then.
        ExecutionPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? Path.GetDirectoryName(AppContext.BaseDirectory)!;

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            TalraTraClientServiceName = "SyriVik.Dca.Client";
            TalraTraMonitorServiceName = "SyriVik.Dca.Monitor";
            SshCommandPath = @"C:\Windows\System32\OpenSSH\ssh.exe";

            // A non-empty ProgramDataFolder variable overrides the default location and is used as
            // given, without the two subfolders the else branch appends.
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ProgramDataFolder")))
            {
                AppDataPath = Environment.GetEnvironmentVariable("ProgramDataFolder")!;
            }
            else
            {
                AppDataPath = Path.Combine(Environment.GetEnvironmentVariable("ProgramData")!, "SyriVik",
                    "DcaConnector");
            }
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            SshCommandPath = "/usr/bin/ssh";
            // Linux and macOS use the same layout: the HOME directory followed by the same two
            // fixed subfolders.
            AppDataPath = Path.Combine(Environment.GetEnvironmentVariable("HOME")!, "SyriVik", "DcaConnector");
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            SshCommandPath = "/usr/bin/ssh";
            AppDataPath = Path.Combine(Environment.GetEnvironmentVariable("HOME")!, "SyriVik", "DcaConnector");
        }

        // On an unknown platform AppDataPath stays empty, and so do the paths below.
        if (!string.IsNullOrEmpty(AppDataPath))
        {
            // Only the data folder itself is created here; the downloads, walks, logs, firmware
            // and backup folders are just paths, and whoever writes to them must create them.
            Directory.CreateDirectory(AppDataPath);
            PrivateKeyFile = Path.Combine(AppDataPath, "privatekey.txt");
            SecuritySettingsFile = Path.Combine(AppDataPath, "appsettings.security.json");
            CommonSettingsFile = Path.Combine(AppDataPath, "appsettings.common.json");
            MonitorCommonSettingsFile = Path.Combine(AppDataPath, "appsettings.monitor.common.json");
            DownloadsFolder = Path.Combine(AppDataPath, "downloads");
            GetOrWalkFolder = Path.Combine(AppDataPath, "walks");
            LogFolderPath = Path.Combine(AppDataPath, "logs");
            FirmwareFolderPath = Path.Combine(AppDataPath, "firmware");
            BackupFolderPath = Path.Combine(AppDataPath, "backup");
            DbPathAndFileName = Path.Combine(AppDataPath, DbFileName);
        }
    }

    /// <summary>
    ///     Create file if not exists
    /// </summary>
    public static void CreateSecuritySettingsFile()
    {
        // An existing file is left untouched, so saved keys survive restarts; only a missing file
        // gets the defaults.
        if (!File.Exists(SecuritySettingsFile))
        {
            // Writes a Security section with Psk2fa, CryptKey and CryptIv all null, the same shape
            // that SecuritySettings binds from its Security section.
            File.WriteAllText(SecuritySettingsFile, JsonSerializer.Serialize(new
            {
                Security = new
                {
                    Psk2fa = (string?)null,
                    CryptKey = (string?)null,
                    CryptIv = (string?)null
                }
            }));
        }
    }
}
