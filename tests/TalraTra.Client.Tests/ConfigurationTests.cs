using Akka.Actor;
using Akka.TestKit.Xunit2;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using TalraTra.Client.Modules.AgentConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.GrpcClient;

namespace TalraTra.Client.Tests;

public class ConfigurationTests : TestKit
{
    /// <summary>
    /// Gives the customer code its own copy of the default configuration, with another id.
    /// </summary>
    private static void OwnConfiguration(BackendStandIn backend, string code, int id, string lastUpdate)
    {
        var configurations = JObject.Parse(File.ReadAllText(Path.Combine(backend.DataFolder, "default", "configurations.json")));
        configurations["customerConfigurations"]![0]!["id"] = id;
        configurations["customerConfigurations"]![0]!["lastUpdate"] = lastUpdate;
        Directory.CreateDirectory(Path.Combine(backend.DataFolder, code));
        File.WriteAllText(Path.Combine(backend.DataFolder, code, "configurations.json"), configurations.ToString());
    }

    private static async Task Activate(AgentHarness agent)
    {
        var service = agent.Get<IAgentConfigurationsService>();
        await service.Execute(new ActivateAgentCommand(), default);
        await service.Execute(new ActivateConfigurationsCommand(), default);
    }

    [Fact]
    public async Task Activation_registers_the_codes_stores_their_data_builds_tenants_and_removes_dropped_codes()
    {
        using var backend = await BackendStandIn.Start();
        OwnConfiguration(backend, "BETA", 2, "2026-01-01T00:00:00Z");
        using var agent = await AgentHarness.Start(backend.Url, ["ACME", "BETA"]);

        await Activate(agent);

        var customers = await agent.Get<ICustomersService>().GetAll(default);
        var tenants = await agent.Get<ITenantsService>().GetAll(default);
        Assert.Equal(["ACME", "BETA"], customers.Select(x => x.CustomerCode).Order());
        Assert.Equal([1, 2], tenants.Select(x => x.CustomerConfigurationId.Value).Order());
        Assert.Equal(2, (await agent.Get<IDiscoveryRulesService>().GetAll()).Length);

        AgentHarness.WriteSettings(backend.Url, ["ACME"]);
        ((Microsoft.Extensions.Configuration.IConfigurationRoot)agent.Get<Microsoft.Extensions.Configuration.IConfiguration>()).Reload();
        await Activate(agent);

        Assert.Equal(["ACME"], (await agent.Get<ICustomersService>().GetAll(default)).Select(x => x.CustomerCode));
        Assert.Equal([1], (await agent.Get<ITenantsService>().GetAll(default)).Select(x => x.CustomerConfigurationId.Value));
    }

    [Fact]
    public async Task A_banned_registration_builds_no_tenant()
    {
        using var backend = await BackendStandIn.Start();
        Directory.CreateDirectory(Path.Combine(backend.DataFolder, "BANNED"));
        File.WriteAllText(Path.Combine(backend.DataFolder, "BANNED", "registration.json"), """{"status":"Banned"}""");
        using var agent = await AgentHarness.Start(backend.Url, ["BANNED"]);

        await Activate(agent);

        Assert.Equal("Banned", Assert.Single(await agent.Get<ICustomersService>().GetAll(default)).Status);
        Assert.Empty(await agent.Get<ITenantsService>().GetAll(default));
    }

    [Fact]
    public async Task A_configuration_changed_on_the_backend_is_reloaded_at_the_next_check_up()
    {
        using var backend = await BackendStandIn.Start();
        using var agent = await AgentHarness.Start(backend.Url, ["ACME"]);
        await Activate(agent);
        var customer = Assert.Single(await agent.Get<ICustomersService>().GetAll(default));
        var configurations = agent.Get<ICustomerConfigurationsService>();
        Assert.Empty(await configurations.GetChangedConfigurations(customer, default));

        OwnConfiguration(backend, "ACME", 1, "2026-02-01T00:00:00Z");
        var configurationAgent = CreateTestProbe();
        var poller = CreateTestProbe();
        var checkUp = Sys.ActorOf(Props.Create(() => new SystemCheckUpActor(new SystemCheckUpActor.Configuration(
            TimeSpan.FromHours(1), configurationAgent, poller, agent.Get<IGrpcProxy>(), configurations,
            agent.Get<ICustomersService>(), NullLogger.Instance))));
        checkUp.Tell(new SystemCheckUpActor.CheckSystem());

        poller.ExpectMsg<RemoteCommandsGrpcPollerActor.CheckTimer>();
        configurationAgent.ExpectMsg<Reload>(TimeSpan.FromSeconds(10));
        Assert.Single(await configurations.GetChangedConfigurations(customer, default));
    }
}
