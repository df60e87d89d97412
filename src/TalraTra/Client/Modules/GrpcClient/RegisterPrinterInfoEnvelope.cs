/*
 * Single-field record wrapping one Printer, so equality compares only that Printer.
 */
using TalraTra.Client.Modules.Printers;

namespace TalraTra.Client.Modules.GrpcClient;

public record RegisterPrinterInfoEnvelope(Printer Value);
