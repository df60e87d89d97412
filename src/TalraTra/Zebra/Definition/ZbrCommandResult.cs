/*
 * Collects the result state of each setting that one printer command touched, keyed by display
 * name, and counts the command as successful only when every state's type is Success.
 */
using System.Collections.Generic;
using System.Linq;
namespace TalraTra.Zebra.Definition;

  public sealed class ZbrCommandResult : Dictionary<string, ZbrResultState>
{

    public ZbrCommandResult()
    {
    }

    /// <summary>
    /// A ZPL setting's key is "ZPL" followed by its name, so each setting keeps its own entry.
    /// </summary>
    public ZbrCommandResult(IDictionary<ZbrSettingToSet, ZbrResultState> result) :
        base(result.ToDictionary(x => GetDisplayName(x.Key), x => x.Value))
    {
    }

    /// <summary>
    /// Two settings with the same display name make the constructor's ToDictionary throw.
    /// </summary>
    private static string GetDisplayName(ZbrSettingToSet set)
    {
        return set.CommandType == ZbrCommandType.ZPL ? "ZPL " + set.CommandText : set.CommandText;
    }

    /// <summary>
    /// Unlike the constructor, a ZPL command gets the bare key "ZPL" with no command text.
    /// </summary>
    public static ZbrCommandResult FromSingle(ZbrCommandBase command, ZbrResultState result) =>
        new ZbrCommandResult
        {
            {
                command.CommandType == ZbrCommandType.ZPL ? "ZPL" : command.CommandText,
                result
            }
        };
    
    /// <summary>
    /// True for an empty result, as All holds over no entries.
    /// </summary>
    public bool Success => this.All(x => x.Value.Type == ZbrResultType.Success);
        
    public override string ToString()
    {
        return $"Success: {Success}: {string.Join(",", this.Select(x => $"{x.Key}: {x.Value}"))}";
    }
}
