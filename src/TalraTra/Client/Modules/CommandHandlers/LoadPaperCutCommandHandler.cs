/*
 * Turns CSV files in the customer's configured folder into queued scan commands. The tenant is
 * looked up first, then its customer's PaperCutConfig. An unknown tenant logs a warning and ends
 * the run, while an empty folder setting or a folder that does not exist throws ArgumentException.
 * Chosen files are moved into a Working subfolder, and one ScanPaperCutCommand per file is
 * scheduled on the command buffer, pointing at the file's new path.
 */
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using Microsoft.Extensions.Logging;
using TalraTra.Client.Modules.CommandsBuffer;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using System.Threading.Tasks;
using System.Threading;
using System;
using System.IO;
using Microsoft.Extensions.Logging.Abstractions;
using System.Linq;
using System.Collections.Generic;

namespace TalraTra.Client.Modules.CommandHandlers
{
    public class LoadPaperCutCommandHandler : CommandHandler<LoadPaperCutCommand>
    {
        private readonly ICustomersService customersService;
        private readonly ICommandsBufferService commandBufferService;
        private readonly ITenantsService tenantsService;
        private readonly ILogger<LoadPaperCutCommandHandler> logger;

        public LoadPaperCutCommandHandler(
            ICustomersService customersService,
            ICommandsBufferService commandBufferService,
            ITenantsService tenantsService,
            ILogger<LoadPaperCutCommandHandler> logger = null)
        {
            this.customersService = customersService;
            this.commandBufferService = commandBufferService;
            this.tenantsService = tenantsService;
            // A missing logger is replaced by a no-op one, so the logging calls below never need a
            // null check.
            this.logger = logger ?? new NullLogger<LoadPaperCutCommandHandler>();
        }

		public override async Task Handle(LoadPaperCutCommand command, CancellationToken ct)
		{
            var tenant = await tenantsService.Get(command.TenantId, ct);
            if (tenant == null)
            {
                logger.LogWarning($"ScanCommandHandler.Handle -> Tenant id not found in repository - tenantid: {command.TenantId}");
                return;
            }

            var cust = await customersService.GetById(tenant.CustomerId, ct);

            // The null-conditional rejects both a customer with no PaperCutConfig and one whose
            // folder is null or empty.
            if (string.IsNullOrEmpty(cust.PaperCutConfig?.FileFolder)){
                throw new ArgumentException("Invalid Folder Path");
            }
			
			if(!Directory.Exists(cust.PaperCutConfig.FileFolder))
			{
				throw new ArgumentException("Directory doesn't exists");
			}
			var topFolder = cust.PaperCutConfig.FileFolder;
            var maxParallelLoad = cust.PaperCutConfig.MaxDegreeOfParallelism;

            // Working sits inside the scanned tree, which is why the file query filters it out.
            var workingFolder =  Path.Combine(topFolder, "Working");
            
            var root = new DirectoryInfo(topFolder);

			if (!Directory.Exists(workingFolder))
            {
                Directory.CreateDirectory(workingFolder);
            }
            // Any path containing "Working" or "Error" after a separator is skipped, including matching
            // subfolder names deeper down. Files are taken oldest first, at most
            // MaxDegreeOfParallelism per run. A value of zero or less takes nothing.
            var files = root.EnumerateFiles("*.csv", SearchOption.AllDirectories)
                .Where(f => !f.FullName.Contains(Path.DirectorySeparatorChar + "Working") && !f.FullName.Contains(Path.DirectorySeparatorChar + "Error"))
                .OrderBy(p => p.CreationTime).Take(maxParallelLoad).ToArray();

            var filesSkip = new List<FileInfo>();

            foreach (var file in files)
            {
                // Kept before the move because FileInfo.MoveTo updates FullName to the
                // destination, and the catch needs the original path.
                var source = file.FullName;
                try
                {
                    // Overwrite is true, so a file of the same name already in Working is
                    // replaced.
                    file.MoveTo(Path.Combine(workingFolder, file.Name), true);
                    var scan = new ScanPaperCutCommand(CommandId.New(), command.TenantId, file.FullName ?? "");
                    // Each schedule call is awaited before the next file is moved, so files are
                    // handled one at a time.
                    await commandBufferService.Schedule(scan);
                }
                catch (Exception ex)
                {
                    // A file moved into Working but not scheduled goes back, so a later load takes it.
                    logger.LogError(ex, $"LoadPaperCutCommandHandler.Handle -> file not scheduled - tenantid: {command.TenantId}, file: {source}");
                    // FullName differs from source only when the move succeeded. The File.Exists
                    // check skips the move back when a file already occupies the old path.
                    if (file.FullName != source && !File.Exists(source))
                    {
                        file.MoveTo(source);
                    }
                }
            }
		}
	}
}
