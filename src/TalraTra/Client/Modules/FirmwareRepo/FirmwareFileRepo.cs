/*
 * Keeps firmware archives on disk in one subfolder per brand and returns their payload as
 * in-memory streams. GetPath checks the brand, the file name and the extension before building a
 * path, and Exists and GetStream both go through it. GetStream returns null for a missing file,
 * otherwise it unpacks the single matching entry through GetZipStream. GetAll lists brand
 * subfolders and keeps files by extension only.
 */
using System.IO.Compression;
using TalraTra.Client.Infrastructure;

namespace TalraTra.Client.Modules.FirmwareRepo;

public class FirmwareFileRepo : IFirmwareRepo {
    private static readonly HashSet<string> AllowedExtensions = new HashSet<string>() { ".zip" };

    private static string FirmwarePath => AppDirectory.FirmwareFolderPath;

    private static string GetPath(FirmwareFile firmwareFile) {
        return GetPath(firmwareFile.Brand, firmwareFile.Filename);
    }

    public static string GetPath(string brand, string filename) {
        // Rejecting separators and a leading dot keeps the file inside its brand folder, so
        // "../x.zip" throws here.
        if (filename.Contains('/') || filename.Contains('\\') || filename.StartsWith('.') ) {
            throw new NotSupportedException("Invalid file name");
        }

        // Any dot is refused, which also rules out "." and "..".
        if (brand.Contains('/') || brand.Contains('\\') || brand.Contains('.')) {
            throw new NotSupportedException("Invalid brand name");
        }
        
        // The extension is lowercased first, so "FW.ZIP" passes, and a name without an extension
        // yields "" and is rejected.
        if (!AllowedExtensions.Contains(Path.GetExtension(filename).ToLower())) {
            throw new NotSupportedException("File extension " + Path.GetExtension(filename) + " is not supported");
        }
        
        return Path.Combine(FirmwarePath, brand, filename);
    }

    public async Task<bool> Exists(FirmwareFile firmwareFile, CancellationToken ct) {
        // GetPath throws on an invalid name rather than returning false, and ct is not used.
        return await Task.FromResult(File.Exists(GetPath(firmwareFile)));
    }

    /// <summary>
    /// Opens the archive read-only with shared read and requires exactly one entry ending with the
    /// expected extension. Zero or several matches throw. The entry is copied into memory, so the
    /// archive and its file are closed when this returns or throws.
    /// </summary>
    private static async Task<Stream> GetZipStream(string path, string expectedFileExtension, CancellationToken ct) {
        using var zipFile = new ZipArchive(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read), ZipArchiveMode.Read);
        // Matching is on the entry's file name only, so entries in nested folders inside the
        // archive count too.
        var firmwareFiles = zipFile.Entries.Where(p => p.Name.EndsWith(expectedFileExtension)).ToList();
        
        if (firmwareFiles.Count == 0) {
            throw new InvalidOperationException("The zip files has no " + expectedFileExtension + " files");
        }
        if (firmwareFiles.Count > 1) {
            throw new InvalidOperationException("The zip files has more than one " + expectedFileExtension + " file");
        }
        
        var firmware = new MemoryStream();
        await using (var entry = firmwareFiles.First().Open()) {
            await entry.CopyToAsync(firmware, ct);
        }
        // Rewinding lets the caller read the payload from its start.
        firmware.Position = 0;
        return firmware;
    }

    public async Task<Stream?> GetStream(FirmwareFile firmwareFile, string expectedFileExtension, CancellationToken ct) {
        if (!await Exists(firmwareFile, ct)) {
            return null;
        }
        
        var path = GetPath(firmwareFile);

        // GetPath already limits paths to AllowedExtensions, so every path that reaches here takes
        // the ".zip" arm.
        return Path.GetExtension(path).ToLower() switch {
            ".zip" => await GetZipStream(path, expectedFileExtension, ct),
            _ => throw new NotSupportedException("File extensions " + Path.GetExtension(path) + " is not supported"),
        };
    }

    public Task<IEnumerable<FirmwareFile>> GetAll(CancellationToken ct) {
        // Enumeration is lazy, so the folders are read only when the caller iterates. Files placed
        // directly in FirmwarePath are skipped, and each brand is its folder's name.
        return Task.FromResult(Directory.EnumerateDirectories(FirmwarePath).SelectMany(d => {
                return Directory.EnumerateFiles(d)
                    .Where(f => AllowedExtensions.Contains(Path.GetExtension(f).ToLower()))
                    .Select(f => new FirmwareFile(new DirectoryInfo(d).Name, Path.GetFileName(f)));
            })
        );
    }
}
