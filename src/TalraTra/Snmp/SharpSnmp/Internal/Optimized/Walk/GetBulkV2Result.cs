/*
 * Models a GetBulk request's result as one of four nested record cases: timeout, end of walk, an
 * error code, or returned variables.
 */
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using System.Collections.Generic;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Walk;

record GetBulkV2Result
{
    public record Timeout : GetBulkV2Result;
    public record EndOfWalk : GetBulkV2Result;
    public record Error(ErrorCode ErrorCode) : GetBulkV2Result;
    public record Value(IEnumerable<Variable> Variables) : GetBulkV2Result;
};
