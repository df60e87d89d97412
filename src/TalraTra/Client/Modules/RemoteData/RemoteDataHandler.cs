using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Akka.Actor;
using Microsoft.Extensions.Logging;
using TalraTra.Client.Modules.RemoteCommands;

namespace TalraTra.Client.Modules.RemoteData
{
    /// <summary>
    /// Starts the handler of a remote command and publishes its outcome as RemoteCommandHandled on
    /// the actor system's event stream, where the poller actor reports it to the backend.
    /// </summary>
    public class RemoteDataHandler : IHandleRemoteData
    {
        private readonly IEnumerable<IRemoteCommandsHandler> handlers;
        private readonly ActorSystem actorSystem;
        private readonly ILogger<RemoteDataHandler> logger;

        public RemoteDataHandler(IEnumerable<IRemoteCommandsHandler> handlers, ActorSystem actorSystem,
            ILogger<RemoteDataHandler> logger)
        {
            this.handlers = handlers;
            this.actorSystem = actorSystem;
            this.logger = logger;
        }

        public void Handle(RemoteCommand remoteData)
        {
            _ = Task.Run(async () =>
            {
                RemoteCommandHandled handled;
                try
                {
                    var handler = handlers.FirstOrDefault(x => x.CanHandle(remoteData))
                                  ?? throw new NotSupportedException($"No handler for {remoteData.GetType().Name}");
                    await handler.Handle(remoteData, CancellationToken.None);
                    handled = new RemoteCommandHandled(remoteData.CommandId, true, string.Empty);
                }
                catch (Exception e)
                {
                    logger.LogError(e, "Remote command {CommandId} failed", remoteData.CommandId);
                    handled = new RemoteCommandHandled(remoteData.CommandId, false, e.Message);
                }

                actorSystem.EventStream.Publish(handled);
            });
        }
    }
}
