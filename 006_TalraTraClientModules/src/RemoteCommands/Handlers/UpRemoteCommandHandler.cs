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
    /// Accepts the Up command and finishes straight away. The injected dependencies are stored but
    /// never used in Handle.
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
        public override Task Handle(UpRemoteCommand command, CancellationToken ct)
        {
            return Task.CompletedTask;
        }
    }
}
