/*
 * File helpers for downloaded packages: they build versioned and platform-prefixed JSON file
 * names, unpack a zip into a newly emptied folder and delete a folder tree.
 */
using System.IO.Compression;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace TalraTra.Security;

public static class FileSystemHelpers
{
    public static string GetJsonFileNameToDownload(string extractPath, string fileName)
    {
        var file = new FileInfo(Path.Combine(extractPath, fileName));
        var myFileVersionInfo = FileVersionInfo.GetVersionInfo(file.FullName);
        var version = $"{myFileVersionInfo.FileMajorPart}.{myFileVersionInfo.FileMinorPart}.{myFileVersionInfo.FileBuildPart}";
        return file.Name + "_" + version + ".json";
    }

    public static string GetJsonFilePrefix(OSPlatform osPlatform, Architecture architecture, bool Is64BitOperatingSystem)
    {
        if (osPlatform == OSPlatform.Windows)
        {
            return string.Empty;
        }

        // On Linux Arm64 the label follows the OS bitness, so a 32-bit OS reports Arm instead of
        // Arm64.
        if (osPlatform == OSPlatform.Linux && architecture == Architecture.Arm64)
        {
            var archi = "Arm64";
            if (!Is64BitOperatingSystem)
            {
                archi = "Arm";
            }

            return $"{osPlatform}_{archi}_";
        }

        if (osPlatform == OSPlatform.OSX && architecture == Architecture.Arm64)
        {
            // macOS on Arm64 is labelled X64.
            var archi = "X64";
            return $"{osPlatform}_{archi}_";
        }

        // Other combinations use the platform and architecture names, e.g. Linux on X64 ends in
        // _X64_.
        return $"{osPlatform}_{architecture}_";
    }
    public static bool UnzipFile(string ZipFilePath, string ExtractPath)
    {
        try
        {
            // An existing folder is emptied and removed first, so no files from an earlier
            // extraction remain.
            if (Directory.Exists(ExtractPath))
            {
                DeleteDirectory(ExtractPath);
            }
            if (!Directory.Exists(ExtractPath))
            {
                Directory.CreateDirectory(ExtractPath);
            }
            //Extract - Zip
            ZipFile.ExtractToDirectory(ZipFilePath, ExtractPath, true);
            return true;
        }
        catch (Exception)
        {
        }
        // Every exception from deleting, creating or extracting is swallowed and reported only as
        // false.
        return false;
    }

    public static void DeleteDirectory(string targetDir)
    {
        var files = Directory.GetFiles(targetDir);
        var dirs = Directory.GetDirectories(targetDir);

        foreach (var file in files)
        {
            // Clearing attributes lets read-only files be deleted.
            File.SetAttributes(file, FileAttributes.Normal);
            File.Delete(file);
        }

        foreach (var dir in dirs)
        {
            DeleteDirectory(dir);
        }

        // Files and subfolders are gone by now, so a non-recursive delete is enough.
        Directory.Delete(targetDir, false);
    }
}
