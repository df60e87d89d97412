namespace TalraTra.Client.Modules.FirmwareRepo;

/**
 * Represents a firmware file.
 * Contains:
 * - Brand name: in which subfolder this file is placed
 * - Filename: name of the file
 */
public record FirmwareFile(string Brand, string Filename);
