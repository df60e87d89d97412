using Dapper;
using TalraTra.Client.Infrastructure;
using TalraTra.Client.Infrastructure.DbUp;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules;
using TalraTra.Client.Modules.CommandHandlers;
using TalraTra.Client.Modules.CommandsBuffer;
using TalraTra.Client.Modules.Credentials;
using TalraTra.Client.Modules.OidRegistries;
using TalraTra.Client.Modules.PrinterOids;
using TalraTra.Client.Modules.Printers;
using TalraTra.Snmp.Definition;

namespace TalraTra.Client.Tests;

public class PersistenceTests
{
    private static Task<AgentHarness> Agent() => AgentHarness.Start("http://127.0.0.1:1", ["ACME"]);

    [Fact]
    public async Task Schema_is_created_once()
    {
        using var agent = await Agent();

        await agent.Get<IDbUpRunner>().Run(default);

        using var connection = await agent.Get<IConnectionFactory>().GetReadyConnection();
        Assert.Equal(1, await connection.ExecuteScalarAsync<int>("SELECT COUNT(*) FROM SchemaVersions"));
    }

    [Fact]
    public async Task Printers_are_paged_and_filtered_by_brand_lfp_and_status_and_keep_their_scan_index()
    {
        using var agent = await Agent();
        var printers = agent.Get<IPrintersService>();
        for (var i = 1; i <= 130; i++)
        {
            await printers.Upsert(TestPrinter($"{i}", i % 2 == 0 ? "ZEBRA" : "HP", i == 3, i == 5 ? PrinterStatus.NotManaged : PrinterStatus.Managed), default);
        }

        var managed = await printers.GetAllByCustomerConfigurationId(10, 1).ToListAsync();
        var zebra = await printers.GetAllByCustomerConfigurationId(10, 1, "ZEBRA").ToListAsync();
        var notManaged = await printers.GetAllByCustomerConfigurationId(10, 1, scanNotManaged: true).ToListAsync();
        var lfp = await printers.GetHPLFPByCustomerConfigurationId(10, 1).ToListAsync();
        await printers.UpsertPrinterScanMetersIndex(new PrinterId("3"), PrinterScanIndex.EMPTY with { MetersFull = 4, MetersNoChange = 2 }, default);
        var stored = await printers.Get(new PrinterId("3"), new CustomerConfigurationId(1), default);

        Assert.Equal(129, managed.Count);
        Assert.Equal(65, zebra.Count);
        Assert.Equal("5", Assert.Single(notManaged).Id.Value);
        Assert.Equal("3", Assert.Single(lfp).Id.Value);
        Assert.Equal((4, 2), (stored.PrinterScanIndex.MetersFull, stored.PrinterScanIndex.MetersNoChange));
        Assert.Equal("public", stored.CredentialsV2!.Community);
        Assert.Equal(1, await printers.Delete(3, 10, default));
        Assert.Null(await printers.GetByMac("02-00-00-00-00-03", 1, default));
    }

    [Fact]
    public async Task Secrets_are_stored_encrypted_and_read_back_decrypted()
    {
        using var agent = await Agent();
        var credentials = agent.Get<ICredentialsService>();
        var rules = agent.Get<IDiscoveryRulesRepository>();

        await credentials.Upsert(new Credential(new CredentialId(1), 10, new CredentialsV2("secret"),
            new CredentialsV3("user", "", "SHA1", "authpass", "AES128", "privpass")));
        await rules.InsertExclusions([new CustomerExclusion("127.0.0.2", "", "", "")], 10);
        await rules.InsertOverrides([new CustomerOverride("127.0.0.1", "HP", "T1700")], 10);

        var credential = await credentials.Get(new CredentialId(1));
        using var connection = await agent.Get<IConnectionFactory>().GetReadyConnection();
        Assert.Equal(("secret", "privpass"), (credential.CredentialsV2!.Community, credential.CredentialsV3!.PrivacyPassword));
        Assert.NotEqual("secret", await connection.ExecuteScalarAsync<string>("SELECT Community FROM Credentials"));
        Assert.NotEqual("127.0.0.2", await connection.ExecuteScalarAsync<string>("SELECT IpAddress FROM CustomerExclusions"));
        Assert.Equal("127.0.0.2", Assert.Single(await rules.GetExclusions(10)).IpAddress);
        Assert.Equal("T1700", Assert.Single(await rules.GetOverrides(10)).Model);
        Assert.Equal(1, await credentials.DeleteById(new CredentialId(1)));
        Assert.Null(await rules.GetExclusions(11));
    }

