using TalraTra.Client.Modules.AgentConfigurations.Customers;

namespace TalraTra.Client.Modules.AgentConfigurations.Environment;

public class EnvironmentInfoAgentInitializer : IAgentInitializer
{
    private readonly IEnvironmentInfoService service;

    public EnvironmentInfoAgentInitializer(IEnvironmentInfoService service)
    {
        this.service = service;
    }

    /// <summary>
    /// Gathering and uploading run as one command for this customer, and the cancellation token is
    /// passed on unchanged.
    /// </summary>
    public Task Initialize(CustomerInfo customer, CancellationToken ct)
    {
        return this.service.Execute(new RetrieveAndUploadEnvironmentInfoCommand(customer), ct);
    }
}
