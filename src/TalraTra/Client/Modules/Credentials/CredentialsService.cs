using Microsoft.Extensions.DependencyInjection;
using TalraTra.Client.Modules.Credentials.Sqlite;

namespace TalraTra.Client.Modules.Credentials;

public class CredentialsService : ICredentialsService
{
    private readonly ICredentialsRepository repository;

    public CredentialsService(ICredentialsRepository repository)
    {
        this.repository = repository;
    }

    public Task<Credential> Get(CredentialId id) => repository.Get(id);
    public IAsyncEnumerable<Credential> GetByCustomerId(int customerId) => repository.GetByCustomerId(customerId);
    public Task Upsert(Credential credential) => repository.Upsert(credential);
    public Task<int> DeleteAllByCustomerId(int customerId) => repository.DeleteAllByCustomerId(customerId);
    public Task<int> DeleteById(CredentialId id) => repository.DeleteById(id);
    public Task<Credential[]> GetAllConfiguredCredentials() => repository.GetAllConfiguredCredentials();
}

public static class CredentialsContainerExtensions
{
    public static void AddCredentialsComponents(this IServiceCollection services)
    {
        services.AddSingleton<ICredentialsRepository, SqliteCredentialsRepository>();
        services.AddSingleton<ICredentialsService, CredentialsService>();
    }
}
