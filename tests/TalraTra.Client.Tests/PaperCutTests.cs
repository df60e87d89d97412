using System.IO.Compression;
using Akka.Actor;
using Newtonsoft.Json.Linq;
using TalraTra.Client.Modules.AgentConfigurations.Customers;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.CommandHandlers;
using TalraTra.Client.Modules.CommandsBuffer;
using TalraTra.Client.Modules.GrpcClient;

namespace TalraTra.Client.Tests;

public class PaperCutTests
{
    [Fact]
    public async Task Load_posts_each_csv_file_with_the_customers_settings_and_removes_it_and_SetPaperCutConfigs_changes_the_next_load()
    {
        using var backend = await BackendStandIn.Start();
        var folder = NewFolder();
        Register(backend, new PaperCutConfig(true, folder, ["csv"], 10, 1, ";", "\"", "UTF-8"));
        File.WriteAllText(Path.Combine(folder, "jobs1.csv"), "user;pages\nann;3\n");
        File.WriteAllText(Path.Combine(folder, "jobs2.csv"), "user;pages\nbob;5\n");
        using var agent = await AgentHarness.Start(backend.Url, ["ACME"]);
        var tenant = await TenantActors.Activate(agent);
        var buffer = TenantActors.Buffer(agent, tenant);

        buffer.Tell(ScheduleLoadPaperCutCommand.Instance);
        var posted = await WaitForPosts(backend, 2);

        Assert.Equal(["jobs1.csv.zip", "jobs2.csv.zip"], posted.Select(x => (string)x["filename"]!).Order().ToArray());
        Assert.All(posted, x => Assert.Equal((";", "\"", "UTF-8"),
            ((string)x["csvSeparator"]!, (string)x["csvTextQualifier"]!, (string)x["charset"]!)));
        Assert.Equal("user;pages\nann;3\n", Unzip(posted.Single(x => (string)x["filename"]! == "jobs1.csv.zip")));
        Assert.Empty(Directory.GetFiles(folder, "*", SearchOption.AllDirectories));

        // The backend's remote command moves the customer to another folder and separator.
        var other = NewFolder();
        File.WriteAllText(Path.Combine(other, "jobs3.csv"), "user,pages\n");
        backend.Queue("SetPaperCutConfigs", new { CommandId = "pc-1", tenant.CustomerId, Otp = "",
            PapercutConfig = new PaperCutConfig(true, other, ["csv"], 10, 1, ",", "'", "ISO-8859-1") });
        await agent.Get<IRemoteCommandsGrpcPoller>().Poll(default);
        for (var i = 0; i < 50 && (await agent.Get<ICustomersService>().GetById(tenant.CustomerId, default)).PaperCutConfig!.FileFolder != other; i++)
        {
            await Task.Delay(100);
        }
        buffer.Tell(ScheduleLoadPaperCutCommand.Instance);
        var third = (await WaitForPosts(backend, 3))[2];

        Assert.Equal(("jobs3.csv.zip", ",", "'", "ISO-8859-1"),
            ((string)third["filename"]!, (string)third["csvSeparator"]!, (string)third["csvTextQualifier"]!, (string)third["charset"]!));
        Assert.Empty(Directory.GetFiles(other, "*", SearchOption.AllDirectories));
    }

