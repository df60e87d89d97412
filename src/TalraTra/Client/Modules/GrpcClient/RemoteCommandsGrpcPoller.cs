using Microsoft.Extensions.Logging;
using TalraTra.Client.Modules.Credentials;
using TalraTra.Client.Modules.RemoteCommands;
using TalraTra.Client.Modules.RemoteData;
using TalraTra.Server.DTO.Protos;

namespace TalraTra.Client.Modules.GrpcClient;

/// <summary>
/// Fetches remote commands with GetPing, hands each to its handler and reports the outcome with
/// UpdateRemoteCommand. A message that cannot be parsed is reported as an error at once.
/// </summary>
public class RemoteCommandsGrpcPoller : IRemoteCommandsGrpcPoller
{
    private readonly IGrpcProxy proxy;
    private readonly IParse parser;
    private readonly IHandleRemoteData handleRemoteData;
    private readonly ICredentialsService credentialsService;
    private readonly ILogger<RemoteCommandsGrpcPoller> logger;

    public RemoteCommandsGrpcPoller(IGrpcProxy proxy, IParse parser, IHandleRemoteData handleRemoteData,
        ICredentialsService credentialsService, ILogger<RemoteCommandsGrpcPoller> logger)
    {
        this.proxy = proxy;
        this.parser = parser;
        this.handleRemoteData = handleRemoteData;
        this.credentialsService = credentialsService;
        this.logger = logger;
    }

    public async Task Poll(CancellationToken ct)
    {
        string[] messages;
        try
        {
            var storedCredentials = (await credentialsService.GetAllConfiguredCredentials()).Select(x => x.Id.Value).ToArray();
            messages = await proxy.GetPing(string.Empty, string.Empty, string.Empty, storedCredentials, ct);
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            logger.LogError(e, "Polling remote commands failed");
            return;
        }

        foreach (var message in messages)
        {
            RemoteCommand command;
            try
            {
                command = parser.Parse(message);
            }
            catch (Exception e)
            {
                logger.LogError(e, "Remote command not understood: {Message}", message);
                await Report(RemoteDataParser.TryGetCommandId(message) ?? string.Empty, CommandStatus.Error, e.Message, ct);
                continue;
            }

            logger.LogInformation("Remote command received: {Command}", command);
            await Report(command.CommandId, CommandStatus.Read, string.Empty, ct);
            handleRemoteData.Handle(command);
        }
    }

    public Task PollResult(RemoteCommandHandled command) =>
        Report(command.Id, command.Result ? CommandStatus.Complete : CommandStatus.Error, command.Message, CancellationToken.None);

    private async Task Report(string commandId, CommandStatus status, string message, CancellationToken ct)
    {
        try
        {
            await proxy.UpdateRemoteCommand(commandId, status, ct,
                status == CommandStatus.Error ? string.Empty : message,
                status == CommandStatus.Error ? message : string.Empty);
        }
        catch (Exception e) when (e is not OperationCanceledException)
        {
            logger.LogError(e, "Reporting remote command {CommandId} as {Status} failed", commandId, status);
        }
    }
}
