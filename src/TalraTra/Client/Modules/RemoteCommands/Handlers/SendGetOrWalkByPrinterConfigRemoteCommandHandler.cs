using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Client.Infrastructure;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.GrpcClient;
using TalraTra.Client.Modules.Printers;
using TalraTra.Client.Modules.RemoteCommands.Commands;
using TalraTra.Client.Modules.Snmp;
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.IO.Definition.Address;

namespace TalraTra.Client.Modules.RemoteCommands.Handlers
{
    /// <summary>
    /// The get or walk of SendGetOrWalkRemoteCommandHandler on a stored printer: its address,
    /// credentials and detection OIDs, and its configuration's SNMP settings (Port and Timeout
    /// override them when given). The result is zipped and uploaded the same way.
    /// </summary>
    public class SendGetOrWalkByPrinterConfigRemoteCommandHandler : RemoteCommandHandler<SendGetOrWalkByPrinterConfigRemoteCommand>
    {
        private readonly ISnmpOperationsService snmpOperationsService;
        private readonly IPrintersService printersService;
        private readonly ICustomerConfigurationsService customerConfigurationsService;
        private readonly ICustomersService customersService;
        private readonly IGrpcProxy proxy;
        private readonly ILogger<SendGetOrWalkByPrinterConfigRemoteCommandHandler> logger;

        public SendGetOrWalkByPrinterConfigRemoteCommandHandler(
            ISnmpOperationsService snmpOperationsService,
            IPrintersService printersService,
            ICustomerConfigurationsService customerConfigurationsService,
            ICustomersService customersService,
            IGrpcProxy proxy,
            ILogger<SendGetOrWalkByPrinterConfigRemoteCommandHandler> logger = null)
        {
            this.snmpOperationsService = snmpOperationsService;
            this.printersService = printersService;
            this.customerConfigurationsService = customerConfigurationsService;
            this.customersService = customersService;
            this.proxy = proxy;
            this.logger = logger ?? new NullLogger<SendGetOrWalkByPrinterConfigRemoteCommandHandler>();
        }

        public override async Task Handle(SendGetOrWalkByPrinterConfigRemoteCommand command, CancellationToken ct)
        {
            logger.LogInformation("SendGetOrWalkByPrinterConfigRemoteCommandHandler -> Handle - PrinterId: {PrinterId}", command.PrinterId);
            var customer = await customersService.GetById(command.CustomerId, ct)
                ?? throw new InvalidOperationException($"Customer {command.CustomerId} not found");
            var printer = await printersService.Get(new PrinterId(command.PrinterId.ToString()), new CustomerConfigurationId(command.CustomerConfigurationId), ct);
            if (printer == null || printer.CustomerId != command.CustomerId)
            {
                throw new InvalidOperationException($"Printer {command.PrinterId} of customer {command.CustomerId} not found");
            }
            var configuration = await customerConfigurationsService.Get(new CustomerConfigurationId(command.CustomerConfigurationId), ct)
                ?? throw new InvalidOperationException($"Customer configuration {command.CustomerConfigurationId} not found");

            var ip = printer.Environment.Ip;
            var common = configuration.GetCommonParm(ip, printer.Protocol());
            var sendTo = command.Timeout.HasValue
                ? new SnmpSendToOptions.Builder()
                    .With(OptionsSelector.Walk, command.Timeout, null)
                    .With(OptionsSelector.Get, command.Timeout, null)
                    .Build()
                : common.SendToOptions;
            common = new CommonParm(new EndPointAndOptions(command.Port.HasValue ? SnmpEndPoint.Factory.Create(ip, command.Port) : common.EndPoint, sendTo),
                common.ProtocolSettings, string.IsNullOrEmpty(command.ContentType) ? common.Encoding : System.Text.Encoding.GetEncoding(command.ContentType));

            var detectionOids = (printer.Environment.DetectionOids ?? Array.Empty<string>()).Select(SnmpOid.Factory.Create).ToArray();
            var rootOid = SnmpOid.Factory.Create(command.RootOid);
            OidValue[] resultSnmp = command.DoWalk
                ? await snmpOperationsService.WalkByPrinterConfiguration(common, detectionOids, rootOid, SnmpWalkOptions.Factory.Create(command.UseBulkWalk, command.MaxEntries ?? 10, false), ct)
                : await snmpOperationsService.GetByPrinterConfiguration(common, detectionOids, rootOid, ct);
            if (resultSnmp == null || !resultSnmp.Any())
            {
                throw new InvalidDataException("Printer is OFFLINE or SNMP not available by IpAddress or Hostname: " + ip);
            }

            Directory.CreateDirectory(AppDirectory.GetOrWalkFolder);
            string filename = Path.Combine(AppDirectory.GetOrWalkFolder, $"{command.CustomerId}_{ip}_get_or_walk.wlk");
            string zipName = Path.Combine(AppDirectory.GetOrWalkFolder, $"{command.CustomerId}_{ip}_get_or_walk.zip");
            File.Delete(zipName);
            try
            {
                File.WriteAllLines(filename, resultSnmp.Select(x => "." + x.Key + " = " + x.Value).ToArray());
                using (var zip = ZipFile.Open(zipName, ZipArchiveMode.Create))
                {
                    zip.CreateEntryFromFile(filename, Path.GetFileName(filename));
                }

                await proxy.SendWalk($"{command.CustomerId}_{ip}", zipName, customer, ct);
            }
            finally
            {
                File.Delete(filename);
                File.Delete(zipName);
            }
        }
    }
}
