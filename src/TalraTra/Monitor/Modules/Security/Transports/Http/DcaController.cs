/*
 * Exposes two POST endpoints through which the monitor updates or restarts installed services.
 * Update checks the module name, runs the identity executable from the client folder and, only
 * when it exits with 0, hands UpdateService to a background task and answers true at once; any
 * other outcome answers false. UpdateService launches the updater shipped in the download on
 * Windows, or a per-module update script on Linux and macOS. ClientRestart stops the client
 * service, waits 10 seconds and starts it again, through IServiceControlService on Windows and
 * through stop and start shell scripts on Linux and macOS. Each shell script run sends its output
 * lines to the log and is killed after a time limit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

using TalraTra.Client.Infrastructure;

namespace TalraTra.Monitor.Modules.Security.Transports.Http
{
    /// <summary>
    /// The [controller] token takes the class name without its Controller suffix, so the actions
    /// answer POST Dca/Update and POST Dca/ClientRestart.
    /// </summary>
    [Route("[controller]")]
    [ApiController]
    public class DcaController : ControllerBase
    {
        /// <summary>
        /// Read only by ClientRestart on Windows to stop and start the client service; Linux and
        /// macOS use shell scripts instead.
        /// </summary>
        private readonly IServiceControlService serviceControlService;
        private ILogger<DcaController> logger;

        public DcaController(IServiceControlService serviceControlService, ILogger<DcaController> logger = null)
        {
            this.serviceControlService = serviceControlService;
            // With no logger injected, a NullLogger discards every message, so the methods below
            // can log without null checks.
            this.logger = logger ?? new NullLogger<DcaController>();
        }

        /// <summary>
        /// Answers true when the identity check passed and the update was handed to a background
        /// task, and false when the check failed or threw. It never waits for the update itself.
        /// </summary>
        [HttpPost]
        [Route("Update")]
        public IActionResult Update(DcaUpdateModel model)
        {
            // Validation applies DcaUpdateModel's attributes. [ApiController] normally rejects an
            // invalid model with 400 before the action runs; if that does not happen, this check
            // still returns a bare 400.
            if (!ModelState.IsValid)
            {
                return BadRequest();
            }

            // The pattern allows only ASCII letters, digits, underscore and hyphen, at least one
            // of them, so names such as "../x" or "a b" get 400. A null Module becomes the empty
            // string, which the + quantifier rejects. The name is later joined into folder paths,
            // script file names and process arguments.
            if (!Regex.IsMatch(model.Module ?? string.Empty, "^[A-Za-z0-9_-]+$"))
            {
                return BadRequest();
            }

            logger.LogInformation($"DcaController -> Update - module: {model.Module}");

            // Example: Module "client" gives DownloadsFolder/client/DownloadsExtractRelativePath,
            // the folder the new files are read from.
            string sourceDirectory = Path.Combine(AppDirectory.DownloadsFolder, model.Module, AppDirectory.DownloadsExtractRelativePath);

            // The client folder is a sibling of the executable's folder: with ExecutionPath
            // "/opt/app/monitor" it is "/opt/app/client". Only the exact, case-sensitive name
            // "monitor" updates the monitor's own folder; every other accepted name targets the
            // client folder.
            string clientDestinationDirectory = Path.Combine(new DirectoryInfo(AppDirectory.ExecutionPath).Parent.FullName, "client");
            string monitorDestinationDirectory = AppDirectory.ExecutionPath;
            string destinationDirectory = model.Module == "monitor" ? monitorDestinationDirectory : clientDestinationDirectory;

            logger.LogDebug($"AppDirectory.ExecutionPath {AppDirectory.ExecutionPath}");
            logger.LogDebug($"clientDestinationDirectory {clientDestinationDirectory}");  
            logger.LogDebug($"monitorDestinationDirectory {monitorDestinationDirectory}");

            // The value stays -999 when CallIdentity throws, so the check below fails and the
            // response is false.
            int resultTrust = -999;

            try
            {
                // The identity executable is looked up in the client folder even when the monitor
                // module is being updated.
                resultTrust = CallIdentity(model.Module, clientDestinationDirectory, logger);
                logger.LogDebug($"Result Trust: {resultTrust}");
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error during Identity execution");
            }

            // Only exit code 0 passes. Any other code, and the -999 left by an exception, answers
            // false without touching any files.
            if (resultTrust == 0)
            {
                // The update runs on a thread-pool task that is not awaited. The response is sent
                // at once, UpdateService's return code is discarded, and the outcome of the update
                // reaches only the log.
                _ = Task.Run(() =>
                  {
                      UpdateService(model.Module, sourceDirectory, destinationDirectory);
                  }).ConfigureAwait(false);
                // True here means the identity check passed, not that the update succeeded.
                return Ok(true);
            }
            else
            {
                return Ok(false);
            }

           
        }

        /// <summary>
        /// Restarts the client service on the host OS and answers 200 even when stopping or
        /// starting failed, since each failure is caught and logged. An OS other than Windows,
        /// Linux or macOS gets 400. The request thread stays blocked for the 10-second wait plus
        /// the scripts' run time: on Linux or macOS up to two minutes for stop and up to five
        /// two-minute start attempts.
        /// </summary>
        [HttpPost]
        [Route("ClientRestart")]
        public IActionResult ClientRestart(DcaClientRestartModel model)
        {
            // The model's properties are never read; only failed validation of the body makes this
            // return 400.
            if (!ModelState.IsValid)
            {
                return BadRequest();
            }

            logger.LogInformation($"DcaController -> ClientRestart");

            // Stop is wrapped so that the start in the finally block runs whether stop succeeded
            // or threw. When stop throws, the 10-second wait is skipped.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                logger.LogInformation($"Restarting Windows Service {AppDirectory.TalraTraClientServiceName} ...");
                try
                {
                    serviceControlService.ClientStopWindowsService();
                    // Gives the service 10 seconds to shut down before start is requested,
                    // blocking the request thread meanwhile.
                    Thread.Sleep(10 * 1000);
                }
                catch (Exception e)
                {
                    logger.LogError(e, $"Error running stop Windows Service {AppDirectory.TalraTraClientServiceName}");
                }
                finally
                {
                    try
                    {
                        serviceControlService.ClientStartWindowsService();
                    }
                    catch (Exception e)
                    {
                        logger.LogError(e, $"Error running start Windows Service {AppDirectory.TalraTraClientServiceName}");
                    }
                }

                return Ok();
            }

            // Same stop, wait and start shape as Windows, but through the stop.client.sh and
            // start.client.sh scripts; StartUnixService may try up to five times.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                try
                {
                    logger.LogInformation($"Restarting Unix client Service...");

                    StopUnixService("client");
                    logger.LogInformation($"Unix client Service stopped, waiting 10 seconds before restart...");
                    Thread.Sleep(10 * 1000);
                }
                catch (Exception e)
                {
                    logger.LogError(e, $"Error running stop Unix client Service");
                }
                finally
                {
                    try
                    {
                        StartUnixService("client");
                    }
                    catch (Exception e)
                    {
                        logger.LogError(e, $"Error running start Unix client Service");
                    }
                }

                return Ok();
            }

            // Mirrors the Linux branch through the macOS script runners, which look up the same
            // script names.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                try
                {
                    logger.LogInformation($"Restarting OSX client Service...");

                    StopOSXService("client");
                    logger.LogInformation($"OSX client Service stopped, waiting 10 seconds before restart...");
                    Thread.Sleep(10 * 1000);

                }
                catch (Exception e)
                {
                    logger.LogError(e, $"Error running stop OSX client Service");
                }
                finally
                {
                    try
                    {
                        StartOSXService("client");
                    }
                    catch (Exception e)
                    {
                        logger.LogError(e, $"Error running start OSX client Service");
                    }
                }

                return Ok();
            }

            // Reached only on an OS that is none of Windows, Linux or macOS.
            return BadRequest($"OS not configured for restart service");

        }

        /// <summary>
        /// Returns the exit code of the identity executable, passing the module name as its only
        /// argument. Any exception propagates to the caller (Update, Jamc/Update), which then
        /// refuses.
        /// </summary>
        internal static int CallIdentity(string module, string clientDestinationDirectory, ILogger logger)
        {
            // Windows runs TalraTra.Identity.exe without redirecting its output. Every other OS
            // runs TalraTra.Identity, with no extension, and drains its output.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                ProcessStartInfo processStartInfo = new ProcessStartInfo();
                processStartInfo.WorkingDirectory = clientDestinationDirectory;
                processStartInfo.FileName = Path.Combine(clientDestinationDirectory, "TalraTra.Identity.exe");

                // The module name is the whole argument string. When called from Update, the name
                // has passed the pattern, so it holds no spaces or quotes and arrives as one
                // argument; null becomes no argument at all.
                processStartInfo.Arguments = $"{module ?? ""}";
                processStartInfo.UseShellExecute = false;

                logger.LogDebug($"Calling {processStartInfo.FileName} {processStartInfo.Arguments}");

                using var process = Process.Start(processStartInfo);
                // This waits up to 30 seconds. A process still running then is killed; its exit
                // code, or the exception reading it, makes Update refuse.
                process.WaitForExit(30 * 1000);
                process.Kill();
                return process.ExitCode;
            }
            else
            { // UNIX e MACOS
                // Covers every OS that is not Windows. The file has no extension and is started
                // directly, so it needs execute permission on that host.
                logger.LogDebug($"Executing: {Path.Combine(clientDestinationDirectory, "TalraTra.Identity")} {module}");
                // EnableRaisingEvents is set, but no output handlers are attached, so the lines
                // read below are not kept or logged.
                using (Process process = new Process
                {
                    StartInfo =
                    {
                        WorkingDirectory = clientDestinationDirectory,
                        FileName = Path.Combine(clientDestinationDirectory, "TalraTra.Identity"),
                        Arguments = $"{module ?? ""}",
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        CreateNoWindow = true,
                    },
                    EnableRaisingEvents = true
                })
                {

                    process.Start();
                    // The redirected output is read, so a child that writes a lot does not block.
                    process.BeginErrorReadLine();
                    process.BeginOutputReadLine();
                    // Unix and macOS allow 60,000 ms, twice the Windows limit. A process still
                    // running after that is killed; its exit code, or the exception reading it,
                    // makes Update refuse.
                    process.WaitForExit((int)TimeSpan.FromMinutes(1).TotalMilliseconds); // wait for 1 minuti before kill
                    process.Kill();
                    logger.LogDebug($"Exit Code trust: {process.ExitCode}");
                    return process.ExitCode;
                }

            }
        }

        /// <summary>
        /// Runs stop.&lt;service&gt;.sh from the resources folder under AppDataPath and waits up to
        /// two minutes. The exit code is never read, so the method ends the same way after success,
        /// failure or timeout.
        /// </summary>
        private void StopUnixService(string service)
        {
            // The method checks the OS itself, so a call on another OS only logs an error.
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                logger.LogInformation($"Stopping Unix {service} service");

                // ToLower applies to the whole file name, so service "Client" still maps to
                // stop.client.sh under AppDataPath and ResourcesPath.
                string shellCommandPath = Path.Combine(AppDirectory.AppDataPath, AppDirectory.ResourcesPath, $"stop.{service}.sh".ToLower());

                try
                {
                    logger.LogInformation($"Running {shellCommandPath}");

                    // The double quotes make the path a single argument to bash -c, which then
                    // runs it as a command; the script therefore needs execute permission.
                    using (Process process = new Process
                    {
                        StartInfo =
                        {
                            WorkingDirectory = AppDirectory.AppDataPath,
                            FileName = "/bin/bash",
                            Arguments = $"-c \"{shellCommandPath}\"",
                            UseShellExecute = false,
                            RedirectStandardOutput = true,
                            RedirectStandardError = true,
                            CreateNoWindow = true,

                        },
                        EnableRaisingEvents = true
                    })
                    {
                        // Both handlers are attached before reading begins so no line is missed.
                        // Each non-empty stderr or stdout line is logged at Information level.
                        process.ErrorDataReceived += new DataReceivedEventHandler((sender, e) =>
                        {
                            if (!String.IsNullOrEmpty(e.Data))
                            {
                                logger.LogInformation($"Running {shellCommandPath} - Error: {e.Data}");
                            }
                        });
                        process.OutputDataReceived += new DataReceivedEventHandler((sender, e) =>
                        {
                            if (!String.IsNullOrEmpty(e.Data))
                            {
                                logger.LogInformation($"Running {shellCommandPath} - Output: {e.Data}");
                            }
                        });
                        process.Start();
                        process.BeginErrorReadLine();
                        process.BeginOutputReadLine();

                        // Wait for the script to execute for 2 minutes. Kill it, if it not exits by itselfs.
                        process.WaitForExit((int)TimeSpan.FromMinutes(2).TotalMilliseconds);
                        process.Kill();

                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from starting, waiting or killing end here, so the caller never
                    // sees them.
                    logger.LogError(ex, $"Running {shellCommandPath} - {ex.Message}");
                }

                // Logged after the script exits, is killed, or throws alike, as no exit code is
                // checked.
                logger.LogInformation($"Unix {service} service stopped");
            }
            else
            {
                logger.LogError($"StopUnixService feature not supported on NOT Linux Operating System");
            }
        }

        /// <summary>
        /// Runs start.&lt;service&gt;.sh until one run exits with 0 inside its two-minute limit, at
        /// most five times. If all five fail, the method returns after up to about ten minutes of
        /// waiting, having logged each attempt but no final failure.
        /// </summary>
        private void StartUnixService(string service)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                bool started = false;
                int count = 0;
                // Allows up to 5 attempts; started becomes true once the script exits with 0 within
                // the limit.
                while (!started && count < 5)
                {
                    count++;
                    // The path is the same on every attempt, even though it is rebuilt inside the
                    // loop.
                    string shellCommandPath = Path.Combine(AppDirectory.AppDataPath, AppDirectory.ResourcesPath, $"start.{service}.sh".ToLower());

                    try
                    {
                        logger.LogInformation($"Running {shellCommandPath}");

                        using (Process process = new Process
                        {
                            StartInfo =
                            {
                            WorkingDirectory = AppDirectory.AppDataPath,
                            FileName = "/bin/bash",
                            Arguments = $"-c \"{shellCommandPath}\"",
                            UseShellExecute = false,
                            RedirectStandardOutput = true,
                            RedirectStandardError = true,
                            CreateNoWindow = true,

                                },
                            EnableRaisingEvents = true
                        })
                        {
                            process.ErrorDataReceived += new DataReceivedEventHandler((sender, e) =>
                            {
                                if (!String.IsNullOrEmpty(e.Data))
                                {
                                    logger.LogInformation($"Running {shellCommandPath} - Error: {e.Data}");
                                }
                            });
                            process.OutputDataReceived += new DataReceivedEventHandler((sender, e) =>
                            {
                                if (!String.IsNullOrEmpty(e.Data))
                                {
                                    logger.LogInformation($"Running {shellCommandPath} - Output: {e.Data}");
                                }
                            });
                            process.Start();
                            process.BeginErrorReadLine();
                            process.BeginOutputReadLine();

                            // Wait for the script to execute for 2 minute. Kill it, if it not exits by itselfs
                            started = process.WaitForExit((int)TimeSpan.FromMinutes(2).TotalMilliseconds) && process.ExitCode == 0;
                            process.Kill();

                        }
                    }
                    catch (Exception ex)
                    {
                        // A throwing attempt leaves started false, so the loop moves on to the
                        // next attempt.
                        logger.LogError(ex, $"Running {shellCommandPath} - {ex.Message}");
                    }
                    logger.LogInformation($"Unix {service} service ...attempt {count}");
                }

                // When all five attempts fail, only the per-attempt lines above are logged.
                if (started)
                {
                    logger.LogInformation($"Unix {service} service started");
                }


            }
            else
            {
                logger.LogError($"StartUnixService feature not supported on NOT Linux Operating System");
            }
        }

        /// <summary>
        /// Same steps as StopUnixService, guarded by a macOS check instead of a Linux one.
        /// </summary>
        private void StopOSXService(string service)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                logger.LogInformation($"Stopping OSX {service} service");

                string shellCommandPath = Path.Combine(AppDirectory.AppDataPath, AppDirectory.ResourcesPath, $"stop.{service}.sh".ToLower());

                try
                {
                    logger.LogInformation($"Running {shellCommandPath}");

                    using (Process process = new Process
                    {
                        StartInfo =
                        {
                            WorkingDirectory = AppDirectory.AppDataPath,
                            FileName = "/bin/bash",
                            Arguments = $"-c \"{shellCommandPath}\"",
                            UseShellExecute = false,
                            RedirectStandardOutput = true,
                            RedirectStandardError = true,
                            CreateNoWindow = true,

                        },
                        EnableRaisingEvents = true
                    })
                    {
                        process.ErrorDataReceived += new DataReceivedEventHandler((sender, e) =>
                        {
                            if (!String.IsNullOrEmpty(e.Data))
                            {
                                logger.LogInformation($"Running {shellCommandPath} - Error: {e.Data}");
                            }
                        });
                        process.OutputDataReceived += new DataReceivedEventHandler((sender, e) =>
                        {
                            if (!String.IsNullOrEmpty(e.Data))
                            {
                                logger.LogInformation($"Running {shellCommandPath} - Output: {e.Data}");
                            }
                        });
                        process.Start();
                        process.BeginErrorReadLine();
                        process.BeginOutputReadLine();

                        // Wait for the script to execute for 2 minutes. Kill it, if it not exits by itselfs.
                        process.WaitForExit((int)TimeSpan.FromMinutes(2).TotalMilliseconds);
                        process.Kill();

                    }
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, $"Running {shellCommandPath} - {ex.Message}");
                }

                // As on Linux, logged whether or not the script succeeded.
                logger.LogInformation($"OSX {service} service stopped");
            }
            else
            {
                logger.LogError($"StopOSXService feature not supported on NOT OSX Operating System");
            }
        }

        /// <summary>
        /// The macOS counterpart of StartUnixService.
        /// </summary>
        private void StartOSXService(string service)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                bool started = false;
                int count = 0;
                // Loop and success test match StartUnixService: five tries at most, stopping at
                // the first run that exits with 0 before its two-minute limit.
                while (!started && count < 5)
                {
                    count++;
                    string shellCommandPath = Path.Combine(AppDirectory.AppDataPath, AppDirectory.ResourcesPath, $"start.{service}.sh".ToLower());

                    try
                    {
                        logger.LogInformation($"Running {shellCommandPath}");

                        using (Process process = new Process
                        {
                            StartInfo =
                            {
                            WorkingDirectory = AppDirectory.AppDataPath,
                            FileName = "/bin/bash",
                            Arguments = $"-c \"{shellCommandPath}\"",
                            UseShellExecute = false,
                            RedirectStandardOutput = true,
                            RedirectStandardError = true,
                            CreateNoWindow = true,

                                },
                            EnableRaisingEvents = true
                        })
                        {
                            process.ErrorDataReceived += new DataReceivedEventHandler((sender, e) =>
                            {
                                if (!String.IsNullOrEmpty(e.Data))
                                {
                                    logger.LogInformation($"Running {shellCommandPath} - Error: {e.Data}");
                                }
                            });
                            process.OutputDataReceived += new DataReceivedEventHandler((sender, e) =>
                            {
                                if (!String.IsNullOrEmpty(e.Data))
                                {
                                    logger.LogInformation($"Running {shellCommandPath} - Output: {e.Data}");
                                }
                            });
                            process.Start();
                            process.BeginErrorReadLine();
                            process.BeginOutputReadLine();

                            // Wait for the script to execute for 2 minute. Kill it, if it not exits by itselfs
                            started = process.WaitForExit((int)TimeSpan.FromMinutes(2).TotalMilliseconds) && process.ExitCode == 0;
                            process.Kill();

                        }
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(ex, $"Running {shellCommandPath} - {ex.Message}");
                    }
                    logger.LogInformation($"OSX {service} service ...attempt {count}");
                }

                if (started)
                {
                    logger.LogInformation($"OSX {service} service started");
                }
            }
            else
            {
                logger.LogError($"StartUnixService feature not supported on NOT OSX Operating System");
            }
        }


        /// <summary>
        /// Launches the update for one module. Returns 0 once the launch on Windows, or the script
        /// run on Linux and macOS, finished without an exception, and -1 otherwise. Update discards
        /// this value.
        /// </summary>
        private int UpdateService(string module, string sourceDirectory, string destinationDirectory)
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            {
                try
                {
                    // Only "client" selects the client service name; "monitor", "identity" and
                    // every other name select the monitor service name.
                    string serviceName = module == "client" ? AppDirectory.TalraTraClientServiceName : AppDirectory.TalraTraMonitorServiceName;
                    // Example: module "client" gives "--serviceName=" plus the client service name
                    // and a trailing space that separates it from commandLine; "identity" gets no
                    // --serviceName at all.
                    string serviceCommand = module == "identity" ? string.Empty : "--serviceName=" + serviceName +" ";

                    // Both directories are quoted so paths containing spaces reach the updater as
                    // single arguments.
                    string commandLine = $"--sourceDirectory=\"{sourceDirectory}\" --serviceDirectory=\"{destinationDirectory}\"";
                    ProcessStartInfo processStartInfo = new ProcessStartInfo();
                    processStartInfo.WorkingDirectory = sourceDirectory;
                    // The updater is taken from the extracted download itself, under
                    // sourceDirectory\TalraTra.Updater, and the Windows separator is written
                    // literally.
                    processStartInfo.FileName = sourceDirectory + "\\TalraTra.Updater\\TalraTra.Updater.exe";
                    processStartInfo.Arguments = serviceCommand + commandLine;
                    processStartInfo.UseShellExecute = false;

                    logger.LogDebug(string.Format("Running {0} {1}{2}", processStartInfo.FileName, serviceCommand, commandLine));

                    // The updater is not waited for. The handle is released at once, and 0 means
                    // only that starting did not throw.
                    Process.Start(processStartInfo)?.Dispose();
                    return 0;
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "");
                    return -1;
                }
            }
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                // On Linux the script receives no arguments; sourceDirectory and
                // destinationDirectory are not used, and only the module name chooses the script,
                // e.g. "client" gives update.client.sh.
                string shellCommandPath = Path.Combine(AppDirectory.AppDataPath, AppDirectory.ResourcesPath, $"update.{module}.sh".ToLower());
                try
                {
                    logger.LogInformation($"Running {shellCommandPath}");

                    using (Process process = new Process
                    {
                        StartInfo =
                        {
                            WorkingDirectory = AppDirectory.AppDataPath,
                            FileName = "/bin/bash",
                            Arguments = $"-c \"{shellCommandPath}\"",
                            UseShellExecute = false,
                            RedirectStandardOutput = true,
                            RedirectStandardError = true,
                            CreateNoWindow = true,
                        },
                        EnableRaisingEvents = true
                    })
                    {
                        process.ErrorDataReceived += new DataReceivedEventHandler((sender, e) =>
                        {
                            if (!String.IsNullOrEmpty(e.Data))
                            {
                                logger.LogInformation($"Running {shellCommandPath} - Error: {e.Data}");
                            }
                        });
                        process.OutputDataReceived += new DataReceivedEventHandler((sender, e) =>
                        {
                            if (!String.IsNullOrEmpty(e.Data))
                            {
                                logger.LogInformation($"Running {shellCommandPath} - Output: {e.Data}");
                            }
                        });
                        process.Start();
                        process.BeginErrorReadLine();
                        process.BeginOutputReadLine();

                        // Wait for the script to execute for 2 minute. Kill it, if it not exits by itselfs
                        process.WaitForExit((int)TimeSpan.FromMinutes(2).TotalMilliseconds);
                        process.Kill();

                    }

                    // Returned after the wait whatever the script's exit code, including after a
                    // two-minute timeout and kill.
                    return 0;

                }
                catch (Exception ex)
                {
                    logger.LogError(ex, $"Running {shellCommandPath} - {ex.Message}");
                    return -1;
                }
            }            
            else if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                // macOS uses the same update.<module>.sh lookup and the same steps as Linux.
                string shellCommandPath = Path.Combine(AppDirectory.AppDataPath, AppDirectory.ResourcesPath, $"update.{module}.sh".ToLower());
                try
                {
                    logger.LogInformation($"Running {shellCommandPath}");

                    using (Process process = new Process
                    {
                        StartInfo =
                        {
                            WorkingDirectory = AppDirectory.AppDataPath,
                            FileName = "/bin/bash",
                            Arguments = $"-c \"{shellCommandPath}\"",
                            UseShellExecute = false,
                            RedirectStandardOutput = true,
                            RedirectStandardError = true,
                            CreateNoWindow = true,

                        },
                        EnableRaisingEvents = true
                    })
                    {
                        process.ErrorDataReceived += new DataReceivedEventHandler((sender, e) =>
                        {
                            if (!String.IsNullOrEmpty(e.Data))
                            {
                                logger.LogInformation($"Running {shellCommandPath} - Error: {e.Data}");
                            }
                        });
                        process.OutputDataReceived += new DataReceivedEventHandler((sender, e) =>
                        {
                            if (!String.IsNullOrEmpty(e.Data))
                            {
                                logger.LogInformation($"Running {shellCommandPath} - Output: {e.Data}");
                            }
                        });
                        process.Start();
                        process.BeginErrorReadLine();
                        process.BeginOutputReadLine();

                        // Wait for the script to execute for 2 minute. Kill it, if it not exits by itselfs
                        process.WaitForExit((int)TimeSpan.FromMinutes(2).TotalMilliseconds);
                        process.Kill();

                    }

                    return 0;

                }
                catch (Exception ex)
                {
                    logger.LogError(ex, $"Running {shellCommandPath} - {ex.Message}");
                    return -1;
                }
            }
            else
            {
                // On any OS other than Windows, Linux or macOS nothing is launched.
                logger.LogError("OS not configured for update service");
                return -1;
            }

        }

    }
}
