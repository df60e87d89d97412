/*
 * Checks for, opens and lists firmware files, with cancellation.
 */
namespace TalraTra.Client.Modules.FirmwareRepo;

public interface IFirmwareRepo
{
    Task<bool> Exists(FirmwareFile firmwareFile, CancellationToken ct);
    /// <summary>
    /// The caller supplies the file extension it expects the firmware file to have.
    /// </summary>
    Task<Stream> GetStream(FirmwareFile firmwareFile, string expectedFileExtension, CancellationToken ct);
    Task<IEnumerable<FirmwareFile>> GetAll(CancellationToken ct);
}
