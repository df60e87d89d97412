/*
 * Checks connector state and registers with a key, returning a JamcConnector.
 */
using System.Threading.Tasks;

namespace TalraTra.Client.Modules.Jamc;

public interface IJamcService
{
    Task<ConnectorState> CheckStatus();
    Task<JamcConnector> RegisterJamc(string regKey);
}
