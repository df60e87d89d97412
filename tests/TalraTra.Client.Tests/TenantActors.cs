using Akka.Actor;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Client.Modules.AgentConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.CommandHandlers;
using TalraTra.Client.Modules.CommandsBuffer;
using TalraTra.Client.Modules.Printers;

namespace TalraTra.Client.Tests;

/// <summary>
/// The agent activated as AgentService does it (customers registered, tenants built) and the actors
/// that run a tenant's commands, joined as AgentService and ConfigurationAgentActor join them but
/// with a short load interval.
/// </summary>
internal static class TenantActors
{
    public static async Task<Tenant> Activate(AgentHarness agent)
    {
        var configurations = agent.Get<IAgentConfigurationsService>();
        await configurations.Execute(new ActivateAgentCommand(), default);
        await configurations.Execute(new ActivateConfigurationsCommand(), default);
        return (await agent.Get<ITenantsService>().GetAll(default)).Single();
    }

    public static IActorRef Handler(AgentHarness agent)
    {
        var configuration = new CommandsHandlerActor.Configuration(agent.Services.GetServices<ICommandHandler>(), NullLogger.Instance);
        return agent.Get<ActorSystem>().ActorOf(Props.Create(() => new CommandsHandlerActor(configuration)));
    }

    public static IActorRef Buffer(AgentHarness agent, Tenant tenant)
    {
        var configuration = new CommandsBufferActor.Configuration(agent.Get<ICommandsBufferService>(), agent.Get<IPrintersService>(),
            Handler(agent), tenant, 1, TimeSpan.FromMilliseconds(200), NullLogger.Instance);
        return agent.Get<ActorSystem>().ActorOf(Props.Create(() => new CommandsBufferActor(configuration)));
    }
}
