/*
 * Uploads a PaperCut data file for a tenant's customer. The command's PrinterId is used as the
 * file's path. The file is zipped next to itself and sent over gRPC, and then both the file and
 * the archive are deleted. If zipping or posting fails, the source file is moved into an Error
 * subfolder of the customer's configured PaperCut folder.
 */
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.GrpcClient;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;

namespace TalraTra.Client.Modules.CommandHandlers;

public class ScanPaperCutCommandHandler : CommandHandler<ScanPaperCutCommand>
{
    private readonly IGrpcProxy grpcProxy;
    private readonly ITenantsService tenantsService;
    private readonly ICustomersService customersService;
    private readonly ILogger<ScanPaperCutCommandHandler> logger;

    public ScanPaperCutCommandHandler(IGrpcProxy grpcProxy,
        ITenantsService tenantsService,
        ICustomersService customersService,
        ILogger<ScanPaperCutCommandHandler> logger = null)
    {
        this.grpcProxy = grpcProxy;
        this.tenantsService = tenantsService;
        this.customersService = customersService;
        this.logger = logger ?? new NullLogger<ScanPaperCutCommandHandler>();    

    }
    public override async Task Handle(ScanPaperCutCommand command, CancellationToken ct)
    {
        var tenant = await tenantsService.Get(command.TenantId, ct);
        // An unknown tenant ends the command quietly with no file handling, so the input file
        // stays where it is.
        if (tenant == null)
        {
            logger.LogWarning($"ScanCommandHandler.Handle -> Tenant id not found in repository - tenantid: {command.TenantId}");
            return;
        }
        var customer = await customersService.GetById(tenant.CustomerId, ct);

        try
        {
            // The archive path is the file path with .zip appended, so in/a.csv becomes
            // in/a.csv.zip.
            var zipName = command.PrinterId + ".zip";
            // ZipFile.Open in Create mode fails if the archive already exists, so any archive left
            // from an earlier run is deleted first.
            ClearFolder(new[] { zipName });
    
            using (ZipArchive zipArchive = ZipFile.Open(zipName, ZipArchiveMode.Create))
            {
                // The entry keeps only the file name, so the archive holds no folder structure.
                zipArchive.CreateEntryFromFile(command.PrinterId, Path.GetFileName(command.PrinterId));
            }

            await grpcProxy.PostPaperCutData(zipName, customer, ct);
            ClearFolder(new[] { command.PrinterId, zipName });

        }
        catch (Exception ex)
        {
            logger.LogError(ex, $"ScanPaperCutCommandHandler.Handle -> file not posted - tenantid: {command.TenantId}, file: {command.PrinterId}");
            var inputFolder = customer.PaperCutConfig.FileFolder;
            var folderError = Path.Combine(inputFolder, "Error");
            // The file is moved only if it still exists, and the Error folder is created when
            // first needed.
            if (File.Exists(command.PrinterId))
            {
                if (!Directory.Exists(folderError))
                {
                    Directory.CreateDirectory(folderError);
                }
                var file = new FileInfo(command.PrinterId);
                file.MoveTo(Path.Combine(folderError, file.Name));
            }
        }


    }

    /// <summary>
    /// Deletes each named file that exists and skips missing ones without error.
    /// </summary>
    private static void ClearFolder(string[] fileNames)
    {
        Array.ForEach(fileNames, name =>
        {
            if (File.Exists(name))
            {
                File.Delete(name);
            }
        });
    }


}
