/*
 * Outcome of handling a reply. Zero is NotAssigned, so a default value reads as no outcome yet.
 */
namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Pending;

internal enum HandleResult_Values
{
    NotAssigned = 0,
    NothingPendingFor_Address = 1,
    NotHandled = 2,
    Ok = 3
}
