/*
 * Keeps tenants in a dictionary keyed by the Guid inside the tenant id; as a singleton, its
 * contents last only for the lifetime of the process. Get returns null for an unknown id, Delete
 * of an unknown id does nothing, Upsert replaces any tenant with the same id, and GetAll returns a
 * new array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalraTra.Client.Modules.AgentConfigurations.Tenants
{
    public class InMemoryTenantsRepository : ITenantsRepository
    {
        private readonly Dictionary<Guid, Tenant> tenants = new();

        public Task Delete(TenantId tenantId)
        {
            tenants.Remove(tenantId.Value);
            return Task.CompletedTask;
        }

        public Task<Tenant> Get(TenantId id)
        {
            if (!tenants.ContainsKey(id.Value))
            {
                return Task.FromResult<Tenant>(null);
            }

            return Task.FromResult(tenants[id.Value]);
        }

        public Task<Tenant[]> GetAll()
        {
            return Task.FromResult(tenants.Values.ToArray());
        }

        public Task Upsert(Tenant tenant)
        {
            var id = tenant.Id.Value;
            tenants[id] = tenant;
            return Task.CompletedTask;
        }
    }
}
