/*
 * Runs commands and queries by passing a callback the generated DcaClient.
 */
using static TalraTra.Server.DTO.Protos.Dca;

namespace TalraTra.Client.Modules.GrpcClient;

public interface IDcaClientHandler : IDisposable
{
    Task Command(Func<DcaClient, Task> getResult);
    Task<T> Query<T>(Func<DcaClient, Task<T>> getResult);
}
