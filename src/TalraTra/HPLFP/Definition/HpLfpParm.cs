/*
 * Carries the parameters for one collection: the device endpoint, the optional last collected
 * date, the current date and an accounting flag.
 */
using System.Net;

namespace TalraTra.HPLFP.Definition
{

    public record HpLfpParm(
        EndPoint EndPoint,
        DateOnly? LastCollected,
        DateOnly Now,
        bool UseAccounting
        )
    {
        /// <summary>
        /// Falls back to an empty string if the endpoint's ToString returns null.
        /// </summary>
        public string Address =>
            EndPoint.ToString() ?? string.Empty;

    }
}
