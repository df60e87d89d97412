/*
 * Stops and starts the client's background services on whatever operating system it runs on. On
 * Windows it drives the service manager through ServiceController and picks one of two configured
 * service names. On Linux and macOS it runs a start or stop shell script from the application's
 * resources folder under bash and streams the script's output into the log. Starting is retried up
 * to five times per call, while stopping is tried once. Both methods return nothing, and most
 * failures are only logged.
 */
using System.Diagnostics;
using System.ServiceProcess;
using TalraTra.Client.Infrastructure;
using Microsoft.Extensions.Logging;
using System.Runtime.InteropServices;

namespace TalraTra.Client.Utilities;

public static class BackendHelper
{
    /// <summary>
    /// Stops the named service and waits for it to finish. On Windows the name picks which
    /// configured service to stop. On Linux and macOS the name becomes part of a lowercased script
    /// file name.
    /// </summary>
    public static void StopService(string serviceName, ILogger logger)
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            var windowsServiceName = AppDirectory.TalraTraClientServiceName;
            // The comparison is exact and case-sensitive, so only "monitor" picks the monitor
            // service; any other value, including "Monitor", stops the client service.
            if (serviceName == "monitor")
            {
                windowsServiceName = AppDirectory.TalraTraMonitorServiceName;
            }
            logger.LogInformation($"Stopping Windows service {windowsServiceName}...");
            // Status, Stop and WaitForStatus are not inside a try/catch. A missing service, a
            // refused stop or a wait longer than 30 seconds throws to the caller instead of being
            // logged.
            using var service = new ServiceController(windowsServiceName);
            // Stop is skipped when the service is already stopped, because ServiceController
            // throws when asked to stop a service that isn't running.
            if (service.Status != ServiceControllerStatus.Stopped)
            {
                service.Stop();
                service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMilliseconds(30 * 1000));
            }
            else
            {
                logger.LogInformation($"Windows service {windowsServiceName} is already stopped");
            }

            logger.LogInformation($"Windows service {windowsServiceName} stopped");
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            logger.LogInformation($"Stopping Unix {serviceName} service");
            // The path is AppDataPath/ResourcesPath/stop.<name>.sh, and the whole file name is
            // lowercased, so "Monitor" maps to stop.monitor.sh.
            string fileName = Path.Combine(AppDirectory.AppDataPath, AppDirectory.ResourcesPath, $"stop.{serviceName}.sh".ToLower());
            try
            {
                logger.LogInformation($"Running {fileName}");
                // bash -c runs the command string "$0" with the script path bound to $0, so the
                // path runs as one quoted word even if it contains spaces. Because the script is
                // run as a command, the file needs execute permission.
                using var process = new Process
                {
                    StartInfo =
                    {
                        WorkingDirectory = AppDirectory.AppDataPath,
                        FileName = "/bin/bash",
                        ArgumentList = { "-c", "\"$0\"", fileName },
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        CreateNoWindow = true,
                    },
                    EnableRaisingEvents = true
                };
                // The handlers must be attached before the Begin*ReadLine calls. The empty check
                // also skips the null Data that marks the end of each stream.
                process.ErrorDataReceived += (sender, e) =>
                {
                    if (!String.IsNullOrEmpty(e.Data))
                        logger.LogInformation($"Running {fileName} - Error: {e.Data}");
                };
                process.OutputDataReceived += (sender, e) =>
                {
                    if (!String.IsNullOrEmpty(e.Data))
                        logger.LogInformation($"Running {fileName} - Output: {e.Data}");
                };
                process.Start();
                // Reading both pipes asynchronously keeps the script from blocking on a full pipe
                // buffer while this thread waits.
                process.BeginErrorReadLine();
                process.BeginOutputReadLine();
                // Waits at most 120000 ms, ignores both the wait result and the exit code, then
                // calls Kill to end a script that is still running.
                process.WaitForExit((int)TimeSpan.FromMinutes(2).TotalMilliseconds);
                process.Kill();
            }
            catch (Exception e)
            {
                logger.LogError(e, $"Running {fileName} - {e.Message}");
            }

            // This is logged whether the script succeeded, timed out or threw.
            logger.LogInformation($"Unix {serviceName} service stopped");
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            logger.LogInformation($"Stopping OSX {serviceName} service");
            string fileName = Path.Combine(AppDirectory.AppDataPath, AppDirectory.ResourcesPath, $"stop.{serviceName}.sh".ToLower());
            try
            {
                logger.LogInformation($"Running {fileName}");
                using var process = new Process
                {
                    StartInfo =
                    {
                        WorkingDirectory = AppDirectory.AppDataPath,
                        FileName = "/bin/bash",
                        ArgumentList = { "-c", "\"$0\"", fileName },
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        CreateNoWindow = true,
                    },
                    EnableRaisingEvents = true
                };
                process.ErrorDataReceived += (sender, e) =>
                {
                    if (!String.IsNullOrEmpty(e.Data))
                        logger.LogInformation($"Running {fileName} - Error: {e.Data}");
                };
                process.OutputDataReceived += (sender, e) =>
                {
                    if (!String.IsNullOrEmpty(e.Data))
                        logger.LogInformation($"Running {fileName} - Output: {e.Data}");
                };
                process.Start();
                process.BeginErrorReadLine();
                process.BeginOutputReadLine();
                process.WaitForExit((int)TimeSpan.FromMinutes(2).TotalMilliseconds);
                process.Kill();
            }
            catch (Exception e)
            {
                logger.LogError(e, $"Running {fileName} - {e.Message}");
            }

            logger.LogInformation($"OSX {serviceName} service stopped");
        }
        else
        {
            // Platforms other than Windows, Linux and macOS only get this error log; nothing is
            // thrown.
            logger.LogError("StopWindowsService feature not supported on NOT Windows Operating System");
        }
    }

    /// <summary>
    /// Starts the named service, with the same name handling as StopService, making up to five
    /// attempts. If every attempt fails, only the per-attempt errors are logged. On platforms other
    /// than Windows, Linux and macOS it does nothing.
    /// </summary>
    public static void StartService(string serviceName, ILogger logger)
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            var windowsServiceName = AppDirectory.TalraTraClientServiceName;
            if (serviceName == "monitor")
            {
                windowsServiceName = AppDirectory.TalraTraMonitorServiceName;
            }


            var started = false;
            var counter = 0;
            // Worst case: each failed attempt waits up to 30 s for Running and then sleeps 120 s,
            // so five failures can block the calling thread for about 5 × 150 = 750 s.
            while (!started && counter < 5)
            {
                counter++;
                logger.LogInformation($"Starting Windows service {windowsServiceName}...attempt {counter}");
                // A new controller on each attempt re-reads the current status and is disposed at
                // the end of the iteration. Reading Status is outside the try, so a service that
                // doesn't exist throws out of the method.
                using var service = new ServiceController(windowsServiceName);
                if (service.Status != ServiceControllerStatus.Running)
                {
                    try
                    {
                        service.Start();
                        service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMilliseconds(30 * 1000));
                        started = true;
                    }
                    catch (Exception ex)
                    {
                        // The error is logged with an empty message, then the thread pauses two
                        // minutes. Even the fifth failure sleeps before the loop ends.
                        logger.LogError(ex, "");
                        Thread.Sleep(120 * 1000);
                    }
                }
                else
                {
                    // A service that is already running counts as started, so Start is never
                    // called for it.
                    started = true;
                    logger.LogInformation($"Windows service {windowsServiceName} is already running");
                }
            }

            if (started)
            {
                logger.LogInformation($"Windows service {windowsServiceName} started");
            }
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            // Unlike the Windows branch, attempts run back to back with no pause, and each one
            // reruns start.<name>.sh.
            var loopCounter = 0;
            var started = false;
            while (!started && loopCounter < 5)
            {
                loopCounter++;
                string fileName = Path.Combine(AppDirectory.AppDataPath, AppDirectory.ResourcesPath, $"start.{serviceName}.sh".ToLower());
                try
                {
                    logger.LogInformation($"Running {fileName}");
                    using var process = new Process
                    {
                        StartInfo =
                        {
                            WorkingDirectory = AppDirectory.AppDataPath,
                            FileName = "/bin/bash",
                            ArgumentList = { "-c", "\"$0\"", fileName },
                            UseShellExecute = false,
                            RedirectStandardOutput = true,
                            RedirectStandardError = true,
                            CreateNoWindow = true,
                        },
                        EnableRaisingEvents = true
                    };
                    process.ErrorDataReceived += (sender, e) =>
                    {
                        if (!String.IsNullOrEmpty(e.Data))
                            logger.LogInformation($"Running {fileName} - Error: {e.Data}");
                    };
                    process.OutputDataReceived += (sender, e) =>
                    {
                        if (!String.IsNullOrEmpty(e.Data))
                            logger.LogInformation($"Running {fileName} - Output: {e.Data}");
                    };
                    process.Start();
                    process.BeginErrorReadLine();
                    process.BeginOutputReadLine();
                    // An attempt counts only if the script exits within two minutes with code 0.
                    // On a timeout, started stays false, Kill ends the script and the loop tries
                    // again; a script that exits with code 1 five times ends the loop without the
                    // started log.
                    started = process.WaitForExit((int)TimeSpan.FromMinutes(2).TotalMilliseconds) && process.ExitCode == 0;
                    process.Kill();
                }
                catch (Exception e)
                {
                    logger.LogError(e, $"Running {fileName} - {e.Message}");
                }

                logger.LogInformation($"Unix {serviceName} service ...attempt {loopCounter}");
            }

            if (started)
            {
                logger.LogInformation($"Unix {serviceName} service started");
            }
        }
        else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            // Mirrors the Linux branch: up to five runs of start.<name>.sh, each counting only on
            // exit code 0 within two minutes.
            var loopCounter = 0;
            var started = false;
            while (!started && loopCounter < 5)
            {
                loopCounter++;
                string fileName = Path.Combine(AppDirectory.AppDataPath, AppDirectory.ResourcesPath, $"start.{serviceName}.sh".ToLower());
                try
                {
                    logger.LogInformation($"Running {fileName}");
                    using var process = new Process
                    {
                        StartInfo =
                        {
                            WorkingDirectory = AppDirectory.AppDataPath,
                            FileName = "/bin/bash",
                            ArgumentList = { "-c", "\"$0\"", fileName },
                            UseShellExecute = false,
                            RedirectStandardOutput = true,
                            RedirectStandardError = true,
                            CreateNoWindow = true,
                        },
                        EnableRaisingEvents = true
                    };
                    process.ErrorDataReceived += (sender, e) =>
                    {
                        if (!String.IsNullOrEmpty(e.Data))
                            logger.LogInformation($"Running {fileName} - Error: {e.Data}");
                    };
                    process.OutputDataReceived += (sender, e) =>
                    {
                        if (!String.IsNullOrEmpty(e.Data))
                            logger.LogInformation($"Running {fileName} - Output: {e.Data}");
                    };
                    process.Start();
                    process.BeginErrorReadLine();
                    process.BeginOutputReadLine();
                    started = process.WaitForExit((int)TimeSpan.FromMinutes(2).TotalMilliseconds) && process.ExitCode == 0;
                    process.Kill();
                }
                catch (Exception e)
                {
                    logger.LogError(e, $"Running {fileName} - {e.Message}");
                }

                logger.LogInformation($"OSX {serviceName} service ...attempt {loopCounter}");
            }

            if (started)
            {
                logger.LogInformation($"OSX {serviceName} service started");
            }
        }
    }

    /// <summary>
    /// Forwards to DomainVerifier.IsSyriVikDomain for callers inside this assembly.
    /// </summary>
    internal static bool IsSyriVikDomain(string url) => DomainVerifier.IsSyriVikDomain(url);
}
