/*
 * Persists OidRegistry records by id; Delete and DeleteAll return an int, and no method takes a
 * CancellationToken.
 */
using System.Threading.Tasks;

namespace TalraTra.Client.Modules.OidRegistries;

public interface IOidRegistriesRepository
{
    Task<OidRegistry> Get(OidRegistryId id);
    Task Upsert(OidRegistry registry);
    Task<int> Delete(OidRegistryId id);
    Task<int> DeleteAll();
}
