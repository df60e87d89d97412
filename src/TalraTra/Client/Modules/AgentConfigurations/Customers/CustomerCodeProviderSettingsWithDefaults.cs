/*
 * Options bound from the CustomerCodeProvider section: customer codes, the backend URL, an
 * identifier and two interval values that CustomerSettingsProvider reads.
 */
namespace TalraTra.Client.Modules.AgentConfigurations.Customers;

public class CustomerCodeProviderSettings
{
    public static readonly string SectionName = "CustomerCodeProvider";

    public string[] CustomerCodes { get; set; } = default!;
    public string BackendUrl { get; set; } = default!;
    public string Identifier { get; set; } = default!;
    public int PollingInterval { get; set; } = default!;
    public int CheckSystemIntervalHours { get; set; } = default!;
}
