using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Akka.Actor;
using Microsoft.Extensions.Logging;
using TalraTra.Client.Infrastructure;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.GrpcClient;
using TalraTra.Client.Modules.SshTunnel;

namespace TalraTra.Client.Modules.Environment;

public class RemoteWsActor : ReceiveActor
{
    private const int serverSshPort = 22;
    private Configuration configuration;

    public RemoteWsActor(Configuration configuration)
    {
        this.configuration = configuration;

        ReceiveAsync<Activate>(message => Handle(message, CancellationToken.None));
    }

    private string GetServerSshByStack(string stack)
    {
        if (!string.IsNullOrEmpty(configuration.Relay?.RelayHost))
            return configuration.Relay.RelayHost;
        if (stack != null && stack.Equals("US", StringComparison.InvariantCultureIgnoreCase))
            return "ssh-us.relay.example";
        else
            return "ssh-eu.relay.example";
    }

    private string GetServerThumbprint(string stack)
    {
        if (!string.IsNullOrEmpty(configuration.Relay?.RelayHostKey))
            return configuration.Relay.RelayHostKey;
        if (stack != null && stack.Equals("US", StringComparison.InvariantCultureIgnoreCase))
            return "ecdsa-sha2-nistp256 AAAAE2VjZHNhLXNoYTItbmlzdHAyNTYAAAAIbmlzdHAyNTYAAABBBJ4dX7qx8ZzW8ubHXNtDXSqq24vducZyesyUKUi8OTkPN+4rjxWhJ1Y3WSfyGAVfrknn4Mc29EJEYxHJnWBBFNU=";
        else
            return "ecdsa-sha2-nistp256 AAAAE2VjZHNhLXNoYTItbmlzdHAyNTYAAAAIbmlzdHAyNTYAAABBBB0DJJZw4JVn4Fx8Wiueqi+cqmocfHNp9s1lv3o+6+qgxLxuk0DsBfsMOh7dXFMLqbNEEPR9KrvE+shi8PXwiQk=";
    }
    private string GetServerSshIpAddressByStack(string stack)
    {
        if (stack != null && stack.Equals("US", StringComparison.InvariantCultureIgnoreCase))
            return "203.0.113.10";
        else
            return "203.0.113.20";
    }

    private async Task Handle(Activate message, CancellationToken ct)
    {
        int relayPort = configuration.Relay?.RelayPort > 0 ? configuration.Relay.RelayPort : serverSshPort;
        OpenSshClient openSshClient = new OpenSshClient(GetServerSshByStack(configuration.MpsStack), relayPort, GetServerThumbprint(configuration.MpsStack),
                                                        configuration.CompactSessionId, new FileInfo(AppDirectory.PrivateKeyFile).FullName);

        try
        {
            configuration.Logger.LogInformation("RemoteWsActor.Handle -> Check Fingerprint - ipaddress: {ipaddress}", configuration.PrinterIp);

            // A relay of the settings is known by its name alone, with its port when that is not 22.
            string hostRecord = string.IsNullOrEmpty(configuration.Relay?.RelayHost)
                ? $"{GetServerSshByStack(configuration.MpsStack)},{GetServerSshIpAddressByStack(configuration.MpsStack)} {GetServerThumbprint(configuration.MpsStack)}"
                : $"{(relayPort == serverSshPort ? configuration.Relay.RelayHost : $"[{configuration.Relay.RelayHost}]:{relayPort}")} {GetServerThumbprint(configuration.MpsStack)}";
            string knownHostsFile = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), ".ssh", "known_hosts");
            FileInfo fileInfo = new FileInfo(knownHostsFile);
            bool appendRecord = false;
            if (!fileInfo.Exists)
            {
                appendRecord = true;
                if (!fileInfo.Directory.Exists)
                {
                    fileInfo.Directory.Create();
                }
            }
            else
            {
                if (!File.ReadAllText(knownHostsFile).Contains(hostRecord))
                {
                    appendRecord = true;
                }
            }

            if (appendRecord)
            {
                File.AppendAllLines(knownHostsFile, new[] { hostRecord });
            }

            Uri requestUri = null;
            int portToUse = 0;
            var portToCheck = new List<int>();
            if (configuration.PrinterPort > 0)
                portToCheck.Add(configuration.PrinterPort);

            portToCheck.AddRange(configuration.PrinterPorts);

            configuration.Logger.LogDebug("RemoteWsActor -> Ports to check " + String.Join(',', portToCheck));

            foreach (var port in portToCheck)
            {
                var (httpStatus, isOkForPrinterPort, basePortLocation) = await CheckPrinterWebResponse(configuration.PrinterIp, port, configuration.UseSsl);
                if (isOkForPrinterPort)
                {
                    configuration.Logger.LogInformation($"RemoteWsActor -> CheckPrinterPort  on:{port} goto:{basePortLocation.Port} location:{basePortLocation} success");

                    requestUri = basePortLocation;
                    portToUse = basePortLocation.Port;
                    break;
                }
                else
                {
                    configuration.Logger.LogDebug($"RemoteWsActor -> CheckPrinterPort {port} failed - Status Code: {httpStatus}");
                }
            }

