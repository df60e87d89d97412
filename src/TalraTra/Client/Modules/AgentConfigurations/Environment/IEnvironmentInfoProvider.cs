/*
 * Collects environment and endpoint information, with flags choosing which parts to include.
 */
namespace TalraTra.Client.Modules.AgentConfigurations.Environment;

public interface IEnvironmentInfoProvider
{
    Task<EnvironmentInfo> Get(bool isEnvironmentInformationEnabled, bool isNetworkingInformationEnabled);
    Task<EndPointsInfo> GetEndPointsInfo(bool withHpSDS);
}
