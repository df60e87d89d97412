/*
 * An Akka actor that drives periodic polling for remote commands through an injected poller.
 * PreStart starts a periodic timer that sends PollRemoteCommands to the actor itself, and each
 * poll is cancelled after 90% of the interval. RemoteCommandHandled messages are passed on to the
 * poller's PollResult. CheckTimer restarts the timer if it is no longer active, and GetState
 * reports the timer status, the interval and the mailbox length. The async handlers run one
 * message at a time, so a slow result report delays the next poll.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Akka.Actor;
using Microsoft.Extensions.Logging;
using TalraTra.Client.Modules.RemoteCommands;

namespace TalraTra.Client.Modules.GrpcClient
{
   using Akka.Util.Internal;

   public class RemoteCommandsGrpcPollerActor : ReceiveActor , IWithTimers
   {
      #region Protocol

      public record Configuration(IRemoteCommandsGrpcPoller Poller, TimeSpan PollingInterval, ILogger Logger);

      public class PollRemoteCommands
      {
         public static PollRemoteCommands Instance { get; } = new();

         private PollRemoteCommands() {}
      }

      public class CheckTimer
      {
         public static CheckTimer Instance { get; } = new();

         private CheckTimer() { }
      }

      public class GetState
      {
         public class Request
         {
            public static Request Instance => new();

            private Request() { }
         }

         public record Response(bool TimerIsRunning, TimeSpan TimerInterval, int QueueLength);
      }

      #endregion

      #region Identity

      #region Static

      /// <summary>
      /// Timer key shared by PreStart, CheckTimer and GetState, so all three address the same
      /// timer.
      /// </summary>
      public const string TimerName = "grpcpollerTimer";

      #endregion

      public ITimerScheduler Timers { get; set; }

      #endregion
   
      #region Construction

      private readonly IRemoteCommandsGrpcPoller poller;
      private readonly TimeSpan                 pollingInterval;
      private readonly TimeSpan                 pollingTimeoutInterval;
      private readonly Configuration            configuration;
      
      public RemoteCommandsGrpcPollerActor(Configuration configuration)
      {
         this.configuration = configuration;

         poller                 = configuration.Poller;
         pollingInterval        = configuration.PollingInterval;
         // Keeps each poll shorter than the tick period: a 10 s interval gives a 9 s timeout, so a
         // hung poll is cut off before the next tick arrives.
         pollingTimeoutInterval = TimeSpan.FromMilliseconds(0.9 * pollingInterval.TotalMilliseconds);

         ReceiveAsync<PollRemoteCommands>(Handle);
         ReceiveAsync<RemoteCommandHandled>(Handle);
         Receive<CheckTimer>(Handle);
         ReceiveAsync<GetState.Request>(Reply);
      }

      #endregion
   
      #region Behavior

      private async Task Handle(PollRemoteCommands message)
      {
         configuration.Logger.LogInformation("RemoteCommandsGrpcPollerActor.Handle -> PollRemoteCommands");

         try
         {
            // When the timeout fires, the poll throws OperationCanceledException. It is caught
            // below, so a timed-out poll is only logged and does not fail the actor.
            using var cancelPollSource = new CancellationTokenSource(pollingTimeoutInterval);
            await poller.Poll(cancelPollSource.Token);
         }
         catch (OperationCanceledException)
         {
            configuration.Logger.LogDebug("RemoteCommandsGrpcPollerActor.Handle -> TIMEOUT");
         }

         configuration.Logger.LogDebug("RemoteCommandsGrpcPollerActor.Handle -> PollRemoteCommands HANDLED");
      }

      private async Task Handle(RemoteCommandHandled command)
      {
         configuration.Logger.LogDebug("RemoteCommandsGrpcPollerActor.Handle -> RemoteCommandHandled");

         await poller.PollResult(command);
         configuration.Logger.LogDebug($"RemoteCommandsGrpcPollerActor.Handle -> RemoteCommandHandled HANDLED -> commandId: {command.Id}, result: {command.Result}, message: {command.Message}");
      }

      private void Handle(CheckTimer message)
      {
         configuration.Logger.LogDebug("RemoteCommandsGrpcPollerActor.Handle -> CheckTimer");
         
         // A null scheduler counts as not running, and the null-conditional restart below then
         // does nothing.
         var timerIsRunning = Timers?.IsTimerActive(TimerName) ?? false;
         
         if (!timerIsRunning)
         {
            configuration.Logger.LogError("RemoteCommandsGrpcPollerActor.Handle -> CheckTimer -> Timer is Inactive, restart timer");

            // Restarting under the same name waits one full interval before the first poll.
            Timers?.StartPeriodicTimer(TimerName, PollRemoteCommands.Instance, pollingInterval, pollingInterval);
         }
      }

      private async Task Reply(GetState.Request message)
      {
         // The queue length counts only messages still waiting in this actor's mailbox.
         var response = new GetState.Response(Timers.IsTimerActive(TimerName), pollingInterval, Context.AsInstanceOf<ActorCell>().Mailbox.MessageQueue.Count);

         Sender.Tell(response, Self);
      }

      #endregion

      #region Helpers

      protected override void PreStart()
      {
         // The first poll comes one interval after start, not immediately.
         Timers?.StartPeriodicTimer(TimerName, PollRemoteCommands.Instance, pollingInterval, pollingInterval);
      }

      #endregion
   }
}
