using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using System.Collections.Generic;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Walk;

/// <summary>
/// Adds cases for value-less errors and reports naming an identifier.
/// </summary>
record GetBulk3Result
{
    public record Timeout : GetBulk3Result;
    public record ErrorNoVars : GetBulk3Result;
    public record Error(ErrorCode ErrorCode) : GetBulk3Result;
    public record ErrorOid(ErrorCode ErrorCode) : GetBulk3Result;
    public record ErrorReport(ObjectIdentifier Identifier) : GetBulk3Result;
    /// <summary>
    /// Keeps the report message alongside the variables.
    /// </summary>
    public record Value(IList<Variable> Variables, ISnmpMessage ReportMessage) : GetBulk3Result;
}
