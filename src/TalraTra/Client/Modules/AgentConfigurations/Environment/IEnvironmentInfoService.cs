/*
 * Runs environment commands: uploading environment info, recording binary versions and checking
 * endpoints.
 */
namespace TalraTra.Client.Modules.AgentConfigurations.Environment;

public interface IEnvironmentInfoService
{
    Task Execute(RetrieveAndUploadEnvironmentInfoCommand command, CancellationToken ct);
    Task Execute(UpsertBinaryVersionInfoCommand command, CancellationToken ct);
    Task Execute(CheckEndPointsCommand command, CancellationToken ct);
}
