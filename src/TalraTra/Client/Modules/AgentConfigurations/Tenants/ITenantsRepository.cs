/*
 * Storage for tenants keyed by TenantId, supporting upsert and delete.
 */
namespace TalraTra.Client.Modules.AgentConfigurations.Tenants;

public interface ITenantsRepository
{
    Task<Tenant> Get(TenantId id);
    Task<Tenant[]> GetAll();
    Task Upsert(Tenant tenant);
    Task Delete(TenantId tenantId);
}
