using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.Snmp;

namespace TalraTra.Client.Modules.CommandHandlers;

/// <summary>
/// Runs the discovery of the tenant's customer configuration for its customer.
/// </summary>
public class DiscoverPrintersCommandHandler : CommandHandler<DiscoverPrintersCommand>
{
    private readonly ITenantsService tenantsService;
    private readonly ICustomerConfigurationsService customerConfigurationService;
    private readonly ICustomersService customersService;
    private readonly ISnmpProxy snmpProxy;
    private readonly ILogger<DiscoverPrintersCommandHandler> logger;

    public DiscoverPrintersCommandHandler(ITenantsService tenantsService, ICustomerConfigurationsService customerConfigurationService,
        ICustomersService customersService, ISnmpProxy snmpProxy, ILogger<DiscoverPrintersCommandHandler> logger = null)
    {
        this.tenantsService = tenantsService;
        this.customerConfigurationService = customerConfigurationService;
        this.customersService = customersService;
        this.snmpProxy = snmpProxy;
        this.logger = logger ?? new NullLogger<DiscoverPrintersCommandHandler>();
    }

    public override async Task Handle(DiscoverPrintersCommand command, CancellationToken ct)
    {
        var tenant = await tenantsService.Get(command.TenantId, ct);
        if (tenant == null)
        {
            logger.LogWarning($"DiscoverPrintersCommandHandler.Handle -> Tenant id not found in repository - tenantid: {command.TenantId}");
            return;
        }

        var customerConfiguration = await customerConfigurationService.Get(tenant.CustomerConfigurationId, ct);
        var customer = await customersService.GetById(tenant.CustomerId, ct);
        if (customerConfiguration == null || customer == null)
        {
            logger.LogWarning($"DiscoverPrintersCommandHandler.Handle -> customer or configuration not found - customerid: {tenant.CustomerId}, customerconfigurationid: {tenant.CustomerConfigurationId}");
            return;
        }

        await snmpProxy.DiscoverPrintersAsync(customerConfiguration, tenant, customer, ct);
    }
}
