namespace TalraTra.Client.Modules.AgentConfigurations.Customers;

/// <summary>
/// Registers every customer code of the settings with the backend.
/// </summary>
public record RegisterLocalCustomerCommand;

/// <summary>
/// Removes the customers whose code is no longer in the settings.
/// </summary>
public record CleanUpDatabaseFromNotExistingCustomersCommand;

public record RegisterCustomerCommand(string CustomerCode);

/// <summary>
/// Adds the codes to the settings and registers them.
/// </summary>
public record AddCustomerCodesCommand(string[] CustomerCodes);

/// <summary>
/// Removes a customer and everything stored for it.
/// </summary>
public record RemoveCustomerCommand(int CustomerId);
