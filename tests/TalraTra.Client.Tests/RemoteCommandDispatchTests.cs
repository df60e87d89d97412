using Newtonsoft.Json.Linq;
using TalraTra.Client.Infrastructure;
using TalraTra.Client.Modules.GrpcClient;

namespace TalraTra.Client.Tests;

public class RemoteCommandDispatchTests
{
    /// <summary>
    /// Waits for the backend stand-in to log the result of the remote command.
    /// </summary>
    internal static async Task<JObject> Result(BackendStandIn backend, string commandId)
    {
        for (var i = 0; i < 200; i++)
        {
            var result = backend.Posted("UpdateRemoteCommand").Select(x => (JObject)x["request"]!)
                .FirstOrDefault(x => (string?)x["commandId"] == commandId && (string?)x["status"] is "Complete" or "Error");
            if (result is not null)
            {
                return result;
            }

            await Task.Delay(100);
        }

        throw new TimeoutException($"No result for remote command {commandId}");
    }

    [Fact]
    public async Task A_queued_SetLogLevel_is_polled_applied_and_reported_complete()
    {
        using var backend = await BackendStandIn.Start();
        using var agent = await AgentHarness.Start(backend.Url, ["ACME"]);
        backend.Queue("SetLogLevel", new { CommandId = "c-1", LogLevel = "Debug", Otp = "" });

        var logger = agent.Get<Microsoft.Extensions.Logging.ILogger<RemoteCommandDispatchTests>>();
        Assert.False(logger.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug));

        await agent.Host.StartAsync();
        var result = await Result(backend, "c-1");
        await agent.Host.StopAsync();

        Assert.Equal("Complete", (string?)result["status"]);
        Assert.Equal("Debug", (string?)JObject.Parse(File.ReadAllText(AppDirectory.CommonSettingsFile))["Serilog"]!["MinimumLevel"]!["Default"]);
        Assert.True(logger.IsEnabled(Microsoft.Extensions.Logging.LogLevel.Debug));
    }

    [Fact]
    public async Task Unknown_and_failing_commands_are_reported_as_errors_and_polling_goes_on()
    {
        using var backend = await BackendStandIn.Start();
        using var agent = await AgentHarness.Start(backend.Url, ["ACME"]);
        backend.Queue("NoSuchCommand", new { CommandId = "c-2", Otp = "" });
        backend.Queue("SetPaperCutConfigs", new { CommandId = "c-3", CustomerId = 424242, Otp = "" });

        await agent.Host.StartAsync();
        var unknown = await Result(backend, "c-2");
        var failing = await Result(backend, "c-3");
        backend.Queue("SetLogLevel", new { CommandId = "c-4", LogLevel = "Warning", Otp = "" });
        var next = await Result(backend, "c-4");
        await agent.Host.StopAsync();

        Assert.Equal("Error", (string?)unknown["status"]);
        Assert.Contains("NoSuchCommand", (string?)unknown["error"]);
        Assert.Equal("Error", (string?)failing["status"]);
        Assert.Equal("Complete", (string?)next["status"]);
    }

    [Fact]
    public async Task With_the_backend_down_the_agent_starts_and_polls_without_crashing()
    {
        using var agent = await AgentHarness.Start("http://127.0.0.1:9", ["ACME"]);

        await agent.Host.StartAsync();
        await agent.Get<IRemoteCommandsGrpcPoller>().Poll(default);
        await agent.Host.StopAsync();
    }
}
