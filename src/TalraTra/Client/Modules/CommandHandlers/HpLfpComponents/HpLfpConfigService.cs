using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.Printers;

namespace TalraTra.Client.Modules.CommandHandlers.HpLfpComponents
{
    /// <summary>
    /// Resolves a scan command's tenant, customer configuration, customer and printer, as the Zebra
    /// handlers' GetConfig does; a missing one is logged and gives null.
    /// </summary>
    public class HpLfpConfigService : IHpLfpConfigService
    {
        private readonly ITenantsService tenantsService;
        private readonly ICustomerConfigurationsService customerConfigurationsService;
        private readonly ICustomersService customersService;
        private readonly IPrintersService printersService;
        private readonly ILogger<HpLfpConfigService> logger;

        public HpLfpConfigService(
            ITenantsService tenantsService,
            ICustomerConfigurationsService customerConfigurationsService,
            ICustomersService customersService,
            IPrintersService printersService,
            ILogger<HpLfpConfigService> logger = null
        )
        {
            this.tenantsService = tenantsService;
            this.customerConfigurationsService = customerConfigurationsService;
            this.customersService = customersService;
            this.printersService = printersService;
            this.logger = logger ?? new NullLogger<HpLfpConfigService>();
        }

        public async Task<(CustomerConfiguration, CustomerInfo, Printer)?> GetConfig(ScanHpLfpCommand command, CancellationToken ct)
        {
            var tenant = await tenantsService.Get(command.TenantId, ct);
            if (tenant == null)
            {
                logger.LogWarning($"HpLfpConfigService.GetConfig -> Tenant id not found in repository - tenantid: {command.TenantId}");
                return null;
            }

            var customerConfiguration = await customerConfigurationsService.Get(tenant.CustomerConfigurationId, ct);
            if (customerConfiguration == null)
            {
                logger.LogWarning($"HpLfpConfigService.GetConfig -> customer configuration not found - customerconfigurationid: {tenant.CustomerConfigurationId}");
                return null;
            }

            var customer = await customersService.GetById(tenant.CustomerId, ct);
            if (customer == null)
            {
                logger.LogWarning($"HpLfpConfigService.GetConfig -> customer not found - customerid: {tenant.CustomerId}");
                return null;
            }

            var printer = await printersService.Get(new PrinterId(command.PrinterId), tenant.CustomerConfigurationId, ct);
            if (printer == null)
            {
                logger.LogWarning($"HpLfpConfigService.GetConfig -> Printer removed from local database - printerId: {command.PrinterId}, tenantid: {tenant.Id?.Value}");
                return null;
            }

            return (customerConfiguration, customer, printer);
        }
    }
}
