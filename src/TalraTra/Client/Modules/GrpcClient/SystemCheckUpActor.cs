/*
 * On each timer tick, tells the remote-commands poller to check its timer, then asks each
 * customer's configurations service for changed configurations. The first customer with changes
 * makes the actor send Reload to the configuration agent and end that pass. The periodic timer
 * starts in PreStart, using the polling interval as both its first delay and its period.
 */
using Akka.Actor;
using Microsoft.Extensions.Logging;
using TalraTra.Client.Infrastructure;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.Customers;

namespace TalraTra.Client.Modules.GrpcClient;

public class SystemCheckUpActor : ReceiveActor, IWithTimers {
    public const string TimerName = "systemcheckupTimer";
    private readonly Configuration configuration;

    public SystemCheckUpActor(Configuration configuration) {
        this.configuration = configuration;
        ReceiveAsync<CheckSystem>(Handle);
    }

    public ITimerScheduler? Timers { get; set; }

    private async Task Handle(CheckSystem message) {
        // No token is ever cancelled, so the service calls run to completion.
        var ct = CancellationToken.None;

        configuration.Logger.LogInformation("SystemCheckUpActor.Handle");

        configuration.RemoteCommandsGrpcPollerActor.Tell(RemoteCommandsGrpcPollerActor.CheckTimer.Instance);


        // Returning after the first Reload sends at most one per tick, and later customers go
        // unchecked in that pass.
        foreach (var customer in await configuration.CustomersService.GetAll(ct)) {
            var configurations = await configuration.CustomerConfigurationsService.GetChangedConfigurations(customer, ct);
            if (configurations.Any()) {
                configuration.Logger.LogInformation("SystemCheckUpActor.Handle -> Configurations for customer: {@customerCode} are changed - Reload Instance", customer.CustomerCode);
                configuration.ConfigurationAgentActor.Tell(Reload.Instance);
                return;
            }
        }
    }

    protected override void PreStart() {
        // If Timers is null, no timer starts and CheckSystem only arrives when something else
        // sends it.
        Timers?.StartPeriodicTimer(TimerName, new CheckSystem(), configuration.PollingInterval, configuration.PollingInterval);
    }

    public class CheckSystem {}

    public record Configuration(
        TimeSpan PollingInterval,
        IActorRef ConfigurationAgentActor,
        IActorRef RemoteCommandsGrpcPollerActor,
        IGrpcProxy GrpcProxy,
        ICustomerConfigurationsService CustomerConfigurationsService,
        ICustomersService CustomersService,
        ILogger Logger
    );
}
