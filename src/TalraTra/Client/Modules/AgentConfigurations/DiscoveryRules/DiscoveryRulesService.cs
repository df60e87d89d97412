using Microsoft.Extensions.Logging;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.GrpcClient;

namespace TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules;

public class DiscoveryRulesService : IDiscoveryRulesService
{
    private readonly IDiscoveryRulesRepository repository;
    private readonly IGrpcProxy proxy;

    public DiscoveryRulesService(IDiscoveryRulesRepository repository, IGrpcProxy proxy)
    {
        this.repository = repository;
        this.proxy = proxy;
    }

    public Task<DiscoveryRulesConfiguration[]> GetAll() => repository.GetAll();
    public Task<CustomerExclusion[]> GetExclusions(int customerId) => repository.GetExclusions(customerId);
    public Task<CustomerOverride[]> GetOverrides(int customerId) => repository.GetOverrides(customerId);
    public Task DeleteAllByCustomerId(int customerId) => repository.DeleteAll(customerId);
    public Task DeleteAllExclusionsByCustomerId(int customerId) => repository.DeleteAllExclusions(customerId);
    public Task DeleteAllOverridesByCustomerId(int customerId) => repository.DeleteAllOverrides(customerId);
    public Task<DiscoveryRulesConfiguration> Get(DiscoveryRulesConfigurationId id) => repository.Get(id);

    public async Task Execute(RetrieveAndUpsertDiscoveryRulesCommand command)
    {
        var rules = await proxy.GetDiscoveryRules(command.Customer, CancellationToken.None);
        await repository.DeleteAll(command.Customer.Id.Value);
        await repository.Insert(rules);
    }

    public async Task Execute(RetrieveAndUpsertOverridesCommand command)
    {
        var overrides = await proxy.GetOverrides(command.Customer, CancellationToken.None);
        await repository.DeleteAllOverrides(command.Customer.Id.Value);
        await repository.InsertOverrides(overrides, command.Customer.Id.Value);
    }

    public async Task Execute(RetrieveAndUpsertExclusionsCommand command)
    {
        var exclusions = await proxy.GetExclusions(command.Customer, CancellationToken.None);
        await repository.DeleteAllExclusions(command.Customer.Id.Value);
        await repository.InsertExclusions(exclusions, command.Customer.Id.Value);
    }
}

/// <summary>
/// Fetches and stores each customer's discovery rules, exclusions and overrides when the agent
/// activates.
/// </summary>
public class DiscoveryRulesAgentInitializer : IAgentInitializer
{
    private readonly IDiscoveryRulesService service;
    private readonly ILogger<DiscoveryRulesAgentInitializer> logger;

    public DiscoveryRulesAgentInitializer(IDiscoveryRulesService service, ILogger<DiscoveryRulesAgentInitializer> logger)
    {
        this.service = service;
        this.logger = logger;
    }

    /// <summary>
    /// When the backend cannot be reached the stored rules stay in use.
    /// </summary>
    public async Task Initialize(CustomerInfo customer, CancellationToken ct)
    {
        try
        {
            await service.Execute(new RetrieveAndUpsertDiscoveryRulesCommand(customer));
            await service.Execute(new RetrieveAndUpsertExclusionsCommand(customer));
            await service.Execute(new RetrieveAndUpsertOverridesCommand(customer));
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            logger.LogError(e, "Discovery rules of customer {CustomerId} not updated", customer.Id.Value);
        }
    }
}
