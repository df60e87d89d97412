extern alias monitor;

using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using OtpNet;
using TalraTra.Client.Infrastructure;
using TalraTra.Client.Modules.HttpLocalClient;
using MonitorProgram = monitor::TalraTra.Monitor.Program;

namespace TalraTra.Client.Tests;

/// <summary>
/// The monitor started as its Program builds it (on a free loopback port, with a known Psk2fa),
/// and the agent's IHttpLocalClient from the agent's container, aimed at it.
/// </summary>
public sealed class MonitorFixture : IAsyncLifetime
{
    public const string Psk2fa = "JBSWY3DPEHPK3PXP";

    private WebApplication monitorApp;
    private IHost agentHost;

    public IHttpLocalClient Client { get; private set; }

    public static string ValidCode() => new Totp(Base32Encoding.ToBytes(Psk2fa)).ComputeTotp();

    public async Task InitializeAsync()
    {
        monitorApp = MonitorProgram.CreateApp(["--Monitor:Port=0", "--Security:Psk2fa=" + Psk2fa]);
        await monitorApp.StartAsync();
        agentHost = Program.CreateHost(["--Monitor:BaseUrl=" + monitorApp.Urls.First()]);
        Client = agentHost.Services.GetRequiredService<IHttpLocalClient>();
    }

    public async Task DisposeAsync()
    {
        agentHost.Dispose();
        await monitorApp.DisposeAsync();
    }
}

public class MonitorTests : IClassFixture<MonitorFixture>
{
    private readonly IHttpLocalClient client;

    public MonitorTests(MonitorFixture fixture)
    {
        client = fixture.Client;
    }

    [Fact]
    [System.Runtime.Versioning.SupportedOSPlatform("linux")]
    public async Task Client_restart_with_a_valid_otp_runs_the_stop_and_start_scripts()
    {
        var resources = Path.Combine(AppDirectory.AppDataPath, AppDirectory.ResourcesPath);
        Directory.CreateDirectory(resources);
        foreach (var step in new[] { "stop", "start" })
        {
            var script = Path.Combine(resources, $"{step}.client.sh");
            File.WriteAllText(script, $"#!/bin/bash\necho {step} >> restart.log\n");
            File.SetUnixFileMode(script, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
        }

        await client.DcaClientRestart(MonitorFixture.ValidCode());

        Assert.Equal(["stop", "start"], File.ReadAllLines(Path.Combine(AppDirectory.AppDataPath, "restart.log")));
    }

    [Fact]
    public async Task A_wrong_or_missing_otp_is_answered_400()
    {
        var wrongCode = ((int.Parse(MonitorFixture.ValidCode()) + 1) % 1000000).ToString("D6");

        var wrong = await Assert.ThrowsAsync<HttpRequestException>(() => client.DcaClientRestart(wrongCode));
        var missing = await Assert.ThrowsAsync<HttpRequestException>(() => client.DcaUpdate("client", null));

        Assert.Equal(HttpStatusCode.BadRequest, wrong.StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, missing.StatusCode);
    }

    [Fact]
    public async Task Update_refuses_a_bad_module_name_and_without_the_identity_program()
    {
        var badName = await Assert.ThrowsAsync<HttpRequestException>(() => client.DcaUpdate("../client", MonitorFixture.ValidCode()));

        Assert.Equal(HttpStatusCode.BadRequest, badName.StatusCode);
        await Assert.ThrowsAsync<InvalidOperationException>(() => client.DcaUpdate("client", MonitorFixture.ValidCode()));
    }

    [Fact]
    [System.Runtime.Versioning.SupportedOSPlatform("linux")]
    public async Task Jamc_refuses_an_unknown_action_and_runs_the_actions_script_with_the_key_and_server()
    {
        var resources = Path.Combine(AppDirectory.AppDataPath, AppDirectory.ResourcesPath);
        Directory.CreateDirectory(resources);
        File.WriteAllText(Path.Combine(resources, "check.jamc.sh"), "echo \"$1 $2\" > jamc.log\n");

        var badAction = await Assert.ThrowsAsync<HttpRequestException>(() => client.JamcUpdate("remove", "KEY-1", "sds.example", MonitorFixture.ValidCode()));
        await client.JamcUpdate("check", "KEY-1", "sds.example", MonitorFixture.ValidCode());

        Assert.Equal(HttpStatusCode.BadRequest, badAction.StatusCode);
        Assert.Equal("KEY-1 sds.example", File.ReadAllText(Path.Combine(AppDirectory.AppDataPath, "jamc.log")).Trim());
    }
}
