/*
 * Tracks one ZbrCommandResult per command, starting each at NotProcessed, lets callers overwrite
 * or merge results, and derives overall success, partial success and a JSON summary grouped by
 * command type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace TalraTra.Zebra.Definition
{
    /// <summary>
    /// Summary model containing multiple commands and their results.
    /// </summary>
    public sealed class ZbrCommandsResult
    {
        Dictionary<ZbrCommandBase, ZbrCommandResult> Results = new();
        
        public ZbrCommandsResult()
        {
        }
        
        /// <summary>
        /// The set holds no equal commands, so Add cannot meet a duplicate key here.
        /// </summary>
        public ZbrCommandsResult(HashSet<ZbrCommandBase> commands)
        {
            commands.ToList().ForEach(x =>
            {
                Results.Add(x, ZbrCommandResult.FromSingle(x, ZbrResultState.NotProcessed())!);
            });
        }

        public void SetResult(ZbrCommandBase command, ZbrCommandResult result)
        {
            Results[command] = result;
        }

        /// <summary>
        /// Only commands already tracked are replaced; no new ones are added.
        /// </summary>
        public void SetAllResults(ZbrResultState result)
        {
            Results.Keys.ToList().ForEach(x =>
            {
                Results[x] = ZbrCommandResult.FromSingle(x, result);
            });
        }
 
        /// <summary>
        /// Merges another summary: its commands overwrite matching entries, and commands not yet
        /// tracked are added.
        /// </summary>
        public void SetResults(ZbrCommandsResult results)
        {
            results.Results.ToList().ForEach(x =>
            {
                Results[x.Key] = x.Value;
            });
        }

        /// <summary>
        /// True when no commands are tracked.
        /// </summary>
        public bool Success => Results.All(x => x.Value.Success);
        /// <summary>
        /// Needs at least one successful and one failed command, so it is false when empty or when
        /// all results agree.
        /// </summary>
        public bool PartialSuccess => Results.Any(x => x.Value.Success) && Results.Any(x => !x.Value.Success);
        
        public override string ToString()
        {
            return
                $"Success={Success}, PartialSuccess={PartialSuccess}, {string.Join(",", Results.Select(x => $"{x.Key.GetType()}: {x.Value}"))}";
        }

        /// <summary>
        /// Each grouped entry becomes an object with Key and Value; null options use the serializer
        /// defaults.
        /// </summary>
        public string ToJson(JsonSerializerOptions options = null)
        {
            // Keys are type names; the results of commands of the same type share one entry.
            return JsonSerializer.Serialize(Results.GroupBy(x => x.Key.GetType().Name).ToDictionary(g =>
                g.Key, g => g.SelectMany(x => x.Value).Select(s => new { s.Key, s.Value })), options);
        }
    }
}
