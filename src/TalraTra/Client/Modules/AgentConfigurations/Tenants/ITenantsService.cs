/*
 * Tenant access with cancellation tokens, plus the tenant activation command.
 */
namespace TalraTra.Client.Modules.AgentConfigurations.Tenants;

public interface ITenantsService
{
    Task<Tenant> Get(TenantId id, CancellationToken ct);
    Task Upsert(Tenant tenant, CancellationToken ct);
    Task<Tenant[]> GetAll(CancellationToken ct);
    Task Execute(ActivateTenantsCommand command, CancellationToken ct);
}
