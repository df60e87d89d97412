using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.AgentConfigurations.Environment;
using TalraTra.Client.Modules.RemoteCommands.Commands;

namespace TalraTra.Client.Modules.RemoteCommands.Handlers
{
    /// <summary>
    /// Tests the endpoints the agent needs and posts the results; the HP SDS endpoints are tested
    /// too when a served customer uses HP SDS.
    /// </summary>
    public class CheckEndpointsRemoteCommandHandler : RemoteCommandHandler<CheckEndpointsRemoteCommand>
    {
        private readonly IEnvironmentInfoService environmentInfoService;
        private readonly ICustomersService customersService;

        public CheckEndpointsRemoteCommandHandler(IEnvironmentInfoService environmentInfoService, ICustomersService customersService)
        {
            this.environmentInfoService = environmentInfoService;
            this.customersService = customersService;
        }

        public override async Task Handle(CheckEndpointsRemoteCommand command, CancellationToken ct)
        {
            var withHpSds = (await customersService.GetAll(ct)).Any(x => x.IsHpSds);
            await environmentInfoService.Execute(new CheckEndPointsCommand(withHpSds), ct);
        }
    }
}
