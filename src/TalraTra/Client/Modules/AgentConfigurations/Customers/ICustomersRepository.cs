/*
 * Storage for CustomerInfo records, looked up by id or by code.
 */
namespace TalraTra.Client.Modules.AgentConfigurations.Customers;

public interface ICustomersRepository
{
    Task<CustomerInfo[]> GetAll();
    Task<CustomerInfo[]> GetAllRegisteredAndStaged();
    Task Upsert(CustomerInfo info);
    Task<CustomerInfo> Get(int customerId);
    Task<bool> DeleteById(int customerId);
    Task<CustomerInfo> GetByCode(string customerCode);
    /// <summary>
    /// Returns an unnamed pair of integers, so callers depend on element order.
    /// </summary>
    Task<(int, int)> HaveServicesEnabled();
}
