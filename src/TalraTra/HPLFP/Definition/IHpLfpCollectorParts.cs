/*
 * Defines fetching each piece of device data separately over a chosen protocol: a list of
 * accounting records, one accounting record for a date range, the status and the usage, with the
 * single-item results nullable.
 */
namespace TalraTra.HPLFP.Definition
{

    public interface IHpLfpCollectorParts
    {
        Task<List<LfpAccounting>> GetAccountingRange(HpLfpParm parm, HttpProtocol protocol, CancellationToken ct);
        Task<LfpAccounting?> GetAccounting(HpLfpParm parm, DateRange dateRange, HttpProtocol protocol, CancellationToken ct);
        Task<LfpStatus?> GetStatus(HpLfpParm parm, HttpProtocol protocol, CancellationToken ct);
        Task<LfpUsage?> GetUsage(HpLfpParm parm, HttpProtocol protocol, CancellationToken ct);
    }
}
