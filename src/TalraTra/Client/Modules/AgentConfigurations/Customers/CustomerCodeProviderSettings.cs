/*
 * Mutable settings holder for customer codes, backend URL, identifier and two intervals, with
 * SectionName naming its configuration section.
 */
namespace TalraTra.Client.Modules.AgentConfigurations.Customers;
public class CustomerCodeProviderSettings
{
    public static readonly string SectionName = "CustomerCodeProvider";

    public string[]? CustomerCodes { get; set; }
    public string? BackendUrl { get; set; }
    public string? Identifier { get; set; }
    public int PollingInterval { get; set; }
    public int CheckSystemIntervalHours { get; set; }
}
