using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using TalraTra.Client.Modules.RemoteCommands;

namespace TalraTra.Client.Modules.RemoteData
{
    /// <summary>
    /// Parses a GetPing message: {"Command": "SetLogLevel", "Args": {"CommandId": "...", ...}}. The
    /// command is named by its record's name, with or without the "RemoteCommand" or "Command" ending.
    /// </summary>
    public class RemoteDataParser : IParse
    {
        private readonly IReadOnlyDictionary<string, IConvertJsonRemoteCommand> converters;

        public RemoteDataParser()
        {
            var types = typeof(RemoteCommand).Assembly.GetTypes()
                .Where(t => !t.IsAbstract && typeof(RemoteCommand).IsAssignableFrom(t));
            var converters = new Dictionary<string, IConvertJsonRemoteCommand>(StringComparer.OrdinalIgnoreCase);
            foreach (var type in types)
            {
                var converter = new JsonRemoteCommandConverter(type);
                foreach (var name in new[] { type.Name, Trim(type.Name, "RemoteCommand"), Trim(type.Name, "Command") })
                {
                    converters.TryAdd(name, converter);
                }
            }

            this.converters = converters;
        }

        public RemoteCommand Parse(string data)
        {
            var message = JObject.Parse(data);
            var name = message.Value<string>("Command") ?? throw new FormatException("The message names no command");
            if (!converters.TryGetValue(name, out var converter))
            {
                throw new NotSupportedException($"Unknown remote command {name}");
            }

            return converter.Convert(message["Args"] as JObject ?? throw new FormatException($"{name} has no arguments"));
        }

        /// <summary>
        /// The command id of a message that could not be parsed, when it has one.
        /// </summary>
        public static string? TryGetCommandId(string data)
        {
            try
            {
                return JObject.Parse(data)["Args"]?.Value<string>("CommandId");
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string Trim(string name, string ending) =>
            name.EndsWith(ending) && name.Length > ending.Length ? name[..^ending.Length] : name;
    }
}
