/*
 * Customer operations for callers, each taking a cancellation token. Reads, lookups by code or id,
 * and upserts sit beside command-driven work.
 */
namespace TalraTra.Client.Modules.AgentConfigurations.Customers;

public interface ICustomersService
{
    Task<CustomerInfo[]> GetAll(CancellationToken ct);
    Task<CustomerInfo[]> GetAllRegisteredAndStaged(CancellationToken ct);
    /// <summary>
    /// The Execute overloads are chosen at compile time by the command type passed, covering
    /// registration, code addition, removal and database cleanup.
    /// </summary>
    Task Execute(RegisterLocalCustomerCommand command, CancellationToken ct);
    Task Execute(CleanUpDatabaseFromNotExistingCustomersCommand command, CancellationToken ct);
    Task Execute(RegisterCustomerCommand command, CancellationToken ct);
    Task Execute(AddCustomerCodesCommand customerCodes, CancellationToken ct);
    Task Execute(RemoveCustomerCommand command, CancellationToken ct);
    Task<CustomerInfo> GetByCode(string customerCode, CancellationToken ct);
    Task<CustomerInfo> GetById(int customerId, CancellationToken ct);
    Task<(int, int)> HaveServicesEnabled(CancellationToken ct);
    Task Upsert(CustomerInfo info, CancellationToken ct);
}
