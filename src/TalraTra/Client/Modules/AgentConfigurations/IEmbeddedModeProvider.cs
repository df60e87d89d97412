/*
 * Settings for embedded mode: an on/off flag, a file folder, parallelism, batch size and a table
 * version.
 */
namespace TalraTra.Client.Modules.AgentConfigurations;

public interface IEmbeddedModeProvider
{
    bool IsEnabled();
    string FileFolder();
    int MaxDegreesOfParallelism();
    int NrOfFilesToWork();
    string TableVersion();
}
