/*
 * Storage for credentials, streamed per customer and deleted by id or by customer.
 */
namespace TalraTra.Client.Modules.Credentials;

public interface ICredentialsRepository
{
    Task<Credential> Get(CredentialId id);
    /// <summary>
    /// Returns an async stream, so callers consume it with await foreach.
    /// </summary>
    IAsyncEnumerable<Credential> GetByCustomerId(int customerId);
    Task Upsert(Credential credential);
    Task<int> DeleteAllByCustomerId(int customerId);
    Task<int> DeleteById(CredentialId id);
    Task<Credential[]> GetAllConfiguredCredentials();
}
