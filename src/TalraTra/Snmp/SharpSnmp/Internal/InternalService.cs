/*
 * Builds a version-specific get request from the protocol settings and leaves the actual v1/v2c
 * and v3 gets to subclasses. The protocol probes reuse the same abstract gets and treat only an
 * IGetResultOk result as proof that the agent speaks that version.
 */
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.Definition.OperationResult;

namespace TalraTra.Snmp.SharpSnmp.Internal;

internal abstract class InternalService
{
    public async Task<bool> InternalHasV1V2Protocol(HasV1V2ProtocolParm parm, CancellationToken ct)
    {
        var p = new GetParmV1V2(parm.EndPointAndOptions, parm.Oid, parm.SettingsV1V2, parm.Encoding);
        // Any result that is not IGetResultOk yields false, and exceptions from the get are not
        // caught here.
        return await InternalGetV1V2Async(p, ct) is IGetResultOk;
    }

    public async Task<bool> InternalHasV3Protocol(HasV3ProtocolParm parm, CancellationToken ct)
    {
        var p = new GetParmV3(parm.EndPointAndOptions, parm.Oid, parm.SettingsV3, parm.Encoding);
        return await InternalGetV3Async(p, ct) is IGetResultOk;
    }

    public async Task<IGetResult> InternalGet(GetParm parm, CancellationToken ct)
    {
        switch (parm.Common.ProtocolSettings)
        {
            case IProtocolSettingsV1V2 s:
                var parmV1V2 = new GetParmV1V2(parm.Common.EndPointAndOptions, parm.Oid, s, parm.Common.Encoding);
                return await InternalGetV1V2Async(parmV1V2, ct);

            case IProtocolSettingsV3 s:
                var parmV3 = new GetParmV3(parm.Common.EndPointAndOptions, parm.Oid, s, parm.Common.Encoding);
                return await InternalGetV3Async(parmV3, ct);
            // Settings that match neither interface, including null, give a failure result instead
            // of an exception.
            default:
                return GetResult.Factory.Fail();
        }
    }

    public abstract Task<IGetResult> InternalGetV1V2Async(GetParmV1V2 parm, CancellationToken ct);
    public abstract Task<IGetResult> InternalGetV3Async(GetParmV3 parm, CancellationToken ct);
}
