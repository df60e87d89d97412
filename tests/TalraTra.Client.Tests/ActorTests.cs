using Akka.Actor;
using Akka.TestKit.Xunit2;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules;
using TalraTra.Client.Modules.AgentConfigurations.Tenants;
using TalraTra.Client.Modules.CommandHandlers;
using TalraTra.Client.Modules.CommandsBuffer;
using TalraTra.Client.Modules.Credentials;
using TalraTra.Client.Modules.Printers;

namespace TalraTra.Client.Tests;

public class ActorTests : TestKit
{
    [Fact]
    public async Task Buffer_actor_schedules_one_command_per_matching_printer_and_hands_out_ready_ones()
    {
        using var agent = await AgentHarness.Start("http://127.0.0.1:9", ["ACME"]);
        var printers = agent.Get<IPrintersService>();
        await printers.Upsert(Printer("1", "HP", false, PrinterStatus.Managed), default);
        await printers.Upsert(Printer("2", "ZEBRA", false, PrinterStatus.Managed), default);
        await printers.Upsert(Printer("3", "HP", true, PrinterStatus.Managed), default);
        await printers.Upsert(Printer("4", "HP", false, PrinterStatus.NotManaged), default);
        var tenant = new Tenant(new TenantId(Guid.NewGuid()), 10, new CustomerConfigurationId(1), new DiscoveryRulesConfigurationId(10));
        var handler = CreateTestProbe();
        var buffer = Sys.ActorOf(Props.Create(() => new CommandsBufferActor(new CommandsBufferActor.Configuration(
            agent.Get<ICommandsBufferService>(), printers, handler, tenant, 10, TimeSpan.FromHours(1), NullLogger.Instance))));

        buffer.Tell(ScheduleScanMetersCommand.Instance);
        buffer.Tell(ScheduleScanAllNotManagedCommand.Instance);
        buffer.Tell(ScheduleScanZebraSettingsCommand.Instance);
        buffer.Tell(ScheduleScanHPLFPCommand.Instance);
        buffer.Tell(ScheduleDiscoverPrintersCommand.Instance);
        buffer.Tell(LoadReadyCommands.Instance);

        var commands = handler.ReceiveN(7, TimeSpan.FromSeconds(10)).Cast<ExecuteCommand>().Select(x => x.Value).ToList();
        Assert.Equal(["1", "2", "3"], commands.OfType<ScanMetersCommand>().Select(x => x.PrinterId).Order());
        Assert.Equal("4", Assert.Single(commands.OfType<ScanAllNotManagedCommand>()).PrinterId);
        Assert.Equal("2", Assert.Single(commands.OfType<ScanZebraSettingsCommand>()).PrinterId);
        Assert.Equal("3", Assert.Single(commands.OfType<ScanHpLfpCommand>()).PrinterId);
        Assert.Single(commands.OfType<DiscoverPrintersCommand>());

        handler.Send(buffer, new CommandHandled(commands[0].Id));
        await AwaitAssertAsync(async () =>
            Assert.DoesNotContain(await agent.Get<ICommandsBufferRepository>().GetNext(tenant.Id, 10), x => x.Command.Id == commands[0].Id));
    }

    [Fact]
    public void Handler_actor_runs_the_command_through_its_handler_and_survives_a_command_without_one()
    {
        var handled = new List<Command>();
        var configuration = new CommandsHandlerActor.Configuration([new RecordingHandler(handled)], NullLogger.Instance);
        var actor = Sys.ActorOf(Props.Create(() => new CommandsHandlerActor(configuration)));
        var tenant = new TenantId(Guid.NewGuid());
        var withoutHandler = new DiscoverPrintersCommand(CommandId.New(), tenant);
        var command = new ScanMetersCommand(CommandId.New(), tenant, "1");

        actor.Tell(new ExecuteCommand(withoutHandler));
        actor.Tell(new ExecuteCommand(command));

        Assert.Equal(command.Id, ExpectMsg<CommandHandled>().Id);
        ExpectNoMsg(TimeSpan.FromMilliseconds(200));
        Assert.Equal([command], handled);
    }

    private sealed class RecordingHandler(List<Command> handled) : CommandHandler<ScanMetersCommand>
    {
        public override Task Handle(ScanMetersCommand command, CancellationToken ct)
        {
            handled.Add(command);
            return Task.CompletedTask;
        }
    }

    private static Printer Printer(string id, string brand, bool isLfp, PrinterStatus status) =>
        new(new PrinterId(id), 10, 1, brand, "M", status,
            new PrinterEnvironment("127.0.0.1", $"02-00-00-00-01-0{id}", "", [161], "", "", ["V2C"], false, [], [], null, null, isLfp),
            new CredentialsV2("public"), null, PrinterScanIndex.EMPTY);
}
