/*
 * Handles a RemoteCommand synchronously, with no return value and no CancellationToken.
 */
using Newtonsoft.Json.Linq;

namespace TalraTra.Client.Modules.RemoteData
{
    public interface IHandleRemoteData
    {
        void Handle(RemoteCommands.RemoteCommand remoteData);
    }
}
