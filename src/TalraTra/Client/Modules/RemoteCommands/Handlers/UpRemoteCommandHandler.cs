/*
 * Handles a remote update command in a fixed order. It loads the customer, asks the gRPC proxy for
 * a download URL for the named command, passes that URL with the HTTP proxy to
 * ModulePackage.DownloadAndExtract, and then calls the local monitor client's DcaUpdate with the
 * command name and its Otp. A missing customer or an empty URL ends the run with an exception
 * before any download starts.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.GrpcClient;
using TalraTra.Client.Modules.HttpLocalClient;
using TalraTra.Client.Modules.HttpProxyClient;
using TalraTra.Client.Modules.RemoteCommands.Commands;

namespace TalraTra.Client.Modules.RemoteCommands.Handlers
{
    /// <summary>
    /// Updates the module Command names as the Dca command does: asks the backend for the package
    /// (UpCommand), downloads it, extracts it to downloads/&lt;module&gt;/extract and asks the monitor
    /// to install it.
    /// </summary>
    public class UpRemoteCommandHandler : RemoteCommandHandler<UpRemoteCommand>
    {
        private readonly ICustomersRepository customerRepository;
        private readonly IHttpProxy httpProxy;
        private readonly IGrpcProxy grpcProxy;
        private readonly IHttpLocalClient monitorClient;
        private readonly ILogger<UpRemoteCommandHandler> logger;
        public UpRemoteCommandHandler(
            ICustomersRepository customerRepository,
            IHttpProxy httpProxy,
            IGrpcProxy grpcProxy,
            IHttpLocalClient monitorClient,
            ILogger<UpRemoteCommandHandler> logger = null)
        {
            this.customerRepository = customerRepository;
            this.httpProxy = httpProxy;
            this.grpcProxy = grpcProxy;
            this.monitorClient = monitorClient;
            this.logger = logger ?? new NullLogger<UpRemoteCommandHandler>();
        }
        public override async Task Handle(UpRemoteCommand command, CancellationToken ct)
        {
            logger.LogInformation("Handle Up RemoteCommand - command: {command}", command.Command);
            // UpCommand needs the customer, so a null result throws here instead of being passed
            // on.
            var customer = await customerRepository.Get(command.CustomerId)
                ?? throw new InvalidOperationException($"Customer {command.CustomerId} not found");

            var url = await grpcProxy.UpCommand(command.Command, command.DateRequest, customer, ct);
            // A null URL and an empty URL both mean no package is available.
            if (string.IsNullOrEmpty(url))
            {
                throw new InvalidOperationException($"No download for {command.Command}");
            }

            await ModulePackage.DownloadAndExtract(httpProxy, command.Command, url);
            // This runs only after DownloadAndExtract completes. An exception there skips the
            // monitor call.
            await monitorClient.DcaUpdate(command.Command, command.Otp);
        }
    }
}
