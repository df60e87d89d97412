/*
 * Holds the library report message that the socket's GetReport call returns.
 */
using Lextm.SharpSnmpLib.Messaging;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized;

internal interface IReportMessageEnvelope
{
    ReportMessage ReportMessage { get; }
}
