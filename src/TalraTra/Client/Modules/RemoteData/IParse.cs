/*
 * Turns a raw string into a RemoteCommand, the string counterpart of IConvertJsonRemoteCommand.
 */
using Newtonsoft.Json;

namespace TalraTra.Client.Modules.RemoteData
{
    public interface IParse
    {
        RemoteCommands.RemoteCommand Parse(string data);
    }
}
