/*
 * Immutable customer record holding code, identifier, optional license, status, two print flags
 * and optional PaperCut settings, with EMPTY as a blank placeholder instance.
 */
namespace TalraTra.Client.Modules.AgentConfigurations.Customers;
public record CustomerInfo(
    CustomerInfoId Id,
    string CustomerCode,
    string Identifier,
    string? License,
    string Status,
    bool IsHpSds,
    bool IsUniversalPrint,
    PaperCutConfig? PaperCutConfig)
{
    public static CustomerInfo EMPTY = new CustomerInfo(CustomerInfoId.EMPTY, string.Empty, string.Empty, null, string.Empty, false, false, null);
}
