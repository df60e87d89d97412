using System;
using Newtonsoft.Json.Linq;

namespace TalraTra.Client.Modules.RemoteCommands
{
    /// <summary>
    /// Reads the argument object of a remote command into the record of one command type.
    /// </summary>
    public class JsonRemoteCommandConverter : IConvertJsonRemoteCommand
    {
        private readonly Type commandType;

        public JsonRemoteCommandConverter(Type commandType)
        {
            this.commandType = commandType;
        }

        public RemoteCommand Convert(JObject args) =>
            (RemoteCommand)(args.ToObject(commandType) ?? throw new ArgumentException($"No arguments for {commandType.Name}"));
    }
}
