using System.Threading;
using System.Threading.Tasks;
using TalraTra.Client.Modules.OidRegistries;
using TalraTra.Client.Modules.RemoteCommands.Commands;

namespace TalraTra.Client.Modules.RemoteCommands.Handlers
{
    /// <summary>
    /// Empties the stored OID registries; each is fetched again from the backend when next needed.
    /// </summary>
    public class ClearOidRegistryRemoteCommandHandler : RemoteCommandHandler<ClearOidRegistryRemoteCommand>
    {
        private readonly IOidRegistriesService oidRegistriesService;

        public ClearOidRegistryRemoteCommandHandler(IOidRegistriesService oidRegistriesService)
        {
            this.oidRegistriesService = oidRegistriesService;
        }

        public override Task Handle(ClearOidRegistryRemoteCommand command, CancellationToken ct) =>
            oidRegistriesService.DeleteAll(ct);
    }
}
