/*
 * Records a working day as a numeric day of week with From/To hour ranges kept as strings.
 */
namespace TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;

public record WorkingDay(int DayOfWeek, WorkingHour[] WorkingHours);

public record WorkingHour(string From, string To);
