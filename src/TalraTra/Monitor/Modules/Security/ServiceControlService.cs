/*
 * Stops, starts and restarts the Windows service named by AppDirectory.TalraTraClientServiceName,
 * acting only when running on Windows. A restart stops the service, pauses ten seconds, then
 * starts it, logging errors from either step rather than throwing them. Stopping waits up to 30
 * seconds for the Stopped state. Starting makes up to five attempts, waiting up to 30 seconds for
 * Running and pausing two minutes after each failed attempt.
 */
using TalraTra.Client.Infrastructure;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Logging;
using System.ServiceProcess;

namespace TalraTra.Monitor.Modules.Security;

public class ServiceControlService : IServiceControlService
{

    private readonly ILogger<ServiceControlService> logger;

    public ServiceControlService(ILogger<ServiceControlService> logger)
    {
        this.logger = logger;
    }

    /// <summary>
    /// Start runs from the finally block, so it is attempted even when stopping throws, for example
    /// on a stop timeout.
    /// </summary>
    public void ClientRestartWindowsService()
    {

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) == true)
        {
            logger.LogInformation("Restarting Windows Service " + AppDirectory.TalraTraClientServiceName + " ...");
            try
            {
                ClientStopWindowsService();
                // If the stop throws, this pause is skipped and the start follows at once.
                Thread.Sleep(10000);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error running stop Windows Service " + AppDirectory.TalraTraClientServiceName);
            }
            finally
            {
                try
                {
                    ClientStartWindowsService();
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Error running start Windows Service " + AppDirectory.TalraTraClientServiceName);
                }
            }
        }
    }

    public void ClientStopWindowsService()
    {
        StopWindowsService(AppDirectory.TalraTraClientServiceName);
    }

    public void ClientStartWindowsService()
    {
        StartWindowsService(AppDirectory.TalraTraClientServiceName);
    }

    private void StopWindowsService(string serviceName)
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) == true)
        {
            logger.LogInformation("Stopping Windows service " + serviceName + "...");
            using var service = new ServiceController(serviceName);
            // Calling Stop on an already stopped service would throw, so that case only logs.
            if (service.Status != ServiceControllerStatus.Stopped)
            {
                service.Stop();
                // WaitForStatus throws a TimeoutException after 30 seconds; it propagates to the
                // caller, where ClientRestartWindowsService logs it.
                service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMilliseconds(30000));
            }
            else
            {
                logger.LogInformation("Windows service " + serviceName + " is already stopped");
            }

            logger.LogInformation("Windows service " + serviceName + " stopped");
        }
        else
        {
            logger.LogError("StopWindowsService feature not supported on NOT Windows Operating System");
        }

        logger.LogInformation("Windows Service " + serviceName + " stopped, waiting 10 seconds before restart...");
        return;
    }

    private void StartWindowsService(string serviceName)
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows) == true)
        {
            bool isStarted = false;
            short attempt = 0;
            // Stops after the first success or after five attempts.
            while (!isStarted && attempt < 5)
            {
                attempt += 1;
                logger.LogInformation($"Starting Windows service {serviceName}...attempt {attempt}");
                // A new controller is made on each attempt, so Status is read fresh each time;
                // errors from reading it are not caught here and leave the loop.
                using var service = new ServiceController(serviceName);
                if (service.Status != ServiceControllerStatus.Running)
                {
                    try
                    {
                        service.Start();
                        service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMilliseconds(30000));
                        isStarted = true;
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, "");
                        // In the worst case, five failed attempts take about 5 × (30 s + 120 s),
                        // roughly 12.5 minutes.
                        Thread.Sleep(120000);
                    }
                }
                else
                {
                    isStarted = true;
                    logger.LogInformation("Windows service " + serviceName + " is already running");
                }
            }
            // If every attempt fails, the method returns without logging success and without
            // throwing.
            if (isStarted == true)
            {
                logger.LogInformation("Windows service " + serviceName + " started");
                return;
            }
        }
        else
        {
            logger.LogError("StartWindowsService feature not supported on NOT Windows Operating System");
        }
    }
}
