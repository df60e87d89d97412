using System;
using System.Threading;
using System.Threading.Tasks;
using Akka.Actor;
using TalraTra.Client.Modules.Environment;
using TalraTra.Client.Modules.RemoteCommands.Commands;

namespace TalraTra.Client.Modules.RemoteCommands.Handlers
{
    /// <summary>
    /// Hands a remote web access request to the RemoteWsSupervisor, which opens the tunnel and
    /// reports it (SshTunnelSetAsOpen or SshTunnelSetInError); the command is complete once handed on.
    /// </summary>
    public class RemoteWsRemoteCommandHandler : RemoteCommandHandler<RemoteWsRemoteCommand>
    {
        private readonly ActorSystem actorSystem;

        public RemoteWsRemoteCommandHandler(ActorSystem actorSystem)
        {
            this.actorSystem = actorSystem;
        }

        public override async Task Handle(RemoteWsRemoteCommand command, CancellationToken ct)
        {
            var supervisor = await actorSystem.ActorSelection("/user/" + RemoteWsSupervisor.Name).ResolveOne(TimeSpan.FromSeconds(5), ct);
            supervisor.Tell(new ExecuteWs(command.CommandId, command.IpAddress, command.Port, command.Ports, command.SessionId,
                command.CompactSessionId, command.SshServerForwardPort, command.SshTestRetries, command.SshTestTimeout,
                command.UseSsl, command.MpsStack));
        }
    }
}
