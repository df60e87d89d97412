/*
 * Runs agent start-up as two commands. Agent activation registers the local customer and then
 * removes data for customers that no longer exist. Configuration activation runs every initializer
 * for every customer and then activates tenants. The initializers run in two phases: the
 * customer-configuration initializers start only after all general agent initializers have
 * finished.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;

namespace TalraTra.Client.Modules.AgentConfigurations
{
    public record ActivateAgentCommand;
    public record ActivateConfigurationsCommand;

    public class AgentConfigurationsService : IAgentConfigurationsService
    {
        private readonly ICustomersService customersService;
        private readonly ITenantsService tenantsService;
        private readonly IEnumerable<IAgentInitializer> initializers;
        private readonly IEnumerable<ICustomerConfigurationsAgentInitializer> customerConfigurationsAgentInitializers;

        public AgentConfigurationsService(
            ICustomersService customersService,
            ITenantsService tenantsService,
            IEnumerable<IAgentInitializer> initializers,
            IEnumerable<ICustomerConfigurationsAgentInitializer> customerConfigurationsAgentInitializers
        )
        {
            this.customersService = customersService;
            this.tenantsService = tenantsService;
            this.initializers = initializers;
            this.customerConfigurationsAgentInitializers = customerConfigurationsAgentInitializers;
        }

        public async Task Execute(ActivateAgentCommand command, CancellationToken ct)
        {
            // Registration comes before clean-up, so the local customer is already in place when
            // customers that no longer exist are removed.
            await customersService.Execute(new RegisterLocalCustomerCommand(), ct);
            await customersService.Execute(new CleanUpDatabaseFromNotExistingCustomersCommand(), ct);
        }

        public async Task Execute(ActivateConfigurationsCommand command, CancellationToken ct)
        {
            var customers = await customersService.GetAll(ct);

            // One task is started per customer per initializer; for example, 3 customers and 2
            // initializers give 6 tasks. With no customers the set is empty and WhenAll completes
            // at once.
            var tasksInitializers = customers
                .SelectMany(
                    customer => initializers
                        .Select(x => x.Initialize(customer, ct))
                );

            // If any initializer faults, awaiting WhenAll throws, and both the configuration phase
            // and tenant activation below are skipped.
            await Task.WhenAll(tasksInitializers);

            var tasksConfigs = customers
                .SelectMany(
                    customer => customerConfigurationsAgentInitializers
                        .Select(x => x.Initialize(customer, ct))
                );

            await Task.WhenAll(tasksConfigs);

            // Tenants are activated only when at least one customer exists.
            if (customers.Any())
            {
                await tenantsService.Execute(new ActivateTenantsCommand(), ct);
            }
        }
    }
}
