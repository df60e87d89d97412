/*
 * Holds the bookkeeping for one request: the expected message id, send and expiry tick times, and
 * the completion source whose task delivers the result.
 */
using Lextm.SharpSnmpLib.Messaging;
using Microsoft.Extensions.Logging;
using TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Channels;
using TalraTra.Snmp.IO.Definition;
using TalraTra.Snmp.IO.Definition.Address;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Pending;

internal record TcsAndExpireInfo(MessageId_Values MessageId, TimeTicks_Values Send, TimeTicks_Values Expired, TaskCompletionSource<SendAndReceiveResult> Tcs);
