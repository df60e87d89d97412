using System;
using System.Threading.Tasks;
using Akka.Actor;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using TalraTra.Client.Infrastructure;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.GrpcClient;

namespace TalraTra.Client.Modules.Environment;

public class RemoteWsSupervisor : ReceiveActor
{
    /// <summary>
    /// The supervisor's name under /user; the RemoteWs remote command finds it by it.
    /// </summary>
    public const string Name = "remote-ws-supervisor";


    private Configuration configuration;
    private readonly IServiceProvider provider;

    public RemoteWsSupervisor(Configuration configuration, IServiceProvider provider)
    {
        this.configuration = configuration;
        this.provider = provider;
        ReceiveAsync<ExecuteWs>(Handle);
    }

    private Task Handle(ExecuteWs message)
    {
        var conf = new RemoteWsActor.Configuration(
            message.CommandId,
            message.IpAddress, message.Port, message.Ports == null || message.Ports.Length == 0 ? new int[] { 80, 443 } : message.Ports,
            message.SessionId, message.CompactSessionId,
            message.SshServerForwardPort, message.SshTestRetries, message.SshTestTimeout,
            message.UseSsl,
            message.MpsStack,
            configuration.CustomerCodeProvider,
            configuration.GrpcProxy,
            provider.GetRequiredService<ILogger<RemoteWsActor>>(),
            provider.GetService<IConfiguration>()?.GetSection(RemoteWsSettings.SectionName).Get<RemoteWsSettings>()
        );

        Context.ActorOf(Props.Create(() => new RemoteWsActor(conf)));

        return Task.CompletedTask;
    }

    public record Configuration(ICustomerSettingsProvider CustomerCodeProvider,
                                IGrpcProxy GrpcProxy);
}
