/*
 * Puts the internal SNMP service behind ISnmpLibService. Walks catch every exception, log it with
 * the request's log line and return a failed walk result, while gets pass straight through, so
 * their exceptions reach the caller. The factory supplies a no-op logger when none is given.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.SharpSnmp.Internal.Optimized;

namespace TalraTra.Snmp.SharpSnmp;

internal static class SnmpLibServiceFactory
{
	public static ISnmpLibService Create(ISnmpLibServiceInternal internalService, ILogger<ISnmpLibService>? logger = null)
	{
		logger ??= new NullLogger<ISnmpLibService>();
		return new SnmpLibServiceSync(internalService, logger);
	}
}

internal class SnmpLibServiceSync : ISnmpLibService
{
	private readonly ILogger<ISnmpLibService> logger;
	private readonly ISnmpLibServiceInternal snmpLibServiceInternal;

	public SnmpLibServiceSync(ISnmpLibServiceInternal internalService, ILogger<ISnmpLibService> logger)
	{
		// Guards direct construction, for example by the container, as well as the factory path.
		this.logger = logger ?? new NullLogger<ISnmpLibService>();
		snmpLibServiceInternal = internalService;
	}

	public async Task<TalraTra.Snmp.Definition.OperationResult.IWalkResult> Walk(ISnmpLibService.WalkParm parm,
		CancellationToken ct)
	{
		try
		{
			return await snmpLibServiceInternal.InternalWalk(parm, ct);
		}
		catch (Exception err)
		{
			// Cancellation is caught here too, so a cancelled walk ends as a logged failure rather
			// than an OperationCanceledException.
			logger.LogError(err, "ERROR IN WALK: " + parm.LogLine);
			return TalraTra.Snmp.Definition.OperationResult.WalkResult.Factory.Fail(null);
		}
	}


	public Task<TalraTra.Snmp.Definition.OperationResult.IGetResult> Get(ISnmpLibService.GetParm parm, CancellationToken ct)
	{
		return snmpLibServiceInternal.InternalGet(parm, ct);
	}
}
