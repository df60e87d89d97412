using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using System.Collections.Generic;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Walk;

record GetBulk2Result
{
    public record Timeout : GetBulk2Result;
    public record EndOfWalk : GetBulk2Result;
    public record Error(ErrorCode ErrorCode) : GetBulk2Result;
    /// <summary>
    /// Record equality compares the Variables sequence by reference, not element by element.
    /// </summary>
    public record Value(IEnumerable<Variable> Variables) : GetBulk2Result;
};
