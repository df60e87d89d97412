/*
 * Hands out a cached gRPC DcaClient built from the customer settings and rebuilds its channel
 * whenever those settings change. Command and Query both go through ValidateClient, which takes a
 * one-slot semaphore, reads the settings into a ChannelConfig record and compares it by value with
 * the cached one. On a difference the old channel is disposed and a new channel and client are
 * created. The callback runs after the semaphore is released, so the lock covers only the check
 * and rebuild.
 */
using Grpc.Core;
using Grpc.Net.Client;
using Grpc.Net.Client.Web;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Utilities;
using static TalraTra.Server.DTO.Protos.Dca;
using System.Net;

namespace TalraTra.Client.Modules.GrpcClient;
public class DcaClientHandlerNew : IDcaClientHandler, IDisposable
{

    private readonly ICustomerSettingsProvider customerSettingsProvider;
    private readonly ICryptService cryptService;
    /// <summary>
    /// Record equality lets IsChanged detect a change in any one of these five values.
    /// </summary>
    private record ChannelConfig(string BackendUrl, string ProxyServer, int ProxyPort, string ProxyUsername, string ProxyPassword);
    private record ClientData(GrpcChannel GrpcChannel, ChannelConfig ChannelConfig, DcaClient DcaClient);
    private ClientData? Info;
    /// <summary>
    /// One-slot lock, so only one caller at a time checks and rebuilds Info.
    /// </summary>
    private readonly SemaphoreSlim sync = new(1, 1);
    public DcaClientHandlerNew(ICustomerSettingsProvider customerSettingsProvider, ICryptService cryptService)
    {
        this.customerSettingsProvider = customerSettingsProvider;
        this.cryptService = cryptService;
    }
    private DcaClient ValidateClientRaw()
    {
        static GrpcChannelOptions ComposeGrpcChannelOptions(ChannelConfig config, ICryptService cryptService)
        {
            WebProxy? proxy = null;
            if (config.ProxyServer is { } proxyServer && !string.IsNullOrEmpty(proxyServer))
            {
                proxy = new WebProxy
                {
                    Address = new Uri($"http://{proxyServer}:{config.ProxyPort}"),
                };
                // Credentials are attached only for a non-empty username; both stored values are
                // decrypted, and a null decrypted password becomes an empty string.
                if (config.ProxyUsername is { } proxyUsername && !string.IsNullOrEmpty(proxyUsername))
                {
                    proxy.UseDefaultCredentials = false;
                    proxy.Credentials = new NetworkCredential(cryptService.Decrypt(proxyUsername), cryptService.Decrypt(config.ProxyPassword) ?? "");
                }
            }
            if (proxy is not null)
            {
                // Only the proxied case supplies its own handler; otherwise the channel keeps its
                // default handler.
                GrpcWebHandler httpHandler = new(new HttpClientHandler { Proxy = proxy });
                return new GrpcChannelOptions { HttpHandler = httpHandler };
            }
            return new GrpcChannelOptions { };
        }
        static GrpcChannel ComposeGrpcChannel(ChannelConfig channelConfig, ICryptService cryptService)
        {
            return GrpcChannel.ForAddress(channelConfig.BackendUrl, ComposeGrpcChannelOptions(channelConfig, cryptService));
        }
        // A null Info also counts as changed, so the first call falls through to building; an
        // outdated channel is disposed before it is replaced.
        if(IsChanged(customerSettingsProvider, Info))
        {
            if(Info is not null)
            {
                Info.GrpcChannel?.Dispose();
            }
            Info = null;
        }
        if (Info is null)
        {
            var channelConfig = GetConfig(customerSettingsProvider);
            var channel = ComposeGrpcChannel(channelConfig, this.cryptService);
            var client = new DcaClient(channel);
            Info = new ClientData(channel, channelConfig, client);
        }
        return Info.DcaClient;
    }
    private DcaClient ValidateClient()
    {
        try
        {
            // Wait blocks the calling thread, even inside the async Command and Query, until the
            // slot frees.
            sync.Wait();
            return ValidateClientRaw();
        }
        finally
        {
            sync.Release();
        }
    }
    public async Task Command(Func<DcaClient, Task> getResult)
    {
        var dcaClient = ValidateClient();
        await getResult(dcaClient);
    }
    public async Task<T> Query<T>(Func<DcaClient, Task<T>> getResult)
    {
        var dcaClient = ValidateClient();
        return await getResult(dcaClient);
    }
    /// <summary>
    /// Disposes only the channel cached at that moment; if no call ever ran there is nothing to
    /// dispose.
    /// </summary>
    public void Dispose()
    {
        if(Info is not null)
        {
            Info.GrpcChannel.Dispose();
        }
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Settings are read again on every call, so each Command or Query sees their current values.
    /// </summary>
    private static bool IsChanged(ICustomerSettingsProvider customerSettingsProvider, ClientData? info)
    {
        if (info is null) return true;
        else
            return GetConfig(customerSettingsProvider) != info.ChannelConfig;
    }
    private static ChannelConfig GetConfig(ICustomerSettingsProvider configuration)
    {
        return new ChannelConfig(
            configuration.BackendUrl(),
            configuration.ProxyServer(),
            configuration.ProxyPort(),
            configuration.ProxyUsername(),
            configuration.ProxyPassword()
            );
    }
}
