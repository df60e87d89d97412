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
    /// Updates a module (Command names it: client, monitor, identity): asks the backend for the
    /// package, downloads it, extracts it to downloads/&lt;module&gt;/extract and asks the monitor to
    /// install it.
    /// </summary>
    public class DcaRemoteCommandHandler : RemoteCommandHandler<DcaRemoteCommand>
    {
        private readonly ICustomersService customersService;
        private readonly IHttpProxy httpProxy;
        private readonly IGrpcProxy grpcProxy;
        private readonly IHttpLocalClient monitorClient;
        private readonly ILogger<DcaRemoteCommandHandler> logger;

        public DcaRemoteCommandHandler(ICustomersService customersService, IHttpProxy httpProxy, IGrpcProxy grpcProxy, IHttpLocalClient monitorClient, ILogger<DcaRemoteCommandHandler> logger = null)
        {
            this.customersService = customersService;
            this.httpProxy = httpProxy;
            this.grpcProxy = grpcProxy;
            this.monitorClient = monitorClient;
            this.logger = logger ?? new NullLogger<DcaRemoteCommandHandler>();
        }

        public override async Task Handle(DcaRemoteCommand command, CancellationToken ct)
        {
            logger.LogInformation("Handle Dca RemoteCommand - command: {command}", command.Command);
            var customer = await customersService.GetById(command.CustomerId, ct)
                ?? throw new InvalidOperationException($"Customer {command.CustomerId} not found");

            var url = await grpcProxy.DcaCommand(command.Command, command.DateRequest, customer, ct);
            if (string.IsNullOrEmpty(url))
            {
                throw new InvalidOperationException($"No download for {command.Command}");
            }

            await ModulePackage.DownloadAndExtract(httpProxy, command.Command, url);
            await monitorClient.DcaUpdate(command.Command, command.Otp);
        }
    }
}
