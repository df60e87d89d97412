/*
 * Fetches a page from a printer host over HTTP and, when the injected IWakeUp policy judges the
 * body to mean the device is asleep, loops sending a wake-up request, waiting, and requesting the
 * page again until the body no longer looks asleep. SendAsync is the single HTTP step: a
 * non-success status gives null, otherwise the body is wrapped in a GetPageResult. GetPage makes
 * one request and hands over to WakeUp only for a sleeping body. WakeUp measures elapsed time with
 * the injected clock against TotalWaitOnWakeUp, and gives null on any failed request or once that
 * limit is passed.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using TalraTra.HPLFP.Definition;
using TalraTra.HPLFP.Interfaces;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace TalraTra.HPLFP
{
    internal class WakeUpHandler : IWakeUpHandler
    {
        private readonly IWakeUp _WakeUp;
        private readonly ITimeProvider _Clock;
        private readonly ILogger<WakeUpHandler> _Logger;

        public WakeUpHandler(ITimeProvider clock, IWakeUp wakeUp, ILogger<WakeUpHandler>? logger = null)
        {
            _WakeUp = wakeUp;
            _Clock = clock;
            // Without a logger, a NullLogger discards the log calls, so _Logger is never null.
            _Logger = logger ?? new NullLogger<WakeUpHandler>();
        }

        async private Task<GetPageResult?> SendAsync(HttpClient client, HttpRequestMessage msg, CancellationToken ct)
        {
            _Logger.LogInformation($"Requesting {msg.RequestUri}");
            // Network errors and cancellation surface as exceptions from HttpClient; only a
            // received non-success status becomes null.
            var response = await client.SendAsync(msg, ct);
            if (!response.IsSuccessStatusCode)
            {
                _Logger.LogInformation($"Fail {msg.RequestUri} StatusCode:{response.StatusCode}");
                return null;
            }

            var body = await response.Content.ReadAsStringAsync();
            _Logger.LogDebug($"OK Body size = {body.Length}");
            return new GetPageResult(body);
        }

        async public Task<GetPageResult?> GetPage(HttpClient client, LfpHost hostIP, Func<LfpHost, HttpRequestMessage> createMessage, HttpProtocol protocol, CancellationToken ct)
        {
            // createMessage is called per send because HttpClient refuses to send the same
            // HttpRequestMessage twice.
            var getPageResult = await SendAsync(client, createMessage(hostIP), ct);

            // A failed request skips the body test and returns null straight away.
            if (getPageResult != null 
                && _WakeUp.NeedWakeupBasedOnBody(getPageResult.Body))
            {
                getPageResult = await WakeUp(client, hostIP, createMessage, protocol, ct);
            }

            return getPageResult;
        }
        private async Task<GetPageResult?> WakeUp(HttpClient client, LfpHost hostIP, Func<LfpHost, HttpRequestMessage> createMessage, HttpProtocol protocol, CancellationToken ct)
        {
            _Logger.LogInformation($"Printer {hostIP}. Is sleeping. Sending wakeup. {_Clock.Now}");

            var startWakeUp = _Clock.Now;
            GetPageResult? getPageResult;
            do
            {
                // Cancellation is checked at the start of every round, besides the token passed to
                // each send and delay.
                ct.ThrowIfCancellationRequested();
                _Logger.LogDebug($"Printer {hostIP}. Is sleeping. Sending wakeup. {_Clock.Now}");

                // If the wake-up request itself fails, the whole fetch gives up with null instead
                // of retrying.
                var wakeupResult = await SendAsync(client, _WakeUp.CreateWakeupMessage(protocol)(hostIP), ct);
                if (wakeupResult == null)
                {
                    return null;
                }

                _Logger.LogDebug($"Printer {hostIP}. Waiting for device to wake up. {_Clock.Now}");
                // The limit is checked after the wake-up send and before the wait. With a 30 s
                // limit and a 10 s interval, rounds begin at about 0, 10, 20 and 30 s (30 is not >
                // 30), and null comes at about 40 s, so the total can exceed the limit by one
                // interval plus request time.
                if (_Clock.Now - startWakeUp > _WakeUp.TotalWaitOnWakeUp)
                {
                    return null;
                }

                // Cancelling during the wait throws instead of returning null.
                await Task.Delay(_WakeUp.WaitBetweenWakeUpCheck, ct);

                _Logger.LogDebug($"Printer {hostIP}. Resend request. {_Clock.Now}");
                // A fresh message again; the loop repeats while this new body still reads as
                // asleep.
                getPageResult = await SendAsync(client, createMessage(hostIP), ct);

                // A failed resend ends the wake-up with null.
                if (getPageResult == null)
                {
                    return null;
                }
            }
            while(_WakeUp.NeedWakeupBasedOnBody(getPageResult.Body));

            return getPageResult;
        }
    }
}
