/*
 * Local restart and update calls, each carrying an otpCode, plus a version query returning an
 * unnamed (string, string) pair.
 */
using System.Threading.Tasks;

namespace TalraTra.Client.Modules.HttpLocalClient
{
    public interface IHttpLocalClient
    {
        Task DcaClientRestart(string otpCode);
        Task DcaUpdate(string module, string otpCode);
        Task JamcUpdate(string action, string registrationKey, string sdsStack, string otpCode);
        Task<(string, string)> GetMonitorBuildVersion();
    }
}
