/*
 * Performs one get-next step of a v1/v2 walk from the walk context and the next OID, and returns a
 * GetNextResult.
 */
using Lextm.SharpSnmpLib;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Walk;

internal interface IHasNext
{
    Task<GetNextResult> HasNextAsyncOptOnceV1V2(
        WalkV1V2Context context,
        Variable nextOid,
        CancellationToken ct);
}
