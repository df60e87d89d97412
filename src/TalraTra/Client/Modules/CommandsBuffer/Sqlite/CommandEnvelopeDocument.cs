/*
 * Holds one row of the CommandsBuffer table, with one property per column, for moving command
 * envelopes to and from SQLite.
 */
namespace TalraTra.Client.Modules.CommandsBuffer.Sqlite;

public class CommandEnvelopeDocument
{
    public string? Id { get; set; }
    public string? TenantId { get; set; }
    public string? Type { get; set; }
    public string? PrinterId { get; set; }
    public int Priority { get; set; }
    public int Attempts { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime UpdatedAt { get; set; }
    public string? Parameters { get; set; }
}
