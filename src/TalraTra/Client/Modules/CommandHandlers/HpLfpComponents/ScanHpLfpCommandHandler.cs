/*
 * Handles a scan command for an HP LFP printer. It looks up the customer configuration and the
 * printer, collects data from the printer's endpoint, and passes a successful reply to the
 * collect-success handler. If no configuration is found, the command ends quietly.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.Printers;
using TalraTra.HPLFP.Definition;

namespace TalraTra.Client.Modules.CommandHandlers.HpLfpComponents
{
    public class ScanHpLfpCommandHandler : CommandHandler<ScanHpLfpCommand>
    {
        private readonly IHpLfpCollector hpLfpCollector;
        private readonly IHpLfpConfigService hpLfpConfigService;
        private readonly IOnHpLfpCollectSuccessService onHpLfpCollectSuccess;
        protected readonly ILogger<ScanHpLfpCommandHandler> logger;

        public ScanHpLfpCommandHandler(
            IHpLfpCollector hpLfpCollector,
            IHpLfpConfigService hpLfpConfigService,
            IOnHpLfpCollectSuccessService onHpLfpCollectSuccess,
            ILogger<ScanHpLfpCommandHandler> logger = null
        )
        {
            this.hpLfpCollector = hpLfpCollector;
            this.hpLfpConfigService = hpLfpConfigService;
            this.onHpLfpCollectSuccess = onHpLfpCollectSuccess;
            this.logger = logger ?? new Microsoft.Extensions.Logging.Abstractions.NullLogger<ScanHpLfpCommandHandler>();
        }

        public override async Task Handle(ScanHpLfpCommand command, CancellationToken ct)
        {
            var config = await hpLfpConfigService.GetConfig(command, ct).ConfigureAwait(false);

            // Without a configuration for this command there is nothing to scan, so the handler
            // returns without logging.
            if (!config.HasValue)
            {
                return;
            }

            var (customerConfiguration, customerInfo, printer) = config.Value;

            var ipEndpoint = printer.GetEndPoint();

            // The collection date is taken in UTC, so near midnight it can differ from the local
            // date.
            var parm = new HpLfpParm(
                ipEndpoint.EndPoint,
                null,
                DateOnly.FromDateTime(DateTime.UtcNow),
                false
            );

            var result = await hpLfpCollector.Collect(parm, ct).ConfigureAwait(false);

            // Only an HTTP OK reply carrying LfpData is processed. Any other result ends the
            // command with nothing stored or logged.
            if (result is CollectHttpReplyOk<LfpData> ok)
            {
                await onHpLfpCollectSuccess.Handle(ok.Data, printer, customerConfiguration, ct).ConfigureAwait(false);
            }

        }
    }
}
