/*
 * Defines collecting from one device as an asynchronous call that returns either kind of reply.
 */
namespace TalraTra.HPLFP.Definition
{
    public interface IHpLfpCollector
    {
        Task<ICollectHttpReply> Collect(HpLfpParm parm, CancellationToken ct);
    }
}
