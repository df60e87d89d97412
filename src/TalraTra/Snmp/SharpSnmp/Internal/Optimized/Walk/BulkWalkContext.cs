using TalraTra.Snmp.Definition;
using Lextm.SharpSnmpLib.Messaging;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Walk;
#pragma warning disable CA1711

/// <summary>
/// Base class that holds all required information for the bulk walk methods.
/// </summary>
internal abstract record BulkWalkContext(
    IEndPointAndOptions   EndPointAndOptions,
    int                   MaxRepetitions,
    WalkMode              WalkMode,
    WalkRetry             WalkRetry,
    bool                  ClearResultOnError = true )
{
    /// <summary>
    /// Each derived context must supply its own copy; callers get it back typed only as
    /// BulkWalkContext.
    /// </summary>
    public abstract BulkWalkContext CreateCopy();
}
