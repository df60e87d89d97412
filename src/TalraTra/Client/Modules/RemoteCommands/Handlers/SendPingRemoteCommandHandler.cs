/*
 * Pings a device ten times and uploads the results as a text file for the command's customer. A
 * hostname is resolved to its first IPv4 address, and the customer record supplies the code used
 * in the file name and the upload name. The file is written to the shared get-or-walk folder and
 * removed after the upload attempt, whether it succeeds or not.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Client.Infrastructure;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.GrpcClient;
using TalraTra.Client.Modules.RemoteCommands.Commands;
using TalraTra.Client.Modules.Snmp.PridaNor.Abstraction;

namespace TalraTra.Client.Modules.RemoteCommands.Handlers
{
    public class SendPingRemoteCommandHandler : RemoteCommandHandler<SendPingRemoteCommand>
    {
        private readonly ILogger<SendPingRemoteCommandHandler> logger;
        private readonly IGrpcProxy proxy;
        private ICustomersRepository customersRepository;
        private readonly IDnsLookup dnsLookup;

        public SendPingRemoteCommandHandler(
            IGrpcProxy proxy,
            ICustomersRepository customersRepository,
            IDnsLookup dnsLookup,
            ILogger<SendPingRemoteCommandHandler> logger = null)
        {
            this.proxy = proxy;
            this.customersRepository = customersRepository;
            this.dnsLookup = dnsLookup;
            this.logger = logger ?? new NullLogger<SendPingRemoteCommandHandler>();
        }
        public override async Task Handle(SendPingRemoteCommand command, CancellationToken ct)
        {
            this.logger.LogInformation("SendPingRemoteCommandHandler -> Handle - IpAddress : {IpAddress}", command.IpAddress);

            IPAddress ipAddress = null;

            // A hostname with no DNS entry, or with only non-IPv4 addresses, throws
            // InvalidDataException instead of pinging.
            if (!IPAddress.TryParse(command.IpAddress, out ipAddress))
            {
                // try to get hostname
                var hostEntry = await dnsLookup.GetHostEntryAsync(command.IpAddress, ct);
                if (hostEntry == null)
                {
                    throw new InvalidDataException("Hostname not found: " + command.IpAddress);
                }

                ipAddress = hostEntry.AddressList.Where(x => x.AddressFamily == AddressFamily.InterNetwork).FirstOrDefault();
                if (ipAddress == null)
                {
                    throw new InvalidDataException("IpAddress not valid or IpAddress not found as Hostname: " + command.IpAddress);
                }
            }

            // The customer may be null; the ?. accesses then leave the code part of both names
            // empty.
            CustomerInfo customerInfo = await customersRepository.Get(command.CustomerId);

            if (!Directory.Exists(AppDirectory.GetOrWalkFolder))
            {
                Directory.CreateDirectory(AppDirectory.GetOrWalkFolder);
            }

            // Colons from the sortable UTC timestamp (and any in the address text) become
            // underscores, as colons are not allowed in Windows file names.
            string fileName = $"{customerInfo?.CustomerCode}_{command.IpAddress}_{DateTime.UtcNow.ToString("s")}_PING.TXT".Replace(":", "_");
            string filePath = Path.Combine(AppDirectory.GetOrWalkFolder, fileName);

            ClearFolder(filePath);

            // Pings run one after another, each with a 50 ms timeout and a 32-byte buffer. Every
            // attempt yields one line, so the file always has ten lines. An exception becomes a
            // line carrying the inner message, so one failure does not stop the rest.
            List<string> pingList = Enumerable.Range(1, 10).Select(_ =>
            {
                try
                {
                    byte[] buffer = new byte[32];
                    using Ping pingSender = new Ping();

                    PingReply result = pingSender.Send(ipAddress, 50, buffer);

                    if (result != null && result.Status == IPStatus.Success)
                        return $"{ipAddress}: {result.RoundtripTime} ms ({DateTime.Now.ToString("hh:mm:ss")})";

                    // Non-success outcomes such as TimedOut are written by status name; times are
                    // local and in 12-hour form.
                    return $"{ipAddress}: {result.Status} ({DateTime.Now.ToString("hh:mm:ss")})";
                }
                catch (Exception ex)
                {
                    return (ex.InnerException ?? ex).Message + " (" + DateTime.Now.ToString("hh:mm:ss") + ")";
                }
            }).ToList();

            File.WriteAllLines(filePath, pingList.Select(x => "." + x).ToArray());

            // The finally block deletes the file even when the upload throws, unlike the get/walk
            // handler.
            try
            {
                await proxy.SendPing($"{customerInfo?.CustomerCode}_{command.IpAddress}", filePath, customerInfo, ct);
            }
            finally
            {
                ClearFolder(filePath);
            }
        }

        private static void ClearFolder(string filename)
        {
            if (File.Exists(filename))
            {
                File.Delete(filename);
            }
        }
    }
}
