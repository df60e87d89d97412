using Microsoft.Extensions.Logging;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.GrpcClient;

namespace TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;

public class CustomerConfigurationsService : ICustomerConfigurationsService
{
    private readonly ICustomerConfigurationsRepository repository;
    private readonly IGrpcProxy proxy;
    private readonly ILogger<CustomerConfigurationsService> logger;

    public CustomerConfigurationsService(ICustomerConfigurationsRepository repository, IGrpcProxy proxy,
        ILogger<CustomerConfigurationsService> logger)
    {
        this.repository = repository;
        this.proxy = proxy;
        this.logger = logger;
    }

    public Task<CustomerConfiguration> Get(CustomerConfigurationId id, CancellationToken ct) => repository.Get(id);

    public Task<CustomerConfiguration[]> GetAll(CancellationToken ct) => repository.GetAll();

    /// <summary>
    /// Replaces the customer's stored configurations with the backend's.
    /// </summary>
    public async Task Execute(RetrieveAndUpsertCustomerConfigurationsCommand command, CancellationToken ct)
    {
        var configurations = await proxy.GetCustomerConfigurations(command.Customer, ct);
        await repository.DeleteAll(command.Customer.Id.Value);
        foreach (var configuration in configurations)
        {
            await repository.Insert(configuration);
        }

        logger.LogInformation("{Count} configurations stored for customer {CustomerId}", configurations.Length,
            command.Customer.Id.Value);
    }

    public Task DeleteAllByCustomerId(int customerId, CancellationToken ct) => repository.DeleteAll(customerId);

    public Task Insert(CustomerConfiguration customerConfiguration, CancellationToken ct) => repository.Insert(customerConfiguration);

    /// <summary>
    /// The backend's configurations of the customer that are new, or updated since they were stored,
    /// or whose stored copy is gone.
    /// </summary>
    public async Task<CustomerConfiguration[]> GetChangedConfigurations(CustomerInfo customerInfo, CancellationToken ct)
    {
        var remote = await proxy.GetCustomerConfigurations(customerInfo, ct);
        var stored = (await repository.GetAll()).Where(x => x.CustomerId == customerInfo.Id.Value).ToArray();

        var changed = remote.Where(r => stored.FirstOrDefault(s => s.Id == r.Id) is not { } s || s.LastUpdate != r.LastUpdate);
        var removed = stored.Where(s => remote.All(r => r.Id != s.Id));
        return changed.Concat(removed).ToArray();
    }
}

/// <summary>
/// Fetches and stores each customer's configurations when the agent activates.
/// </summary>
public class CustomerConfigurationsAgentInitializer : ICustomerConfigurationsAgentInitializer
{
    private readonly ICustomerConfigurationsService service;
    private readonly ILogger<CustomerConfigurationsAgentInitializer> logger;

    public CustomerConfigurationsAgentInitializer(ICustomerConfigurationsService service,
        ILogger<CustomerConfigurationsAgentInitializer> logger)
    {
        this.service = service;
        this.logger = logger;
    }

    /// <summary>
    /// When the backend cannot be reached the stored configurations stay in use.
    /// </summary>
    public async Task Initialize(CustomerInfo customer, CancellationToken ct)
    {
        try
        {
            await service.Execute(new RetrieveAndUpsertCustomerConfigurationsCommand(customer), ct);
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            logger.LogError(e, "Configurations of customer {CustomerId} not updated", customer.Id.Value);
        }
    }
}
