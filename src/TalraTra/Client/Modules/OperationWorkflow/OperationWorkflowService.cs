using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TalraTra.Client.Modules.GrpcClient;
using TalraTra.Server.DTO.Protos;

namespace TalraTra.Client.Modules.OperationWorkflow;

/// <summary>
/// Reports an operation's progress and outcome to the backend with UpdateOperation; the status
/// code goes as its number.
/// </summary>
public class OperationWorkflowService : IOperationWorkflow
{
    private readonly IGrpcProxy proxy;
    private readonly ILogger<OperationWorkflowService> logger;

    public OperationWorkflowService(IGrpcProxy proxy, ILogger<OperationWorkflowService> logger)
    {
        this.proxy = proxy;
        this.logger = logger;
    }

    /// <summary>
    /// An id that is no Guid throws FormatException.
    /// </summary>
    public Task<Operation> Get(string operationId, CancellationToken ct) => Task.FromResult(new Operation(Guid.Parse(operationId)));

    /// <summary>
    /// A received (or buffered) operation is reported as queued, any other progress as pending.
    /// </summary>
    public Task Update(Operation operation, OperationStatusCode_Values statusCode, string statusDescription, CancellationToken ct, LogLevel logLevel = LogLevel.Information)
    {
        logger.Log(logLevel, "Operation {OperationId}: {StatusCode} {StatusDescription}", operation.Id, statusCode, statusDescription);
        var status = statusCode is OperationStatusCode_Values.OperationReceived or OperationStatusCode_Values.OperationBuffered
            ? OperationStatus.Queued
            : OperationStatus.Pending;
        return proxy.UpdateOperation(operation.Id, status, ((int)statusCode).ToString(), statusDescription, ct);
    }

    public Task Complete(Operation operation, OperationCompleteStatus_Values completeStatus, OperationStatusCode_Values statusCode, string statusDescription, CancellationToken ct)
    {
        logger.LogInformation("Operation {OperationId} completed: {CompleteStatus}, {StatusCode} {StatusDescription}", operation.Id, completeStatus, statusCode, statusDescription);
        var status = completeStatus switch
        {
            OperationCompleteStatus_Values.Success => OperationStatus.Success,
            OperationCompleteStatus_Values.PartialSuccess => OperationStatus.PartialSuccess,
            _ => OperationStatus.Failure
        };
        return proxy.UpdateOperation(operation.Id, status, ((int)statusCode).ToString(), statusDescription, ct);
    }
}
