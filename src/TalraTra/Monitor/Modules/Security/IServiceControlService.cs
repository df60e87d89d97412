namespace TalraTra.Monitor.Modules.Security;

/// <summary>
/// Stops and starts the client's Windows service.
/// </summary>
public interface IServiceControlService
{
    void ClientRestartWindowsService();

    void ClientStopWindowsService();

    void ClientStartWindowsService();
}
