using TalraTra.Client.Modules.AgentConfigurations.Customers;

namespace TalraTra.Client.Modules.AgentConfigurations.Environment;

/// <summary>
/// A network of this machine, as PostEnvironmentData reports it: address, mask, name, how it was
/// found (interface, route or ARP table) and whether it has a gateway.
/// </summary>
public record NetworkInfo(string Ip, string Mask, string Name, string Net, bool Eth);

/// <summary>
/// Each endpoint the agent needs and the result of reaching it.
/// </summary>
public record EndPointsInfo(IDictionary<string, string> EndPoints);

/// <summary>
/// Detects the environment and uploads it for the customer.
/// </summary>
public record RetrieveAndUploadEnvironmentInfoCommand(CustomerInfo Customer);

/// <summary>
/// Uploads only the binaries' versions for the customer.
/// </summary>
public record UpsertBinaryVersionInfoCommand(CustomerInfo Customer);

/// <summary>
/// Tests the endpoints the agent needs and posts the results.
/// </summary>
public record CheckEndPointsCommand(bool WithHpSds);
