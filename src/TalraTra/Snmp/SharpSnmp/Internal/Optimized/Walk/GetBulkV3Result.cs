using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using System.Collections.Generic;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Walk;

/// <summary>
/// Adds cases for value-less errors and reports naming an identifier.
/// </summary>
record GetBulkV3Result
{
    public record Timeout : GetBulkV3Result;
    public record ErrorNoVars : GetBulkV3Result;
    public record Error(ErrorCode ErrorCode) : GetBulkV3Result;
    public record ErrorOid(ErrorCode ErrorCode) : GetBulkV3Result;
    public record ErrorReport(ObjectIdentifier Identifier) : GetBulkV3Result;
    /// <summary>
    /// Keeps the report message alongside the variables.
    /// </summary>
    public record Value(IList<Variable> Variables, ISnmpMessage ReportMessage) : GetBulkV3Result;
}
