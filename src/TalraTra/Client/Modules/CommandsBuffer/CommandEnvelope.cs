/*
 * Decides when a buffered command may be handed out. The envelope carries the command with its
 * attempt count and timestamps, and IsReady waits out a per-type delay after each attempt.
 */
using TalraTra.Client.Modules.CommandHandlers;

namespace TalraTra.Client.Modules.CommandsBuffer;

public record CommandEnvelope(Command Command, int Attempts, DateTime CreatedAt, DateTime UpdatedAt);

public static class CommandEnvelopeExtensionMethods
{
    public static bool IsReady(this CommandEnvelope envelope)
    {
        // Command types not listed here throw NotSupportedException instead of being treated as
        // ready.
        var attemptsDelayInterval = envelope.Command switch
        {
            DiscoverPrintersCommand => TimeSpan.FromHours(6),
            LoadEmbeddedCommand => TimeSpan.FromMinutes(5),
            LoadPaperCutCommand => TimeSpan.FromMinutes(5),
            ScanCommand => TimeSpan.FromMinutes(2),
            _ => throw new NotSupportedException($"{envelope.Command.GetType().Name} command type is not supported"),
        };
        if (envelope.Command is DoZebraCommandsCommand && envelope.Attempts > 0)
            return false;
        // Example: a ScanCommand at 1 attempt that was updated 3 minutes ago is ready, since 3
        // minutes exceeds its 2-minute delay.
        return envelope.Attempts == 0 || DateTime.Now - envelope.UpdatedAt > attemptsDelayInterval;
    }
}
