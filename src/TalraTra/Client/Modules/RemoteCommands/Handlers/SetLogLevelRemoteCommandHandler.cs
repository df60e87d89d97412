/*
 * Forwards the log level carried by the command to the connectors service's Execute and awaits it,
 * with no checks or logging in the handler.
 */
using TalraTra.Client.Modules.Connectors;
using TalraTra.Client.Modules.GrpcClient;
using TalraTra.Client.Modules.RemoteCommands.Commands;
using System.Threading;
using System.Threading.Tasks;

namespace TalraTra.Client.Modules.RemoteCommands.Handlers
{
    public class SetLogLevelRemoteCommandHandler : RemoteCommandHandler<SetLogLevelRemoteCommand>
    {
        private readonly IConnectorsService connectorsService;

        public SetLogLevelRemoteCommandHandler(
            IConnectorsService connectorsService)
        {
            this.connectorsService = connectorsService;
        }
        public override async Task Handle(SetLogLevelRemoteCommand command, CancellationToken ct)
        {
            // Any exception from Execute reaches the caller of Handle unchanged.
            await connectorsService.Execute(command.LogLevel);
        }
    }
}
