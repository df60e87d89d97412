/*
 * Record bundling an enable flag, a folder with allowed extensions, parallelism and
 * minute-interval limits, and the CSV separator, text qualifier and charset.
 */
namespace TalraTra.Client.Modules.AgentConfigurations.Customers;

public record PaperCutConfig(
    bool IsEnabled,
    string FileFolder,
    string[] AllowedExtensions,
    int MaxDegreeOfParallelism,
    int SchedulerIntervalMinutes,
    string CsvSeparator,
    string CsvTextQualifier,
    string Charset
);
