/*
 * Exposes the DcaClient gRPC calls through the client interfaces without calling them directly.
 * Each RPC method wraps one call in a lambda and passes it to the injected IDcaClientHandler,
 * which supplies the DcaClient and runs the lambda. Calls whose reply the caller needs go through
 * Query<T>, which returns the handler's result. Calls that only need to complete go through
 * Command. The handler is the only shared state, and it is disposed together with this object.
 */
using Grpc.Core;
using TalraTra.Server.DTO.Protos;
using static TalraTra.Server.DTO.Protos.Dca;

namespace TalraTra.Client.Modules.GrpcClient
{
    public class GrpcClientNew : IGrpcClient, IGrpcClientCommand, IGrpcClientQuery, IDisposable
    {
        /// <summary>
        /// The single collaborator that decides which DcaClient each lambda receives and how the
        /// call is executed; this class disposes it in Dispose(bool), so callers should treat it as
        /// owned here.
        /// </summary>
        private readonly IDcaClientHandler dcaClientHandler;

        #region Disposable
        /// <summary>
        /// Becomes true after the first disposal, so later Dispose calls skip disposing the handler
        /// a second time.
        /// </summary>
        private bool disposedValue;
        #endregion


        public GrpcClientNew(IDcaClientHandler dcaClientHandler)
        {
            this.dcaClientHandler = dcaClientHandler;
        }

        #region Private methods

        /// <summary>
        /// Nothing flows back to the caller; the returned task completes when the handler's Command
        /// task does.
        /// </summary>
        private async Task Command(Func<DcaClient, Task> getResult)
        {
            await dcaClientHandler.Command(getResult);
        }

        /// <summary>
        /// Passes back whatever the handler's Query produces, where T is the response message type
        /// of the wrapped RPC.
        /// </summary>
        private async Task<T> Query<T>(Func<DcaClient, Task<T>> getResult)
        {
            return await dcaClientHandler.Query<T>(getResult);
        }

        #endregion

        #region GrpcClientQuery
        /// <summary>
        /// Routed as a query because the caller needs the RegistrationResponse.
        /// </summary>
        public async Task<Server.DTO.Protos.RegistrationResponse> PostRegistrationAsync(RegistrationRequest request, CallOptions options)
        {
            return await Query(async client =>
            {
                return await client.PostRegistrationAsync(request, options);
            });
        }
        #endregion


        #region GrpcClientCommand
        /// <summary>
        /// Request and options are forwarded unchanged; the call's reply is awaited so the task
        /// ends only when the RPC does, but the response message is discarded.
        /// </summary>
        public async Task PostEnvironmentDataAsync(PostEnvironmentDataRequest request, CallOptions options)
        {
            await Command(async client =>
            {
                await client.PostEnvironmentDataAsync(request, options);
            });
        }

        public async Task PostCheckEndpointsAsync(CheckEndpointsRequest request, CallOptions options)
        {
            await Command(async client =>
            {
                await client.PostCheckEndpointsAsync(request, options);
            });
        }

        /// <summary>
        /// The deadline, headers and cancellation token carried in options apply to this one RPC
        /// only.
        /// </summary>
        public async Task<DiscoveryRulesResponse> GetDiscoveryRulesAsync(DiscoveryRulesRequest request, CallOptions options)
        {
            return await Query(async client =>
            {
                return await client.GetDiscoveryRulesAsync(request, options);
            });
        }

        /// <summary>
        /// The caller supplies no request here; a fresh empty VoidRequest is built on each call
        /// because the RPC signature still requires a message.
        /// </summary>
        public async Task<CustomerOverridesResponse> GetCustomerOverridesAsync(CallOptions options)
        {
            return await Query(async client =>
            {
                return await client.GetCustomerOverridesAsync(new VoidRequest(), options);
            });
        }

        public async Task<CustomerExclusionsResponse> GetCustomerExclusionsAsync(CallOptions options)
        {
            return await Query(async client =>
            {
                return await client.GetCustomerExclusionsAsync(new VoidRequest(), options);
            });
        }

        public async Task<CustomerConfigurationResponse> GetCustomerConfigurationsAsync(CallOptions options)
        {
            return await Query(async client =>
            {
                return await client.GetCustomerConfigurationsAsync(new VoidRequest(), options);
            });
        }

        public async Task<PingResponse> GetPingAsync(PingRequest request, CallOptions options)
        {
            return await Query(async client =>
            {
                return await client.GetPingAsync(request, options);
            });
        }

        public async Task<OidTableResponse> GetOidTableAsync(OidTableRequest request, CallOptions options)
        {
            return await Query(async client =>
            {
                return await client.GetOidTableAsync(request, options);
            });
        }

        /// <summary>
        /// Uses the same request and response types as GetOidTableAsync but invokes a different RPC
        /// on the client.
        /// </summary>
        public async Task<OidTableResponse> GetZebraSettingsAsync(OidTableRequest request, CallOptions options)
        {
            return await Query(async client =>
            {
                return await client.GetZebraSettingsAsync(request, options);
            });
        }

        public async Task PostPrinterDataAsync(PrinterDataRequest request, CallOptions options)
        {
            await Command(async client =>
            {
                await client.PostPrinterDataAsync(request, options);
            });
        }

        public async Task PostHPLFPDataAsync(HPLFPDataRequest request, CallOptions options)
        {
            await Command(async client =>
            {
                await client.PostHPLFPDataAsync(request, options);
            });
        }

