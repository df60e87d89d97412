using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

using TalraTra.Client.Infrastructure;

namespace TalraTra.Monitor.Modules.Security.Transports.Http
{
    /// <summary>
    /// Routes resolve to "Jamc/Update": the JAMC connector's actions, each run by the script
    /// resources/&lt;action&gt;.jamc.sh of the AppData folder.
    /// </summary>
    [Route("[controller]")]
    [ApiController]
    public class JamcController : ControllerBase
    {
        private static readonly string[] Actions = { "check", "update", "status" };
        private ILogger<JamcController> logger;

        public JamcController(ILogger<JamcController> logger = null)
        {
            this.logger = logger ?? new NullLogger<JamcController>();
        }

        /// <summary>
        /// Runs the action's script (Linux and macOS) with the registration key and the server
        /// address as its two arguments and answers whether it exited with code 0. "update" runs
        /// only when the identity program accepts module "jamc", as Dca/Update checks a module.
        /// </summary>
        [HttpPost]
        [Route("Update")]
        public IActionResult Update(JamcUpdateModel model)
        {
            if (!ModelState.IsValid || !Actions.Contains(model.Action))
            {
                return BadRequest();
            }

            if (!RuntimeInformation.IsOSPlatform(OSPlatform.Linux) && !RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
            {
                return BadRequest($"OS not configured for jamc actions");
            }

            logger.LogInformation($"JamcController -> Update - action: {model.Action}");

            if (model.Action == "update")
            {
                string clientDestinationDirectory = Path.Combine(new DirectoryInfo(AppDirectory.ExecutionPath).Parent.FullName, "client");
                try
                {
                    if (DcaController.CallIdentity(AppDirectory.JamcModuleName, clientDestinationDirectory, logger) != 0)
                    {
                        return Ok(false);
                    }
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Error during Identity execution");
                    return Ok(false);
                }
            }

            return Ok(RunScript(model.Action, model.RegistrationKey, model.SdsStack));
        }

        /// <summary>
        /// Runs the script through bash from the AppData folder, logging its output, with the
        /// 2-minute limit of the Dca scripts; a script still running then is killed and fails.
        /// </summary>
        private bool RunScript(string action, string registrationKey, string sdsStack)
        {
            string shellCommandPath = Path.Combine(AppDirectory.AppDataPath, AppDirectory.ResourcesPath, $"{action}.jamc.sh");
            try
            {
                logger.LogInformation($"Running {shellCommandPath}");

                using Process process = new Process
                {
                    StartInfo =
                    {
                        WorkingDirectory = AppDirectory.AppDataPath,
                        FileName = "/bin/bash",
                        ArgumentList = { shellCommandPath, registrationKey ?? string.Empty, sdsStack ?? string.Empty },
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        CreateNoWindow = true,
                    }
                };
                process.ErrorDataReceived += (sender, e) =>
                {
                    if (!String.IsNullOrEmpty(e.Data))
                    {
                        logger.LogInformation($"Running {shellCommandPath} - Error: {e.Data}");
                    }
                };
                process.OutputDataReceived += (sender, e) =>
                {
                    if (!String.IsNullOrEmpty(e.Data))
                    {
                        logger.LogInformation($"Running {shellCommandPath} - Output: {e.Data}");
                    }
                };
                process.Start();
                process.BeginErrorReadLine();
                process.BeginOutputReadLine();

                if (process.WaitForExit((int)TimeSpan.FromMinutes(2).TotalMilliseconds))
                {
                    logger.LogInformation($"{shellCommandPath} exited with code {process.ExitCode}");
                    return process.ExitCode == 0;
                }

                process.Kill();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, $"Running {shellCommandPath} - {ex.Message}");
            }

            return false;
        }
    }
}
