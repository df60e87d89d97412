using System.Text;
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.Definition.OperationResult;
using TalraTra.Snmp.IO.Definition.Address;

namespace TalraTra.Snmp.SharpSnmp.Internal.Optimized.Walk;

/// <summary>
/// What a walk read; FailError tells why it stopped early, if it did.
/// </summary>
internal record WalkResultAndError(IEnumerable<IVariable> Variables, IFailError? FailError = null);

/// <summary>
/// How often one walk step is tried when it times out, and the pause between tries.
/// </summary>
internal record WalkRetry(int TryCount, TimeSpan DelayOnRetry)
{
    public static readonly WalkRetry DEFAULT = new(2, TimeSpan.FromMilliseconds(100));
}

internal record WalkV1V2Context(
    IEndPointAndOptions EndPointAndOptions,
    VersionCode Version,
    OctetString Community,
    WalkMode WalkMode,
    WalkRetry WalkRetry,
    Encoding Encoding,
    bool ClearResultOnError = true);

internal record BulkWalkV2Context(
    IEndPointAndOptions EndPointAndOptions,
    OctetString Community,
    int MaxRepetitions,
    WalkMode WalkMode,
    WalkRetry WalkRetry,
    bool ClearResultOnError = true) : BulkWalkContext(EndPointAndOptions, MaxRepetitions, WalkMode, WalkRetry, ClearResultOnError)
{
    public SnmpEndPoint EndPoint => EndPointAndOptions.EndPoint;

    /// <summary>
    /// The options bulk requests are sent with.
    /// </summary>
    public ISnmpSendToOption SendToOptions => EndPointAndOptions.SendToOptions.For(OptionsSelector.SnmpBulk);

    public override BulkWalkContext CreateCopy() => this with { };
}

internal record BulkWalkV3Context(
    IEndPointAndOptions EndPointAndOptions,
    int MaxRepetitions,
    IProtocolSettingsV3 SettingsV3,
    WalkMode WalkMode,
    WalkRetry WalkRetry,
    bool ClearResultOnError = true) : BulkWalkContext(EndPointAndOptions, MaxRepetitions, WalkMode, WalkRetry, ClearResultOnError)
{
    public override BulkWalkContext CreateCopy() => this with { };
}

/// <summary>
/// Get-next walks go to the walker by next, bulk walks to the walker by bulk.
/// </summary>
internal class SnmpWalker(ISnmpWalkerByNext byNext, ISnmpWalkerByBulk byBulk) : ISnmpWalker
{
    public Task<WalkResultAndError> WalkV1V2(WalkV1V2Context context, SnmpOid snmpOid, CancellationToken ct)
        => byNext.WalkV1V2(context, snmpOid, ct);

    public Task<WalkResultAndError> BulkWalkV2(BulkWalkV2Context context, SnmpOid snmpOid, CancellationToken ct)
        => byBulk.BulkWalkV2(context, snmpOid, ct);

    public Task<WalkResultAndError> BulkWalkV3(BulkWalkV3Context context, SnmpOid snmpOid, CancellationToken ct)
        => byBulk.BulkWalkV3(context, snmpOid, ct);
}

/// <summary>
/// Walks with one get-next after another, each from the last OID received, until the end of the
/// MIB view or the first OID outside the start subtree. A timeout or error status ends the walk
/// with that error (and, with ClearResultOnError, without what was read).
/// </summary>
internal class SnmpWalkerByNext(IHasNext hasNext) : ISnmpWalkerByNext
{
    public async Task<WalkResultAndError> WalkV1V2(WalkV1V2Context context, SnmpOid snmpOid, CancellationToken ct)
    {
        var startOid = new ObjectIdentifier(snmpOid.ToDottedString());
        var subTreeMask = startOid + ".";
        var all = new List<Variable>();
        var seed = new Variable(startOid);
        IFailError failError;
        while (true)
        {
            var next = await NextWithRetry(context, seed, ct).ConfigureAwait(false);
            if (next is GetNextResult.Value value)
            {
                if (context.WalkMode == WalkMode.WithinSubtree && !value.Variable.Id.ToString().StartsWith(subTreeMask, StringComparison.Ordinal))
                    return new WalkResultAndError(VariableFactory.Create(all));
                all.Add(value.Variable);
                seed = value.Variable;
                continue;
            }
            if (next is GetNextResult.EndOfWalk)
                return new WalkResultAndError(VariableFactory.Create(all));
            failError = next switch
            {
                GetNextResult.Timeout => FailErrorTimeout.Instance,
                GetNextResult.Error error => FailErrorMessage.Create($"{error.ErrorCode} after {seed.Id}"),
                _ => FailErrorUnknown.Instance
            };
            break;
        }
        if (context.ClearResultOnError)
            all.Clear();
        return new WalkResultAndError(VariableFactory.Create(all), failError);
    }

    private async Task<GetNextResult> NextWithRetry(WalkV1V2Context context, Variable seed, CancellationToken ct)
    {
        var tryCount = context.WalkRetry.TryCount;
        while (true)
        {
            var r = await hasNext.HasNextAsyncOptOnceV1V2(context, seed, ct).ConfigureAwait(false);
            if (r is not GetNextResult.Timeout || --tryCount <= 0)
                return r;
            await Task.Delay(context.WalkRetry.DelayOnRetry, ct).ConfigureAwait(false);
        }
    }
}
