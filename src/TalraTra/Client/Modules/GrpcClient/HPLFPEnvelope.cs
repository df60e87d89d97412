/*
 * Bundles a customer id, a printer id and LfpData with a no-change flag.
 */
using TalraTra.Client.Modules.PrinterOids;
using TalraTra.HPLFP.Definition;

namespace TalraTra.Client.Modules.GrpcClient;

public record HPLFPEnvelope(int CustomerId, PrinterOidId Printer, LfpData LFPData, bool NoChange);
