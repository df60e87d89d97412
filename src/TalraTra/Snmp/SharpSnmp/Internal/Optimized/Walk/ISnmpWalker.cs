/*
 * Declares asynchronous SNMP walk contracts: ISnmpWalker offers all three walk forms, while
 * ISnmpWalkerByNext and ISnmpWalkerByBulk split them into the next-based walk and the bulk walks,
 * each taking a version-specific context, a starting OID and a cancellation token.
 */
using TalraTra.Snmp.Definition;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Walk;

interface ISnmpWalker
{

    Task<WalkResultAndError> WalkV1V2(WalkV1V2Context context, SnmpOid snmpOid, CancellationToken ct);

    Task<WalkResultAndError> BulkWalkV2(BulkWalkV2Context context, SnmpOid snmpOid, CancellationToken ct);

    /// <summary>
    /// Differs from BulkWalkV2 only in its context type.
    /// </summary>
    Task<WalkResultAndError> BulkWalkV3(BulkWalkV3Context context, SnmpOid snmpOid, CancellationToken ct);

}

interface ISnmpWalkerByNext
{

    Task<WalkResultAndError> WalkV1V2(WalkV1V2Context context, SnmpOid snmpOid, CancellationToken ct);

}

interface ISnmpWalkerByBulk
{

    Task<WalkResultAndError> BulkWalkV2(BulkWalkV2Context context, SnmpOid snmpOid, CancellationToken ct);

    Task<WalkResultAndError> BulkWalkV3(BulkWalkV3Context context, SnmpOid snmpOid, CancellationToken ct);

}
