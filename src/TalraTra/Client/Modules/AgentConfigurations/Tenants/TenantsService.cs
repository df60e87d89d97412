using Microsoft.Extensions.Logging;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules;

namespace TalraTra.Client.Modules.AgentConfigurations.Tenants;

/// <summary>
/// One tenant for each stored configuration of a registered or staged customer.
/// </summary>
public class TenantsService : ITenantsService
{
    private readonly ITenantsRepository repository;
    private readonly ICustomersService customersService;
    private readonly ICustomerConfigurationsService customerConfigurationsService;
    private readonly ILogger<TenantsService> logger;

    public TenantsService(ITenantsRepository repository, ICustomersService customersService,
        ICustomerConfigurationsService customerConfigurationsService, ILogger<TenantsService> logger)
    {
        this.repository = repository;
        this.customersService = customersService;
        this.customerConfigurationsService = customerConfigurationsService;
        this.logger = logger;
    }

    public Task<Tenant> Get(TenantId id, CancellationToken ct) => repository.Get(id);

    public Task Upsert(Tenant tenant, CancellationToken ct) => repository.Upsert(tenant);

    public Task<Tenant[]> GetAll(CancellationToken ct) => repository.GetAll();

    /// <summary>
    /// A tenant's id follows from its configuration's id, so the commands buffered for it stay valid
    /// across activations and restarts; tenants whose configuration is gone are removed.
    /// </summary>
    public async Task Execute(ActivateTenantsCommand command, CancellationToken ct)
    {
        var customers = (await customersService.GetAllRegisteredAndStaged(ct)).Select(x => x.Id.Value).ToHashSet();
        var configurations = (await customerConfigurationsService.GetAll(ct)).Where(x => customers.Contains(x.CustomerId)).ToArray();
        var tenants = await repository.GetAll();

        foreach (var tenant in tenants.Where(t => configurations.All(c => c.Id != t.CustomerConfigurationId)))
        {
            await repository.Delete(tenant.Id);
        }

        foreach (var configuration in configurations)
        {
            var id = new TenantId(new Guid(configuration.Id.Value, 0, 0, new byte[8]));
            await repository.Upsert(new Tenant(id, configuration.CustomerId, configuration.Id,
                new DiscoveryRulesConfigurationId(configuration.CustomerId)));
        }

        logger.LogInformation("{Count} tenants active", configurations.Length);
    }
}