            if (portToUse == 0 &&
                RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
            {
                foreach (var port in portToCheck)
                {
                    if (CheckPrinterPortResponse(configuration.PrinterIp, port, 1, 2))
                    {
                        portToUse = port;
                        break;
                    }
                }
            }

            if (portToUse == 0)
            {
                throw new InvalidOperationException($"Unable to access the printer web page on port: {configuration.PrinterPort} and printerPorts are: {String.Join(",", portToCheck)}");
            }

            configuration.Logger.LogDebug($"RemoteWsActor.Handle -> CheckSshPortOpen - ipaddress: {configuration.PrinterIp}, SshTestRetries: {configuration.SshTestRetries}, SshTestTimeout: {configuration.SshTestTimeout}");

            if (!openSshClient.CheckSshPortOpen(configuration.SshTestRetries, configuration.SshTestTimeout))
            {
                configuration.Logger.LogError("RemoteWsActor.Handle -> CheckSshPortOpen - ipaddress: {ipaddress}", configuration.PrinterIp);
                throw new Exception("Check Ssh Port Open failed");
            }

            configuration.Logger.LogInformation("RemoteWsActor.Handle -> OpenTunnel - ipaddress: {ipaddress}, port: {portToUse}", configuration.PrinterIp, portToUse);

            await configuration.GrpcProxy.SshTunnelSetAsOpen(configuration.CommandId, configuration.SessionId, portToUse, requestUri, ct);

            openSshClient.OpenTunnel(configuration.PrinterIp, portToUse, configuration.SshServerForwardPort, 10, configuration.Logger);

            configuration.Logger.LogInformation("RemoteWsActor.Handle -> TunnelClosed - ipaddress: {ipaddress}", configuration.PrinterIp);

        }
        catch (Exception ex)
        {
            configuration.Logger.LogError(ex, "RemoteWsActor.Handle -> OpenTunnel - {message} - ipaddress: {ipaddress}", ex.Message, configuration.PrinterIp);
            await configuration.GrpcProxy.SshTunnelSetInError(configuration.CommandId, configuration.SessionId, ex.Message, ct);
        }
    }

    private async Task<(HttpStatusCode StatusCode, bool IsSuccessStatusCode, Uri RequestMessageUri)> CheckPrinterWebResponse(string host, int port, bool useSsl)
    {
        configuration.Logger.LogDebug($"RemoteWsActor.Handle -> CheckResponseAsync: {host}:{port}");
        try
        {
            UriBuilder uriBuilder = new UriBuilder()
            {
                Scheme = useSsl || port == 443 ? "https" : "http",
                Host = host,
                Port = port,
                Path = "/"
            };
            using var httpHandler = new HttpClientHandler();
            httpHandler.ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator;
            using HttpClient http = new HttpClient(httpHandler);
            http.Timeout = TimeSpan.FromSeconds(10);

            HttpResponseMessage httpResponseMessage = await http.GetAsync(uriBuilder.ToString());
            var requestMessageUri = httpResponseMessage?.RequestMessage?.RequestUri;
            return new(httpResponseMessage.StatusCode, httpResponseMessage.IsSuccessStatusCode, requestMessageUri);
        }
        catch (Exception ex)
        {
            configuration.Logger.LogError(ex, $"RemoteWsActor.Handle -> CheckResponse: {host}:{port}");
        }

        return new(0, false, null);
    }

    private bool CheckPrinterPortResponse(string host, int port, int retries, int timeout)
    {
        configuration.Logger.LogDebug($"RemoteWsActor.Handle -> CheckPrinterPortResponse: {host}:{port}");

        for (int i = 0; i < retries; i++)
        {
            try
            {
                using var telnet = new TcpClient();
                var result = telnet.BeginConnect(host, port, null, null);
                result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(timeout));
                if (telnet.Connected)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                configuration.Logger.LogError(ex, $"RemoteWsActor.Handle -> CheckPrinterPortResponse: {host}:{port}");
            }
        }

        return false;
    }

    protected override void PreStart()
    {
        Self.Tell(Activate.Instance);
    }

    public record Configuration(string CommandId,
                                string PrinterIp,
                                int PrinterPort,
                                int[] PrinterPorts,
                                string SessionId,
                                string CompactSessionId,
                                int SshServerForwardPort,
                                int SshTestRetries,
                                int SshTestTimeout,
                                bool UseSsl,
                                string MpsStack,
                                ICustomerSettingsProvider CustomerCodeProvider,
                                IGrpcProxy GrpcProxy,
                                ILogger<RemoteWsActor> Logger,
                                RemoteWsSettings Relay = null);
}
