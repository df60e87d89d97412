using System.Reflection;
using Microsoft.Extensions.Logging;
using TalraTra.Client.Infrastructure;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules;
using TalraTra.Client.Modules.Credentials;
using TalraTra.Client.Modules.GrpcClient;
using TalraTra.Client.Modules.Printers;

namespace TalraTra.Client.Modules.AgentConfigurations.Customers;

/// <summary>
/// The customers this agent serves: the codes of the settings, registered with the backend.
/// </summary>
public class CustomersService : ICustomersService
{
    private readonly ICustomersRepository repository;
    private readonly IGrpcProxy proxy;
    private readonly ICustomerSettingsProvider settings;
    private readonly IWritableOptions<CustomerCodeProviderSettings> customerCodeOptions;
    private readonly IWritableOptions<SecuritySettings> securityOptions;
    private readonly ICustomerConfigurationsRepository customerConfigurationsRepository;
    private readonly IDiscoveryRulesRepository discoveryRulesRepository;
    private readonly IPrintersRepository printersRepository;
    private readonly ICredentialsRepository credentialsRepository;
    private readonly ILogger<CustomersService> logger;

    public CustomersService(
        ICustomersRepository repository,
        IGrpcProxy proxy,
        ICustomerSettingsProvider settings,
        IWritableOptions<CustomerCodeProviderSettings> customerCodeOptions,
        IWritableOptions<SecuritySettings> securityOptions,
        ICustomerConfigurationsRepository customerConfigurationsRepository,
        IDiscoveryRulesRepository discoveryRulesRepository,
        IPrintersRepository printersRepository,
        ICredentialsRepository credentialsRepository,
        ILogger<CustomersService> logger)
    {
        this.repository = repository;
        this.proxy = proxy;
        this.settings = settings;
        this.customerCodeOptions = customerCodeOptions;
        this.securityOptions = securityOptions;
        this.customerConfigurationsRepository = customerConfigurationsRepository;
        this.discoveryRulesRepository = discoveryRulesRepository;
        this.printersRepository = printersRepository;
        this.credentialsRepository = credentialsRepository;
        this.logger = logger;
    }

    public Task<CustomerInfo[]> GetAll(CancellationToken ct) => repository.GetAll();

    public Task<CustomerInfo[]> GetAllRegisteredAndStaged(CancellationToken ct) => repository.GetAllRegisteredAndStaged();

    public async Task Execute(RegisterLocalCustomerCommand command, CancellationToken ct)
    {
        foreach (var code in settings.GetCustomerCode())
        {
            await Execute(new RegisterCustomerCommand(code), ct);
        }
    }

    public async Task Execute(CleanUpDatabaseFromNotExistingCustomersCommand command, CancellationToken ct)
    {
        var codes = settings.GetCustomerCode();
        foreach (var customer in await repository.GetAll())
        {
            if (!codes.Contains(customer.CustomerCode))
            {
                await Execute(new RemoveCustomerCommand(customer.Id.Value), ct);
            }
        }
    }

    /// <summary>
    /// Stores the customer with the status the backend gives, and keeps the pre-shared key and the
    /// SSH key it sends. A failed registration is logged and leaves the stored customer as it was.
    /// </summary>
    public async Task Execute(RegisterCustomerCommand command, CancellationToken ct)
    {
        var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
        var info = new RegistrationInfo(command.CustomerCode, settings.Identifier(), null, System.Environment.MachineName,
            assembly.GetName().Version?.ToString() ?? string.Empty, File.GetLastWriteTimeUtc(assembly.Location));

        RegistrationResponse response;
        try
        {
            response = await proxy.RegisterCustomer(info, ct);
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            logger.LogError(e, "Registration of customer code {CustomerCode} failed", command.CustomerCode);
            return;
        }

        logger.LogInformation("Customer code {CustomerCode} registered as customer {CustomerId}: {Status}",
            command.CustomerCode, response.CustomerId, response.Status);
        await repository.Upsert(new CustomerInfo(new CustomerInfoId(response.CustomerId), command.CustomerCode,
            info.Identifier, info.License, response.Status, response.IsHpSds, response.IsUniversalPrinter,
            response.PaperCutConfig));

        if (!string.IsNullOrEmpty(response.Psk2fa) && response.Psk2fa != settings.Psk2fa())
        {
            securityOptions.Update(x => x.Psk2fa = response.Psk2fa);
        }

        if (!string.IsNullOrEmpty(response.SshPrivateKey))
        {
            await File.WriteAllTextAsync(AppDirectory.PrivateKeyFile, response.SshPrivateKey, ct);
        }
    }

    public async Task Execute(AddCustomerCodesCommand customerCodes, CancellationToken ct)
    {
        customerCodeOptions.Update(x => x.CustomerCodes = (x.CustomerCodes ?? Array.Empty<string>())
            .Concat(customerCodes.CustomerCodes).Distinct().ToArray());
        foreach (var code in customerCodes.CustomerCodes)
        {
            await Execute(new RegisterCustomerCommand(code), ct);
        }
    }

    public async Task Execute(RemoveCustomerCommand command, CancellationToken ct)
    {
        var customerId = command.CustomerId;
        logger.LogInformation("Removing customer {CustomerId}", customerId);
        await customerConfigurationsRepository.DeleteAll(customerId);
        await discoveryRulesRepository.DeleteAll(customerId);
        await discoveryRulesRepository.DeleteAllExclusions(customerId);
        await discoveryRulesRepository.DeleteAllOverrides(customerId);
        await printersRepository.DeleteAllByCustomerId(customerId, ct);
        await credentialsRepository.DeleteAllByCustomerId(customerId);
        await repository.DeleteById(customerId);
    }

    public Task<CustomerInfo> GetByCode(string customerCode, CancellationToken ct) => repository.GetByCode(customerCode);

    public Task<CustomerInfo> GetById(int customerId, CancellationToken ct) => repository.Get(customerId);

    public Task<(int, int)> HaveServicesEnabled(CancellationToken ct) => repository.HaveServicesEnabled();

    public Task Upsert(CustomerInfo info, CancellationToken ct) => repository.Upsert(info);
}
