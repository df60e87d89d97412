using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Client.Infrastructure;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.GrpcClient;
using TalraTra.Client.Modules.HttpLocalClient;
using TalraTra.Client.Modules.HttpProxyClient;
using TalraTra.Client.Modules.Jamc;
using TalraTra.Client.Modules.RemoteCommands.Commands;

namespace TalraTra.Client.Modules.RemoteCommands.Handlers
{
    /// <summary>
    /// A JAMC connector action (Command: check, update, status): the package the backend names, if
    /// any, is downloaded and extracted to downloads/jamc/extract, the monitor is asked to run the
    /// action, and a given registration key registers the connector.
    /// </summary>
    public class JamcRemoteCommandHandler : RemoteCommandHandler<JamcRemoteCommand>
    {
        private readonly ICustomersService customersService;
        private readonly IHttpProxy httpProxy;
        private readonly IGrpcProxy grpcProxy;
        private readonly IHttpLocalClient monitorClient;
        private readonly IJamcService jamcService;
        private readonly ILogger<JamcRemoteCommandHandler> logger;

        public JamcRemoteCommandHandler(ICustomersService customersService, IHttpProxy httpProxy, IGrpcProxy grpcProxy, IHttpLocalClient monitorClient, IJamcService jamcService, ILogger<JamcRemoteCommandHandler> logger = null)
        {
            this.customersService = customersService;
            this.httpProxy = httpProxy;
            this.grpcProxy = grpcProxy;
            this.monitorClient = monitorClient;
            this.jamcService = jamcService;
            this.logger = logger ?? new NullLogger<JamcRemoteCommandHandler>();
        }

        public override async Task Handle(JamcRemoteCommand command, CancellationToken ct)
        {
            logger.LogInformation("Handle Jamc RemoteCommand - command: {command}, stack: {stack}", command.Command, command.SdsStack);
            var customer = await customersService.GetById(command.CustomerId, ct)
                ?? throw new InvalidOperationException($"Customer {command.CustomerId} not found");

            var url = await grpcProxy.JamcCommand(command.Command, command.DateRequest, command.SdsStack, customer, ct);
            if (!string.IsNullOrEmpty(url))
            {
                await ModulePackage.DownloadAndExtract(httpProxy, AppDirectory.JamcModuleName, url);
            }

            await monitorClient.JamcUpdate(command.Command, command.RegistrationKey, command.SdsStack, command.Otp);

            if (!string.IsNullOrEmpty(command.RegistrationKey))
            {
                await jamcService.RegisterJamc(command.RegistrationKey);
            }

            logger.LogInformation("Jamc connector: {state}", await jamcService.CheckStatus());
        }
    }
}
