/*
 * Lists the OID registry categories and a service that reads a registry for a customer and clears
 * all registries, both with cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TalraTra.Client.Modules.OidRegistries;

public enum OidRegistryCategories
{
    /// <summary>
    /// Unknown is 0, so a default or unset category reads as Unknown.
    /// </summary>
    Unknown = 0,
    Meters = 1,
    Supplies = 2,
    Errors = 3,
    Attributes = 4,
    All = 5,
    NotManaged = 6,
    ZebraSettings = 7,
    HpLfpOpenXml = 8
}

public interface IOidRegistriesService
{
    Task<OidRegistry> Get(OidRegistryId id, int customerId, CancellationToken ct);

    Task DeleteAll(CancellationToken ct);
}
