/*
 * Registers the SQLite OID repository and the OID service as singletons, so one service instance
 * and one repository instance serve the whole application.
 */
using Microsoft.Extensions.DependencyInjection;

namespace TalraTra.Client.Modules.PrinterOids;

public static class PrinterOidsContainerExtensions
{
    public static void AddPrinterOidsComponents(this IServiceCollection services)
    {
        services.AddSingleton<IPrinterOidsRepository, Sqlite.SqlitePrinterOidsRepository>();
        services.AddSingleton<IPrinterOidsService, PrinterOidsService>();
    }
}
