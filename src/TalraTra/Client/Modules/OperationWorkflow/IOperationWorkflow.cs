using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace TalraTra.Client.Modules.OperationWorkflow;

/// <summary>
/// Final outcome of an operation, sent together with a detail code in OperationStatusCode_Values.
/// </summary>
public enum OperationCompleteStatus_Values
{
    Success = 0,
    Failure = 1,
    PartialSuccess = 2
}

/// <summary>
/// Status codes sent to the backend, so the numbers must stay fixed. Codes in the 100s describe
/// progress and outcome; from 150 up they describe specific conditions.
/// </summary>
public enum OperationStatusCode_Values
{
    /// <summary>
    /// Operation has been received by DCA but is not yet complete
    /// </summary>
    OperationReceived = 100,

    /// <summary>
    /// The operation is completed
    /// </summary>
    OperationComplete = 101,

    /// <summary>
    /// The operation is partially completed.
    /// </summary>
    OperationPartialComplete = 102,

    /// <summary>
    /// Not implemented on server : Operation has been received by DCA but it has been
    /// swapped to a buffer because the printer was busy and the buffer is not full or
    /// busy. It will be run asap once the printer frees up or the buffer frees up
    /// </summary>
    OperationBuffered = 103,

    /// <summary>
    /// Not implemented on server : The operation has started to be processed.
    /// </summary>
    OperationInProgress = 104,

    /// <summary>
    /// Operation failed without any processing. For example the printer to run the
    /// command does not exist
    /// </summary>
    OperationFailed = 105,

    /// <summary>
    /// The operation was for a different printer than we found
    /// </summary>
    PrinterDoesNotMatch = 150,

    /// <summary>
    /// The agent scanned but there was no pending operations to process.
    /// </summary>
    NoOperationsToProcess = 151,

    /// <summary>
    /// The operation has expired
    /// </summary>
    OperationExpired = 152,

    /// <summary>
    /// The agent received an operation to run, but the specific operation is disabled at the DCA
    /// </summary>
    OperationIsDisabledAtTheDCA = 153,

    /// <summary>
    /// The backend couldn't find the printer
    /// </summary>
    PrinterNotFound = 154,

    /// <summary>
    /// An internal error have occured, probably a totally unhandled exception
    /// </summary>
    InternalError = 155,
    /// <summary>
    /// Uses 166 rather than following on from 155, so nothing may assume the range 150 to 155
    /// contains every condition code.
    /// </summary>
    InternalWarning = 166
}

/// <summary>
/// Drives an operation from receipt to completion. Update may be called repeatedly, and Complete
/// reports the final status.
/// </summary>
public interface IOperationWorkflow
{
    Task<Operation> Get(string operationId, CancellationToken ct);
    /// <summary>
    /// The log level defaults to Information; callers can raise it when reporting a problem.
    /// </summary>
    Task Update(Operation operation, OperationStatusCode_Values statusCode, string statusDescription, CancellationToken ct, LogLevel logLevel = LogLevel.Information);
    Task Complete(Operation operation, OperationCompleteStatus_Values completeStatus, OperationStatusCode_Values statusCode, string statusDescription, CancellationToken ct);
}