        /// <summary>
        /// Although this posts data, it goes through Query because the server's PrinterResponse is
        /// returned to the caller.
        /// </summary>
        public async Task<PrinterResponse> PostDiscoveredPrinterAsync(PostDiscoveredPrinterRequest request, CallOptions options)
        {
            return await Query(async client =>
            {
                return await client.PostDiscoveredPrinterAsync(request, options);
            });
        }

        public async Task PostWalkAsync(PostWalkRequest request, CallOptions options)
        {
            await Command(async client =>
            {
                await client.PostWalkAsync(request, options);
            });
        }

        public async Task PostLogsAsync(PostLogsRequest request, CallOptions options)
        {
            await Command(async client =>
            {
                await client.PostLogsAsync(request, options);
            });
        }

        /// <summary>
        /// This and the following command-style RPCs use Query, so the server's typed response
        /// reaches the caller.
        /// </summary>
        public async Task<DcaCommandResponse> DcaCommandAsync(DcaCommandRequest request, CallOptions options)
        {
            return await Query(async client =>
            {
                return await client.DcaCommandAsync(request, options);
            });
        }

        public async Task<JamcCommandResponse> JamcCommandAsync(JamcCommandRequest request, CallOptions options)
        {
            return await Query(async client =>
            {
                return await client.JamcCommandAsync(request, options);
            });
        }

        public async Task<UpCommandResponse> UpCommandAsync(UpCommandRequest request, CallOptions options)
        {
            return await Query(async client =>
            {
                return await client.UpCommandAsync(request, options);
            });
        }

        public async Task<UpRegistrationCommandResponse> UpRegistrationCommandAsync(UpRegistrationCommandRequest request, CallOptions options)
        {
            return await Query(async client =>
            {
                return await client.UpRegistrationCommandAsync(request, options);
            });
        }

        public async Task<UpdateJamcRegistrationResponse> UpdateJamcRegistrationAsync(UpdateJamcRegistrationRequest request, CallOptions options)
        {
            return await Query(async client =>
            {
                return await client.UpdateJamcRegistrationAsync(request, options);
            });
        }

        /// <summary>
        /// Unlike the customer getters above, the caller passes the VoidRequest in.
        /// </summary>
        public async Task<HealthResponse> HealthAsync(VoidRequest request, CallOptions options)
        {
            return await Query(async client =>
            {
                return await client.HealthAsync(request, options);
            });
        }

        public async Task<MqttConfigurationResponse> GetRemoteMqttConfigurationAsync(MqttConfigurationRequest request, CallOptions options)
        {
            return await Query(async client =>
            {
                return await client.GetRemoteMqttConfigurationAsync(request, options);
            });
        }

        public async Task PostPaperCutDataAsync(PostPaperCutDataRequest request, CallOptions options)
        {
            await Command(async client =>
            {
                await client.PostPaperCutDataAsync(request, options);
            });
        }

        public async Task UpdateRemoteCommandAsync(UpdateRemoteCommandRequest request, CallOptions options)
        {
            await Command(async client =>
            {
                await client.UpdateRemoteCommandAsync(request, options);
            });
        }

        public async Task SshTunnelSetInErrorAsync(SshTunnelSetInErrorRequest request, CallOptions options)
        {
            await Command(async client =>
            {
                await client.SshTunnelSetInErrorAsync(request, options);
            });
        }

        public async Task SshTunnelSetAsOpenAsync(SshTunnelSetAsOpenRequest request, CallOptions options)
        {
            await Command(async client =>
            {
                await client.SshTunnelSetAsOpenAsync(request, options);
            });
        }

        public async Task SendPingAsync(SendPingRequest request, CallOptions options)
        {
            await Command(async client =>
            {
                await client.SendPingAsync(request, options);
            });
        }

        public async Task NotifyEndOfDiscoveryAsync(NotifyEndOfDiscoveryRequest request, CallOptions options)
        {
            await Command(async client =>
            {
                await client.NotifyEndOfDiscoveryAsync(request, options);
            });
        }

        public async Task UpdateOperationAsync(UpdateOperationRequest request, CallOptions options)
        {
            await Command(async client =>
            {
                await client.UpdateOperationAsync(request, options);
            });
        }

        /// <summary>
        /// Makes a client-streaming call: it opens one call, writes the chunks in list order, ends
        /// the stream, then waits for the server's single reply.
        /// </summary>
        public async Task UploadLogs(IList<UploadLogsRequest> chunks, CallOptions options)
        {
            await Command(async client =>
            {
                // The using block disposes the call when the block exits, including when a write
                // or the response throws.
                using (var call = client.UploadLogs(options))
                {
                    // An empty list writes nothing, but the stream is still completed and the
                    // reply is still awaited.
                    foreach (var chunk in chunks)
                    {
                        // Each write is awaited before the next starts, because a gRPC request
                        // stream allows only one pending write at a time.
                        await call.RequestStream.WriteAsync(chunk);
                    }

                    // Tells the server that no more chunks follow; a server that reads to the end
                    // of the stream replies only after this.
                    await call.RequestStream.CompleteAsync();

                    // Awaiting the response is what surfaces the final call status; with
                    // Grpc.Core, a non-OK status throws RpcException here.
                    await call.ResponseAsync;
                }
            });
        }
        #endregion

        #region Dispose
        /// <summary>
        /// With disposing set to true, the handler is released; with false, only the flag is set
        /// and managed objects are left alone. The flag makes repeated calls no-ops.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    dcaClientHandler.Dispose();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            // Tells the runtime not to run a finalizer for this object, since cleanup has already
            // happened; this matters for any subclass that adds one.
            GC.SuppressFinalize(this);
        }
        #endregion

    }
}
