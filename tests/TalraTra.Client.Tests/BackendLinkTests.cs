using Newtonsoft.Json.Linq;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.GrpcClient;
using TalraTra.Client.Modules.OidRegistries;
using TalraTra.Client.Modules.PrinterOids;
using TalraTra.Snmp.Definition;

namespace TalraTra.Client.Tests;

public class BackendLinkTests
{
    [Fact]
    public async Task Proxy_registers_reads_configurations_and_rules_and_uploads_values()
    {
        using var backend = await BackendStandIn.Start();
        using var agent = await AgentHarness.Start(backend.Url, ["ACME"]);
        var proxy = agent.Get<IGrpcProxy>();

        var registration = await proxy.RegisterCustomer(new RegistrationInfo("ACME", "id", null, "host", "1.0", DateTime.UtcNow), default);
        var customer = new CustomerInfo(new CustomerInfoId(registration.CustomerId), "ACME", "id", null, registration.Status, false, false, null);
        var configurations = await proxy.GetCustomerConfigurations(customer, default);
        var rules = await proxy.GetDiscoveryRules(customer, default);
        var uploaded = await proxy.Upload(new ChangedOidValuesEnvelope(
            new PrinterOidId("7", customer.Id.Value, 1, OidRegistryCategories.Meters, "TESTPRINTER", "M1", "utf-8", "", false, "02-00-00-00-00-01", "127.0.0.1", "SN1"),
            [new OidValue("1.3.6.1.2.1.43.10.2.1.4.1.1", "1234")], [], 1, 0), customer, "1", default);

        Assert.Equal("Registered", registration.Status);
        Assert.Equal(1, Assert.Single(configurations).Id.Value);
        Assert.Contains(rules.BrandDiscoveryRules, x => x.Brand == "TESTPRINTER");
        Assert.True(uploaded);
        var posted = backend.Posted("PostPrinterData").Single();
        Assert.Equal("1234", (string)posted["request"]!["oids"]!["1.3.6.1.2.1.43.10.2.1.4.1.1"]!);
    }
}
