namespace TalraTra.Client.Modules.OperationWorkflow;

/// <summary>
/// An operation the backend asked for (e.g. a set of Zebra commands), known by its id; its
/// progress and outcome are reported with UpdateOperation.
/// </summary>
public record Operation(Guid Id);
