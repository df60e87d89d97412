/*
 * Record pairing a PrinterOidId with its changed OidValue array, missing OID strings and two
 * integer indexes.
 */
using TalraTra.Client.Modules.PrinterOids;
using TalraTra.Snmp.Definition;

namespace TalraTra.Client.Modules.GrpcClient;

public record ChangedOidValuesEnvelope(
    PrinterOidId Id,
    OidValue[] ChangedValues,
	string[] MissingOid, int FullIndex, int NoChangeIndex);
