using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.Printers;
using TalraTra.Snmp.IO.Definition.Address;

namespace TalraTra.Client.Modules.Snmp.PridaNor;

/// <summary>
/// What one discovery run works from: the tenant's configuration (ranges, ports, protocols,
/// timeouts, parallelism) and its customer.
/// </summary>
public record DiscoveryBasis(CustomerConfiguration CustomerConfiguration, Tenant Tenant, CustomerInfo Customer)
{
    public DiscoverySettings Settings => CustomerConfiguration.DiscoverySettings;
    public TimeoutSettings Timeouts => CustomerConfiguration.TimeoutSettings;
    public int MaxDegreeOfParallelism => Math.Max(1, CustomerConfiguration.MaxDegreesOfParallelism);
}

/// <summary>
/// One address probed: the printer posted and stored for it, or null when none was found there.
/// </summary>
public record DiscoveryPrinter(SnmpAddress Address, Printer? Printer);

/// <summary>
/// One discovery run: when it ran and the printers it posted.
/// </summary>
public record DiscoverPrintersResult(DateTime StartAt, DateTime EndAt, Printer[] Printers)
{
    public int NumberOfDevices => Printers.Length;
}
