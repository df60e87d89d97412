using Microsoft.Extensions.DependencyInjection;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.GrpcClient;
using TalraTra.Client.Modules.OidRegistries.Sqlite;

namespace TalraTra.Client.Modules.OidRegistries;

/// <summary>
/// Registries are read from the local store; one that is missing is fetched from the backend with
/// the other categories of its table, and stored.
/// </summary>
public class OidRegistriesService : IOidRegistriesService
{
    private readonly IOidRegistriesRepository repository;
    private readonly IGrpcProxy proxy;
    private readonly ICustomersRepository customersRepository;

    public OidRegistriesService(IOidRegistriesRepository repository, IGrpcProxy proxy, ICustomersRepository customersRepository)
    {
        this.repository = repository;
        this.proxy = proxy;
        this.customersRepository = customersRepository;
    }

    public async Task<OidRegistry> Get(OidRegistryId id, int customerId, CancellationToken ct)
    {
        if (await repository.Get(id) is { } stored)
        {
            return stored;
        }

        var customer = await customersRepository.Get(customerId);
        var remote = id.Category == OidRegistryCategories.ZebraSettings
            ? await proxy.GetZebraSettings(id.Brand, id.Model, id.OidTableVersion, customer, ct)
            : await proxy.GetRemoteOidRegistry(id.Brand, id.Model, id.OidTableVersion, customer, ct);

        foreach (var registry in remote)
        {
            await repository.Upsert(registry with { Id = registry.Id with { Brand = id.Brand, Model = id.Model, OidTableVersion = id.OidTableVersion } });
        }

        return await repository.Get(id);
    }

    public Task DeleteAll(CancellationToken ct) => repository.DeleteAll();
}

public static class OidRegistriesContainerExtensions
{
    public static void AddOidRegistriesComponents(this IServiceCollection services)
    {
        services.AddSingleton<IOidRegistriesRepository, SqliteOidRegistriesRepository>();
        services.AddSingleton<IOidRegistriesService, OidRegistriesService>();
    }
}
