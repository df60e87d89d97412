/*
 * Record holding connector and customer ids, a status string, IsHpSds and IsUniversalPrinter
 * flags, a nested PaperCutConfig, and Psk2fa and SshPrivateKey strings.
 */
using TalraTra.Client.Modules.AgentConfigurations.Customers;

namespace TalraTra.Client.Modules.GrpcClient;

public record RegistrationResponse(
    int ConnectorId,
    int CustomerId,
    string Status,
    bool IsHpSds,
    bool IsUniversalPrinter,
    PaperCutConfig PaperCutConfig,
    string Psk2fa,
    string SshPrivateKey
);