    [Fact]
    public async Task Oid_registries_and_printer_oids_round_trip()
    {
        using var agent = await Agent();
        var registries = agent.Get<IOidRegistriesRepository>();
        var printerOids = agent.Get<IPrinterOidsRepository>();
        var meters = new OidRegistryId("HP", "T1700", OidRegistryCategories.Meters, "1");
        var id = new PrinterOidId("7", 10, 1, OidRegistryCategories.Meters, "HP", "T1700", "", "", false, "", "", "");

        await registries.Upsert(new OidRegistry(meters, ["1.3.6.1.2.1.43.10.2.1.4.1.1", " "]));
        await registries.Upsert(new OidRegistry(meters with { Category = OidRegistryCategories.Errors }, ["1.3.6.1.2.1.25.3.2.1.5.1"]));
        await printerOids.Upsert(new PrinterOid(id, [new OidValue("a", "1"), new OidValue("b", "2")]));
        await printerOids.Upsert(new PrinterOid(id, [new OidValue("a", "3")]));

        Assert.Equal(["1.3.6.1.2.1.43.10.2.1.4.1.1"], (await registries.Get(meters)).Values);
        Assert.Equal(2, (await registries.Get(meters with { Category = OidRegistryCategories.All })).Values.Length);
        Assert.Equal([new OidValue("a", "3")], (await printerOids.Get(id)).Values);
        Assert.Empty((await printerOids.Get(id with { PrinterId = "8" })).Values);
        Assert.Equal(1, await printerOids.DeleteAllByPrinterId("7", OidRegistryCategories.All));
        Assert.Equal(1, await registries.Delete(meters));
    }

    [Fact]
    public async Task Commands_buffer_skips_duplicates_hands_out_by_priority_and_drops_after_five_attempts()
    {
        using var agent = await Agent();
        var buffer = agent.Get<ICommandsBufferService>();
        var tenant = new TenantId(Guid.NewGuid());

        await buffer.Schedule(new ScanMetersCommand(CommandId.New(), tenant, "1"));
        await buffer.Schedule(new ScanMetersCommand(CommandId.New(), tenant, "1"));
        await buffer.Schedule(new DiscoverPrintersCommand(CommandId.New(), tenant, Priority: 1));
        await buffer.Schedule(new ScanZebraSettingsCommand(CommandId.New(), tenant, "2", null));

        var first = await buffer.GetReadyCommands(tenant, 10);
        Assert.Equal(3, first.Length);
        Assert.IsType<DiscoverPrintersCommand>(first[0]);
        Assert.Empty(await buffer.GetReadyCommands(tenant, 10));

        var repository = agent.Get<ICommandsBufferRepository>();
        var meters = first.OfType<ScanMetersCommand>().Single();
        await repository.Upsert(new CommandEnvelope(meters, 4, DateTime.Now, DateTime.Now.AddMinutes(-3)));
        Assert.Contains(meters, await buffer.GetReadyCommands(tenant, 10));
        await repository.Upsert(new CommandEnvelope(meters, 5, DateTime.Now, DateTime.Now.AddMinutes(-3)));
        await buffer.GetReadyCommands(tenant, 10);
        Assert.DoesNotContain(await repository.GetNext(tenant, 10), x => x.Command == meters);
    }

    private static Printer TestPrinter(string id, string brand, bool isLfp, PrinterStatus status) =>
        new(new PrinterId(id), 10, 1, brand, "M", status,
            new PrinterEnvironment("127.0.0.1", $"02-00-00-00-00-{int.Parse(id):X2}", $"SN{id}", [161], "", "", ["V2C"],
                false, ["1.3.6.1.2.1.1.1.0"], [], null, null, isLfp),
            new CredentialsV2("public"), null, PrinterScanIndex.EMPTY);
}
