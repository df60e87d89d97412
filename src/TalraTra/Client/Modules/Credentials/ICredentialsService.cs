/*
 * Credential access for callers; it has the same members as the repository.
 */
namespace TalraTra.Client.Modules.Credentials;

public interface ICredentialsService
{
    Task<Credential> Get(CredentialId id);
    IAsyncEnumerable<Credential> GetByCustomerId(int customerId);
    Task Upsert(Credential credential);
    Task<int> DeleteAllByCustomerId(int customerId);
    Task<int> DeleteById(CredentialId id);
    Task<Credential[]> GetAllConfiguredCredentials();
}
