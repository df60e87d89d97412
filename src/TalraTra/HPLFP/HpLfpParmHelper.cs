/*
 * Wraps a parameter set's EndPoint in a new LfpHost on every call.
 */
using System.Net;
using TalraTra.HPLFP.Definition;

namespace TalraTra.HPLFP;

internal static class HpLfpParmHelper
{
    public static LfpHost HostIP(this HpLfpParm hpLfpParm) => new LfpHost(hpLfpParm.EndPoint);
}
