/*
 * Registers the HpLfp collector and its helper services with the dependency injection container.
 * The public entry point passes a fixed earliest accounting date to the private method. The
 * private method registers a typed HTTP client for LfpClient, then singletons for time, wake-up,
 * date-range and collector services.
 */
using Microsoft.Extensions.DependencyInjection.Extensions;

using TalraTra.HPLFP;
using TalraTra.HPLFP.Definition;
using TalraTra.HPLFP.Interfaces;

namespace Microsoft.Extensions.DependencyInjection;

public static partial class ServicesConfiguration
{
    public static void AddHpLfpCollectorWithoutAccounting(this IServiceCollection services)
    {
        // The fixed date becomes the first accounting date handed to AccountingDateRangeExtender
        // below, so callers of this entry point cannot choose another.
        services.AddHpLfpCollector(new DateOnly(year: 2014, month: 1, day: 1));
    }

    private static void AddHpLfpCollector(this IServiceCollection services,
                                          DateOnly firstAccountingToCollect)
    {
        // LfpClient is registered as a typed client whose HttpClient is built by the factory using
        // the handler below, with redirects followed automatically.
        services.AddHttpClient<LfpClient>()
                .ConfigurePrimaryHttpMessageHandler(() => new HttpClientHandler
                                                          {
                                                              ServerCertificateCustomValidationCallback =
                                                                  HttpClientHandler
                                                                     .DangerousAcceptAnyServerCertificateValidator,
                                                              AllowAutoRedirect = true
                                                          });

        // TryAddSingleton skips any service type already registered, so a caller can register its
        // own implementation beforehand to replace these defaults.
        services.TryAddSingleton<ITimeProvider, CurrentTimeProvider>();
        services.TryAddSingleton<IWakeUp, DesignJetWakeup>();
        services.TryAddSingleton<IWakeUpHandler, WakeUpHandler>();
        services.TryAddSingleton<IDesignJetWithWakeup, DesignJetWithWakeup>();
        // Both instances are built here once, so their constructor settings stay fixed for the
        // container's lifetime.
        services.TryAddSingleton<IDateRangeSplitter>(new DateRangeSplitter(daysPerRange: 30));
        services.TryAddSingleton<IAccountingDateRangeExtender>(
            new AccountingDateRangeExtender(firstDate: firstAccountingToCollect));

        services.TryAddSingleton<IHpLfpCollector, HpLfpCollector>();
        services.TryAddSingleton<IHpLfpCollectorParts, HpLfpCollectorParts>();
    }
}
