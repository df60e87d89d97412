namespace SyriVik.Snmp.Command;

/// <summary>
/// The kind of request an OID is read with.
/// </summary>
public enum SnmpCommandType
{
    Get,
    Walk
}

/// <summary>
/// Reads a set of OIDs from one device and answers later lookups from what was read.
/// </summary>
public interface ISnmpCommandPerformer
{
    Task<ISnmpCommandsResult> PerformSnmpJob(IEnumerable<ISnmpCommand> commands, CancellationToken ct);

    public interface ISnmpCommand
    {
        Oid Oid { get; }
    }

    public interface ISnmpCommandsResult
    {
        /// <summary>
        /// The variable read with exactly this OID, or null.
        /// </summary>
        ISnmpVariable? Get(Oid oid);

        /// <summary>
        /// The variables read under this OID (not the OID itself), in the order read.
        /// </summary>
        IEnumerable<ISnmpVariable> Walk(Oid oid);
    }
}

public record SnmpCommand(Oid Oid) : ISnmpCommandPerformer.ISnmpCommand;

/// <summary>
/// Walks each command's OID; an OID under which the walk finds nothing is read with a get, so a
/// command can name a subtree or a single instance.
/// </summary>
public class SnmpCommandPerformer(
    Func<Oid, CancellationToken, Task<IList<ISnmpVariable>>> walk,
    Func<Oid, CancellationToken, Task<ISnmpVariable?>> get) : ISnmpCommandPerformer
{
    public async Task<ISnmpCommandPerformer.ISnmpCommandsResult> PerformSnmpJob(IEnumerable<ISnmpCommandPerformer.ISnmpCommand> commands, CancellationToken ct)
    {
        var read = new List<ISnmpVariable>();
        foreach (var oid in commands.Select(c => c.Oid).Distinct())
        {
            var walked = await walk(oid, ct).ConfigureAwait(false);
            if (walked.Count > 0)
            {
                read.AddRange(walked);
            }
            else if (await get(oid, ct).ConfigureAwait(false) is { } single)
            {
                read.Add(single);
            }
        }
        return new SnmpCommandsResult(read);
    }

    private sealed class SnmpCommandsResult(List<ISnmpVariable> read) : ISnmpCommandPerformer.ISnmpCommandsResult
    {
        public ISnmpVariable? Get(Oid oid)
            => read.FirstOrDefault(v => v.ToDottedString() == oid.Value);

        public IEnumerable<ISnmpVariable> Walk(Oid oid)
        {
            var prefix = oid.Value + ".";
            return read.Where(v => v.ToDottedString().StartsWith(prefix, StringComparison.Ordinal)).ToList();
        }
    }
}
