using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.FirmwareRepo;
using TalraTra.Client.Modules.OperationWorkflow;
using TalraTra.Client.Modules.Printers;
using TalraTra.Client.Modules.Snmp;
using TalraTra.Zebra.Definition;
using TalraTra.Zebra.Definition.Commands;

namespace TalraTra.Client.Modules.CommandHandlers;

/// <summary>
/// Runs the Zebra commands of an operation (DoZebraCommandsParameters as JSON) on the printer and
/// reports the operation, whose id is the command's id, with its outcome.
/// </summary>
public class DoZebraCommandsCommandHandler : ScanZebraCommandHandler<DoZebraCommandsCommand>
{
    /// <summary>
    /// The firmware image inside the repository's zip file.
    /// </summary>
    private const string FirmwareExtension = ".zpl";

    private readonly IZbrClient zebraClient;
    private readonly IZbrSupported zebraSupported;
    private readonly IOperationWorkflow operationWorkflow;
    private readonly IFirmwareRepo firmwareRepo;

    public DoZebraCommandsCommandHandler(
        IPrintersService printersService,
        ITenantsService tenantsService,
        ICustomerConfigurationsService customerConfigurationService,
        IZbrClient zebraClient,
        IZbrSupported zebraSupported,
        IDiscoveryRulesService discoveryRulesService,
        ISnmpProxy snmpProxy,
        IOperationWorkflow operationWorkflow,
        IFirmwareRepo firmwareRepo,
        ILogger<ScanZebraCommandHandler<DoZebraCommandsCommand>> logger) : base(printersService, tenantsService, customerConfigurationService, discoveryRulesService, snmpProxy, logger)
    {
        this.zebraClient = zebraClient;
        this.zebraSupported = zebraSupported;
        this.operationWorkflow = operationWorkflow;
        this.firmwareRepo = firmwareRepo;
    }

    public override async Task Handle(DoZebraCommandsCommand command, CancellationToken ct)
    {
        var operation = await operationWorkflow.Get(command.Id.Value.ToString(), ct);
        try
        {
            var (completeStatus, statusCode, description) = await Run(command, operation, ct);
            await operationWorkflow.Complete(operation, completeStatus, statusCode, description, ct);
        }
        catch (Exception e)
        {
            logger.LogError(e, $"DoZebraCommandsCommandHandler.Handle -> Failed - tenantid: {command.TenantId} - printerid: {command.PrinterId}");
            await operationWorkflow.Complete(operation, OperationCompleteStatus_Values.Failure, OperationStatusCode_Values.InternalError, e.Message, ct);
        }
    }

    private async Task<(OperationCompleteStatus_Values, OperationStatusCode_Values, string)> Run(DoZebraCommandsCommand command, Operation operation, CancellationToken ct)
    {
        var parameters = JsonConvert.DeserializeObject<DoZebraCommandsParameters>(command.JsonCommands) ?? new DoZebraCommandsParameters();
        if (parameters.OperationExpires != default && parameters.OperationExpires < DateTime.UtcNow)
        {
            return (OperationCompleteStatus_Values.Failure, OperationStatusCode_Values.OperationExpired, $"Operation expired at {parameters.OperationExpires:s}");
        }

        var config = await GetConfig(command, ct);
        if (config == null)
        {
            return (OperationCompleteStatus_Values.Failure, OperationStatusCode_Values.OperationFailed, $"Printer {command.PrinterId} not found, offline or replaced");
        }

        var (customerConfiguration, printer) = config.Value;
        if (!zebraSupported.IsSupported(printer.Brand, printer.Model))
        {
            return (OperationCompleteStatus_Values.Failure, OperationStatusCode_Values.PrinterDoesNotMatch, $"Not a supported Zebra printer: {printer.Brand} {printer.Model}");
        }

        var settings = customerConfiguration.ZebraSettings;
        var commands = parameters.GetZbrCommands(zebraClient).ToHashSet();
        var disabled = commands.Select(x => x.CommandType).Distinct()
            .Where(x => settings.Port == 0 || (x == ZbrCommandType.SGD ? !settings.IsSGDEnabled : !settings.IsZPLEnabled)).ToList();
        if (disabled.Any())
        {
            return (OperationCompleteStatus_Values.Failure, OperationStatusCode_Values.OperationIsDisabledAtTheDCA, $"Disabled in the configuration: {string.Join(", ", disabled)} commands (port {settings.Port})");
        }

        foreach (var upload in commands.OfType<UploadFirmwareCommand>())
        {
            upload.FirmwareStream = await firmwareRepo.GetStream(new FirmwareFile(printer.Brand, upload.FirmwareFilename), FirmwareExtension, ct);
        }

        await operationWorkflow.Update(operation, OperationStatusCode_Values.OperationInProgress, $"Sending {commands.Count} commands to the printer", ct);
        var result = await zebraClient.DoCommands(printer.GetEndPoint(settings.Port).EndPoint, commands, settings.Timeout, ct);
        logger.LogInformation($"DoZebraCommandsCommandHandler.Handle -> tenantid: {command.TenantId} - printerid: {command.PrinterId} - {result}");

        return result.Success
            ? (OperationCompleteStatus_Values.Success, OperationStatusCode_Values.OperationComplete, result.ToString())
            : result.PartialSuccess
                ? (OperationCompleteStatus_Values.PartialSuccess, OperationStatusCode_Values.OperationPartialComplete, result.ToString())
                : (OperationCompleteStatus_Values.Failure, OperationStatusCode_Values.OperationFailed, result.ToString());
    }
}
