/*
 * Options that can be written back: Update applies a change action, optionally merged with
 * Newtonsoft merge settings, and Get reads a named instance.
 */
using Microsoft.Extensions.Options;
using Newtonsoft.Json.Linq;

namespace TalraTra.Client.Modules.AgentConfigurations;

public interface IWritableOptions<out T> : IOptions<T> where T : class, new()
{
    void Update(Action<T> applyChanges, JsonMergeSettings? jsonMergeSettings = null);
    T Get(string name);
}
