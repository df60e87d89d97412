/*
 * Builds a RemoteCommand from a Newtonsoft JObject of args.
 */
using Newtonsoft.Json.Linq;

namespace TalraTra.Client.Modules.RemoteCommands
{
    public interface IConvertJsonRemoteCommand
    {
        RemoteCommand Convert(JObject args);
    }
}
