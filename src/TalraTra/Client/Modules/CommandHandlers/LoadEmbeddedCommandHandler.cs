using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Client.Modules.AgentConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.CommandsBuffer;

namespace TalraTra.Client.Modules.CommandHandlers;

/// <summary>
/// Moves the oldest stored walks of the tenant's customer (<c>&lt;customer id&gt;_&lt;ip&gt;_*.wlk</c>,
/// the names SendGetOrWalk gives them) from the embedded folder and its subfolders, not those under
/// "Working" or "Error", into "Working", at most NrOfFilesToWork, and schedules one
/// ScanEmbeddedCommand per moved file.
/// </summary>
public class LoadEmbeddedCommandHandler : CommandHandler<LoadEmbeddedCommand>
{
    private readonly IEmbeddedModeProvider embeddedModeProvider;
    private readonly ICommandsBufferService commandBufferService;
    private readonly ITenantsService tenantsService;
    private readonly ILogger<LoadEmbeddedCommandHandler> logger;

    public LoadEmbeddedCommandHandler(
        IEmbeddedModeProvider embeddedModeProvider,
        ICommandsBufferService commandBufferService,
        ITenantsService tenantsService,
        ILogger<LoadEmbeddedCommandHandler> logger = null)
    {
        this.embeddedModeProvider = embeddedModeProvider;
        this.commandBufferService = commandBufferService;
        this.tenantsService = tenantsService;
        this.logger = logger ?? new NullLogger<LoadEmbeddedCommandHandler>();
    }

    /// <summary>
    /// Returns quietly when the tenant is unknown; throws ArgumentException when the folder is not
    /// configured or does not exist.
    /// </summary>
    public override async Task Handle(LoadEmbeddedCommand command, CancellationToken ct)
    {
        var tenant = await tenantsService.Get(command.TenantId, ct);
        if (tenant == null)
        {
            logger.LogWarning($"LoadEmbeddedCommandHandler.Handle -> Tenant id not found in repository - tenantid: {command.TenantId}");
            return;
        }

        var topFolder = embeddedModeProvider.FileFolder();
        if (string.IsNullOrEmpty(topFolder))
        {
            throw new ArgumentException("Invalid Folder Path");
        }

        if (!Directory.Exists(topFolder))
        {
            throw new ArgumentException("Directory doesn't exists");
        }

        var workingFolder = Directory.CreateDirectory(Path.Combine(topFolder, "Working")).FullName;
        var errorFolder = Path.Combine(Path.GetFullPath(topFolder), "Error");
        var files = new DirectoryInfo(topFolder).EnumerateFiles($"{tenant.CustomerId}_*.wlk", SearchOption.AllDirectories)
            .Where(f => !f.FullName.StartsWith(workingFolder + Path.DirectorySeparatorChar) && !f.FullName.StartsWith(errorFolder + Path.DirectorySeparatorChar))
            .OrderBy(f => f.LastWriteTimeUtc).Take(embeddedModeProvider.NrOfFilesToWork()).ToArray();

        foreach (var file in files)
        {
            file.MoveTo(Path.Combine(workingFolder, file.Name), true);
            logger.LogInformation("LoadEmbeddedCommandHandler.Handle -> walk file to scan: {file}, tenantid: {tenantId}", file.FullName, tenant.Id.Value);
            await commandBufferService.Schedule(new ScanEmbeddedCommand(CommandId.New(), command.TenantId, file.FullName));
        }
    }
}