    [Fact]
    public async Task Load_logs_a_missing_folder_and_then_moves_the_oldest_csv_files_outside_Working_and_Error()
    {
        using var backend = await BackendStandIn.Start();
        var folder = Path.Combine(NewFolder(), "later");
        Register(backend, new PaperCutConfig(true, folder, ["csv"], 2, 1, ";", "\"", "UTF-8"));
        using var agent = await AgentHarness.Start(backend.Url, ["ACME"]);
        var tenant = await TenantActors.Activate(agent);
        var handler = TenantActors.Handler(agent);
        var system = agent.Get<ActorSystem>();
        var errors = Inbox.Create(system);
        system.EventStream.Subscribe(errors.Receiver, typeof(Akka.Event.Error));

        handler.Tell(new ExecuteCommand(new LoadPaperCutCommand(CommandId.New(), tenant.Id)));
        var error = (Akka.Event.Error)await errors.ReceiveAsync(TimeSpan.FromSeconds(10));

        Assert.Contains("Directory doesn't exists", error.Cause.ToString());
        // Oldest first: the failed and the working file are older than the three new ones.
        foreach (var name in new[] { "Error/failed.csv", "Working/inwork.csv", "old.csv", "sub/middle.csv", "notes.txt", "new.csv" })
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, name))!);
            File.WriteAllText(Path.Combine(folder, name), name);
            await Task.Delay(20);
        }
        await handler.Ask<CommandHandled>(new ExecuteCommand(new LoadPaperCutCommand(CommandId.New(), tenant.Id)), TimeSpan.FromSeconds(10));

        Assert.Equal(["failed.csv", "inwork.csv", "middle.csv", "old.csv"], Names(folder, "Working", "Error"));
        Assert.Equal(["new.csv", "notes.txt"], Names(folder));
        var scans = await agent.Get<ICommandsBufferService>().GetReadyCommands(tenant.Id, 10);
        Assert.Equal([Path.Combine(folder, "Working", "middle.csv"), Path.Combine(folder, "Working", "old.csv")],
            scans.Cast<ScanPaperCutCommand>().Select(x => x.PrinterId).Order().ToArray());
    }

    [Fact]
    public async Task Scan_moves_the_file_to_Error_when_the_backend_refuses_it()
    {
        var backend = await BackendStandIn.Start();
        var folder = NewFolder();
        Register(backend, new PaperCutConfig(true, folder, ["csv"], 2, 1, ";", "\"", "UTF-8"));
        using var agent = await AgentHarness.Start(backend.Url, ["ACME"]);
        var tenant = await TenantActors.Activate(agent);
        var file = Path.Combine(Directory.CreateDirectory(Path.Combine(folder, "Working")).FullName, "jobs.csv");
        File.WriteAllText(file, "user;pages\n");
        backend.Dispose();

        await TenantActors.Handler(agent).Ask<CommandHandled>(
            new ExecuteCommand(new ScanPaperCutCommand(CommandId.New(), tenant.Id, file)), TimeSpan.FromSeconds(30));

        Assert.False(File.Exists(file));
        Assert.True(File.Exists(Path.Combine(folder, "Error", "jobs.csv")));
    }

    private static string NewFolder() =>
        Directory.CreateDirectory(Path.Combine(TestEnvironment.Home, "papercut-" + Guid.NewGuid().ToString("N"))).FullName;

    /// <summary>
    /// The backend's registration answer for ACME carries the PaperCut settings.
    /// </summary>
    private static void Register(BackendStandIn backend, PaperCutConfig config)
    {
        var customerFolder = Directory.CreateDirectory(Path.Combine(backend.DataFolder, "ACME")).FullName;
        File.WriteAllText(Path.Combine(customerFolder, "registration.json"), new JObject
        {
            ["paperCutConfig"] = JObject.FromObject(config, new Newtonsoft.Json.JsonSerializer
            {
                ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
            })
        }.ToString());
    }

    private static async Task<JObject[]> WaitForPosts(BackendStandIn backend, int count)
    {
        for (var i = 0; i < 100 && backend.Posted("PostPaperCutData").Count() < count; i++)
        {
            await Task.Delay(200);
        }

        return backend.Posted("PostPaperCutData").Select(x => (JObject)x["request"]!).ToArray();
    }

    private static string Unzip(JObject request)
    {
        using var archive = new ZipArchive(new MemoryStream(Convert.FromBase64String((string)request["postPaperCutDataBase64"]!)));
        using var reader = new StreamReader(archive.Entries.Single().Open());
        return reader.ReadToEnd();
    }

    /// <summary>
    /// The names of the files directly in the folder (or in its given subfolders), sorted.
    /// </summary>
    private static string[] Names(string folder, params string[] subfolders) =>
        (subfolders.Length == 0 ? [folder] : subfolders.Select(x => Path.Combine(folder, x)))
        .SelectMany(Directory.GetFiles).Select(Path.GetFileName).Order().ToArray()!;
}
