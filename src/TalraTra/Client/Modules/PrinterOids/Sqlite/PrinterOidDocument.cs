/*
 * Flat storage row holding one OID key and value per printer and category.
 */
namespace TalraTra.Client.Modules.PrinterOids.Sqlite;

public class PrinterOidDocument
{
    public string PrinterId { get; set; }
    public string Category { get; set; }
    public string Key { get; set; }
    public string Value { get; set; }
}
