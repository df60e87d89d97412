/*
 * Runs an SNMP get or walk against a device named by IP address or hostname, writes the returned
 * OID/value pairs to a text file, zips that file and sends the zip through the gRPC proxy for the
 * command's customer. Handle takes a fixed path: resolve the target, prepare the shared folder,
 * query SNMP, write and compress, upload, then delete both files. The file names depend only on
 * customer id and parsed address, so a later run for the same target reuses and first clears them.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Client.Infrastructure;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.GrpcClient;
using TalraTra.Client.Modules.HttpLocalClient;
using TalraTra.Client.Modules.HttpProxyClient;
using TalraTra.Client.Modules.RemoteCommands.Commands;
using TalraTra.Client.Modules.Snmp;
using TalraTra.Client.Modules.Snmp.PridaNor.Abstraction;
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.IO.Definition.Address;

namespace TalraTra.Client.Modules.RemoteCommands.Handlers
{
    public class SendGetOrWalkRemoteCommandHandler : RemoteCommandHandler<SendGetOrWalkRemoteCommand>
    {
        private readonly ISnmpOperationsService snmpOperationsService;
        private readonly ICustomersRepository customersRepository;
        private readonly IDnsLookup dnsLookup;
        private readonly IGrpcProxy proxy;
        private readonly ILogger<SendGetOrWalkRemoteCommandHandler> logger;
        public SendGetOrWalkRemoteCommandHandler(
            ISnmpOperationsService snmpOperationsService,
            IGrpcProxy proxy,
            ICustomersRepository customersRepository,
            IDnsLookup dnsLookup,
            ILogger<SendGetOrWalkRemoteCommandHandler> logger = null)
        {
            this.snmpOperationsService = snmpOperationsService;
            this.customersRepository = customersRepository;
            this.dnsLookup = dnsLookup;
            this.proxy = proxy;
            // Without an injected logger, a NullLogger is used so the logging calls never need a
            // null check.
            this.logger = logger ?? new NullLogger<SendGetOrWalkRemoteCommandHandler>();
        }
        public override async Task Handle(SendGetOrWalkRemoteCommand command, CancellationToken ct)
        {
            logger.LogInformation("SendGetOrWalkRemoteCommandHandler -> Handle - IpAddress: {IpAddress}", command.IpAddress);

            IPAddress ipAddress = null;
            // A literal IP address is used directly; otherwise the text is checked through DNS,
            // and a failed check ends the command quietly, with nothing sent and no exception.
            if (!IPAddress.TryParse(command.IpAddress, out ipAddress))
            {
                if (!await dnsLookup.Verify(command.IpAddress, ct))
                {
                    return;
                }
            }

            if (!Directory.Exists(AppDirectory.GetOrWalkFolder))
            {
                Directory.CreateDirectory(AppDirectory.GetOrWalkFolder);
            }

            string filename = Path.Combine(AppDirectory.GetOrWalkFolder, $"{command.CustomerId}_{ipAddress}_get_or_walk.wlk");
            string zipName = Path.Combine(AppDirectory.GetOrWalkFolder, $"{command.CustomerId}_{ipAddress}_get_or_walk.zip");

            // Leftovers from an earlier run must go first, because ZipFile.Open in Create mode
            // refuses to open a path that already exists.
            ClearFolderWalk(filename, zipName);

            // The version text is upper-cased before the factory gets it, so "v2c" and "V2C" are
            // treated alike.
            string snmpVersion = command.Version.ToUpper();
            IProtocolSettings protocolSettings = ProtocolSettings.Factory.Create(snmpVersion, command.Community, command.AuthenticationPassword, command.AuthenticationProtocol, command.PrivacyPassword, command.PrivacyProtocol, command.Username, command.ContextName);
            var endpoint = SnmpEndPoint.Factory.Create(command.IpAddress, command.Port);
            // Walk and get both get the command's timeout, so it applies whichever operation
            // DoWalk selects.
            var sendTo = new SnmpSendToOptions.Builder()
                .With(OptionsSelector.Walk, command.Timeout, null)
                .With(OptionsSelector.Get, command.Timeout, null)
                .Build();
            var commonParms = new CommonParm(new EndPointAndOptions(endpoint, sendTo), protocolSettings, EncodingHelper.GetEncoding(command.ContentType));

            // DoWalk picks a walk below RootOid, which can return many pairs; otherwise a single
            // get of that OID is made.
            OidValue[] resultSnmp = command.DoWalk
                ? await this.snmpOperationsService.Walk(commonParms, SnmpOid.Factory.Create(command.RootOid), SnmpWalkOptions.Factory.Create(true, 10, false), ct)
                : await this.snmpOperationsService.Get(commonParms, SnmpOid.Factory.Create(command.RootOid), ct);

            // An empty or null result throws before any file is written, so the caller sees the
            // failure and nothing is uploaded.
            if (resultSnmp == null || !resultSnmp.Any())
            {
                logger.LogWarning("SendGetOrWalkRemoteCommandHandler -> Printer is OFFLINE or SNMP not available by IpAddress or Hostname: {IpAddress}", command.IpAddress);
                throw new InvalidDataException("Printer is OFFLINE or SNMP not available by IpAddress or Hostname: " + command.IpAddress);
            }

            // Each pair becomes one line with a leading dot, e.g. key 1.2.3 and value 7 give
            // ".1.2.3 = 7".
            File.WriteAllLines(filename, resultSnmp.Select(x => "." + x.Key + " = " + x.Value).ToArray());

            // The archive holds exactly one entry, stored under the bare file name without the
            // folder path.
            using (var zip = ZipFile.Open(zipName, ZipArchiveMode.Create))
            {
                zip.CreateEntryFromFile(filename, Path.GetFileName(filename));
            }

            CustomerInfo customer = await this.customersRepository.Get(command.CustomerId);

            await proxy.SendWalk($"{command.CustomerId}_{ipAddress}", zipName, customer, ct);

            // Cleanup runs only after a successful send; if an earlier step throws, the files stay
            // until the next run clears them.
            ClearFolderWalk(filename, zipName);
        }

        /// <summary>
        /// Deletes the zip and then the text file, skipping any that is not there.
        /// </summary>
        private static void ClearFolderWalk(string filename, string zipName)
        {
            if (File.Exists(zipName))
            {
                File.Delete(zipName);
            }
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
        }
    }
}
