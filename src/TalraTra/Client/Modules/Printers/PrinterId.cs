/*
 * Wraps a printer identifier string in a record, so two PrinterIds are equal when their Value
 * strings are.
 */
namespace TalraTra.Client.Modules.Printers;

public record PrinterId(string Value)
{
    /// <summary>
    /// Its Value is null, so any PrinterId built from null equals EMPTY.
    /// </summary>
    public static PrinterId EMPTY = new((string)null!);
}
