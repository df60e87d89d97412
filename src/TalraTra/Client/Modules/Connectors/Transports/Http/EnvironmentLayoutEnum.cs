/*
 * Environment layout choices; with no explicit values, Mps is 0 and HpActionCenter is 1.
 */
namespace TalraTra.Client.Modules.Connectors.Transports.Http;

public enum EnvironmentLayoutEnum
{
    Mps,
    HpActionCenter
}
