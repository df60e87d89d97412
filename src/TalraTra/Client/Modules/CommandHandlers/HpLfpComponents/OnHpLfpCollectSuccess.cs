/*
 * Handles a successful HP LFP collection for one printer. It builds an OID record whose values are
 * the status and usage XML hashes and resets the printer's OID cycle for the HpLfpOpenXml
 * category. It then works out which values changed and upserts the collected data together with
 * those changes. A failed cycle reset is logged and does not stop the remaining steps.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.OidRegistries;
using TalraTra.Client.Modules.PrinterOids;
using TalraTra.Client.Modules.Printers;
using TalraTra.HPLFP.Definition;
using TalraTra.HPLFP.Interfaces;
using TalraTra.Snmp.Definition;

namespace TalraTra.Client.Modules.CommandHandlers.HpLfpComponents
{
    public class OnHpLfpCollectSuccess : IOnHpLfpCollectSuccessService
    {
        private readonly IPrinterOidsService printerOidsService;
        private readonly ITimeProvider timeProvider;
        private readonly ILogger<OnHpLfpCollectSuccess> logger;

        /// <summary>
        /// Every call to the printer OID service in this class uses this one fixed category.
        /// </summary>
        protected OidRegistryCategories Category => OidRegistryCategories.HpLfpOpenXml;

        public OnHpLfpCollectSuccess(
            IPrinterOidsService printerOidsService,
            ITimeProvider timeProvider,
            ILogger<OnHpLfpCollectSuccess> logger = null
        )
        {
            this.printerOidsService = printerOidsService;
            this.timeProvider = timeProvider;
            // Falls back to a no-op logger, so the logging calls below never need a null check.
            this.logger = logger ?? new Microsoft.Extensions.Logging.Abstractions.NullLogger<OnHpLfpCollectSuccess>();
        }

        public async Task Handle(
            LfpData lfpData,
            Printer printer,
            CustomerConfiguration customerConfiguration,
            CancellationToken ct
        )
        {
            // The id combines the printer's identity, the customer configuration's content type
            // and mode, and the printer's network details. PrinterIsOffLine is false because this
            // path follows a successful collection.
            var printerOidId = new PrinterOidId(
                printer.Id.Value,
                printer.CustomerId,
                printer.CustomerConfigurationId,
                Category,
                printer.Brand,
                printer.Model,
                customerConfiguration.ContentType,
                customerConfiguration.LocalAgentMode,
                PrinterIsOffLine: false,
                printer.Environment.MacAddress,
                printer.Environment.Ip,
                printer.Environment.SerialNumber
            );
            // Both hashes are read here, so lfpData must carry a Status and a Usage, each with its
            // hash.
            var printerOid = new PrinterOid(printerOidId, new OidValue[]
            {
                new("StatusHash", lfpData.Status.UnCompressedXmlHash.Value),
                new("UsageHash", lfpData.Usage.UnCompressedXmlHash.Value)
            });

            logger.LogDebug(
                $"{nameof(OnHpLfpCollectSuccess)}.{nameof(Handle)} -> Status Hash: {lfpData.Status.UnCompressedXmlHash.Value} Usage Hash: {lfpData.Usage.UnCompressedXmlHash.Value}"
            );

            try
            {
                // Errors here, including cancellation, are caught and logged, so the change
                // calculation and the upsert still run.
                await printerOidsService.PrinterOidsCycleReset(printer, customerConfiguration, Category, ct);
            }
            catch (Exception e)
            {
                logger.LogError(
                    e,
                    $"{nameof(OnHpLfpCollectSuccess)}.{nameof(Handle)} -> Error on {nameof(printerOidsService.PrinterOidsCycleReset)}"
                );
            }

            // Only the first element of the returned tuple is used; its entries' keys are logged
            // below.
            var (values, _) = await printerOidsService.CalculateChangedOids(printerOid, Category, ct);

            logger.LogDebug($"{nameof(OnHpLfpCollectSuccess)}.{nameof(Handle)} -> Hash changes: {string.Join(',', values.Select(p => p.Key))}");

            // Stores the full collected data along with the values returned by the change
            // calculation.
            await printerOidsService.UpsertHPLFP(lfpData, printerOid, values, ct).ConfigureAwait(false);
        }
    }
}
