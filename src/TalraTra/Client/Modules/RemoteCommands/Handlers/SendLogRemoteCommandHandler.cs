using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Client.Infrastructure;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.GrpcClient;
using TalraTra.Client.Modules.RemoteCommands.Commands;

namespace TalraTra.Client.Modules.RemoteCommands.Handlers
{
    /// <summary>
    /// Zips the log folder (every file, or only the newest one) and uploads it for the customer,
    /// as one message or streamed as UseStream says.
    /// </summary>
    public class SendLogRemoteCommandHandler : RemoteCommandHandler<SendLogRemoteCommand>
    {
        private readonly IGrpcProxy proxy;
        private readonly ICustomersService customersService;
        private readonly ILogger<SendLogRemoteCommandHandler> logger;

        public SendLogRemoteCommandHandler(IGrpcProxy proxy, ICustomersService customersService, ILogger<SendLogRemoteCommandHandler> logger = null)
        {
            this.proxy = proxy;
            this.customersService = customersService;
            this.logger = logger ?? new NullLogger<SendLogRemoteCommandHandler>();
        }

        public override async Task Handle(SendLogRemoteCommand command, CancellationToken ct)
        {
            logger.LogInformation("Handle SendLog RemoteCommand - customerid: {customerid}, full: {full}, stream: {stream}", command.CustomerId, command.SendFullLogs, command.UseStream);
            var customer = await customersService.GetById(command.CustomerId, ct)
                ?? throw new InvalidOperationException($"Customer {command.CustomerId} not found");

            var files = Directory.Exists(AppDirectory.LogFolderPath)
                ? new DirectoryInfo(AppDirectory.LogFolderPath).GetFiles().OrderByDescending(x => x.LastWriteTimeUtc).ToArray()
                : Array.Empty<FileInfo>();
            if (!command.SendFullLogs)
            {
                files = files.Take(1).ToArray();
            }

            var zipName = Path.Combine(AppDirectory.AppDataPath, $"{customer.CustomerCode}_{DateTime.UtcNow:yyyyMMddHHmmss}_{Guid.NewGuid():N}_logs.zip");
            try
            {
                using (var zip = ZipFile.Open(zipName, ZipArchiveMode.Create))
                {
                    foreach (var file in files)
                    {
                        // The log being written is open; it is read with sharing allowed.
                        using var source = new FileStream(file.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
                        using var entry = zip.CreateEntry(file.Name).Open();
                        await source.CopyToAsync(entry, ct);
                    }
                }

                await proxy.SendLogs(zipName, customer, command.UseStream, ct);
            }
            finally
            {
                File.Delete(zipName);
            }
        }
    }
}
