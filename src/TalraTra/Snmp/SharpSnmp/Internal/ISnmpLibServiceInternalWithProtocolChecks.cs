/*
 * Contract for internal SNMP get, walk and protocol-support checks (v3, v1/v2, or from get
 * parameters); every call is async and cancellable, and implementations are disposed
 * asynchronously.
 */
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.Definition.OperationResult;

namespace TalraTra.Snmp.SharpSnmp.Internal;

public interface ISnmpLibServiceInternal : IAsyncDisposable
{
    Task<IGetResult> InternalGet(GetParm parm, CancellationToken ct);
    Task<bool> InternalHasV3(HasV3Parm parm, CancellationToken ct);
    Task<bool> InternalHasV1V2Protocol(HasV1V2ProtocolParm parm, CancellationToken ct);
    Task<bool> InternalHasV3Protocol(HasV3ProtocolParm parm, CancellationToken ct);
    /// <summary>
    /// Unlike the other protocol checks, this one takes the plain get parameters.
    /// </summary>
    Task<bool> InternalHasProtocol(GetParm parm, CancellationToken ct);
    Task<IWalkResult> InternalWalk(WalkParm parm, CancellationToken ct);
}
