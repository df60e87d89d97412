/*
 * Talks to a Zebra device over short-lived TCP connections, each opened by CreateReadyConnection,
 * which returns null instead of throwing when connecting fails. GetSettings requests a set of
 * settings and reads their values back on one connection. DoCommands splits commands by type and
 * runs each group on its own connection, reopening it after any command that asks for a reconnect.
 * Failures, timeouts and exceptions come back as result objects rather than being thrown, apart
 * from the empty-settings check.
 */
using System.Net;
using System.Net.Sockets;
using Microsoft.Extensions.Logging;
using TalraTra.Zebra.Definition;

namespace TalraTra.Zebra.ZbrTcpClient;

public class ZbrTcpClient : IZbrClient
{
    private readonly ILogger<IZbrClient> logger;

    public ZbrTcpClient(ILogger<IZbrClient> logger)
    {
        this.logger = logger;
    }

    async Task<TcpClient?> CreateReadyConnection(IPEndPoint endPoint, TimeSpan timeout, CancellationToken ct)
    {
        // The same timeout drives socket, connect and stream limits; a 5-second TimeSpan becomes
        // 5000 ms here.
        var client = new TcpClient()
        {
            ReceiveTimeout = (int)timeout.TotalMilliseconds,
            SendTimeout = (int)timeout.TotalMilliseconds
        };
        try
        {
            // WaitAsync bounds the connect by the timeout, and a cancelled token throws into the
            // general catch below, so cancellation also yields null.
            await client.ConnectAsync(endPoint).WaitAsync(timeout, ct);
        }
        catch (TimeoutException)
        {
            logger.LogError("Timeout connecting to {EndPoint}, after {Timeout}.", endPoint, timeout);
            client.Dispose();
            return null;
        }
        catch (Exception e)
        {
            logger.LogError(e, "Connection failed to {EndPoint}", endPoint);
            client.Dispose();
            return null;
        }

        client.GetStream().ReadTimeout = client.GetStream().WriteTimeout = (int)timeout.TotalMilliseconds;
        return client;
    }

    public async Task<ZbrGetSettingsResult> GetSettings(IPEndPoint endPoint, HashSet<ZbrSettingBase> settings,
        TimeSpan timeout, CancellationToken ct)
    {
        if (!settings.Any())
        {
            throw new ArgumentException("No settings to read");
        }

        // A list fixes one order, so the request and the parsing of the reply walk the settings in
        // the same sequence.
        var ordered = settings.ToList();
        using TcpClient? client = await CreateReadyConnection(endPoint, timeout, ct);
        if (client == null)
        {
            return ZbrGetSettingsResult.ConnectFailed();
        }

        var ns = new ZebraComms(client.GetStream(), logger);
        var read = new List<ZbrSettingValue>();

        try
        {
            await ns.SendZebraGetSettings(ordered, ct);
            var r = await ns.ReadZebraSettings(ordered, ct);
            // A null reply from the reader is reported as a timeout.
            if (r == null)
            {
                return ZbrGetSettingsResult.Timeout();
            }

            read.AddRange(r);
        }
        catch (Exception e)
        {
            // Any exception, cancellation included, becomes a result; the finally block still
            // closes the connection.
            return ZbrGetSettingsResult.Exception(e);
        }
        finally
        {
            client.Close();
        }

        return ZbrGetSettingsResult.Succeeded(read);
    }

    /// <summary>
    /// Empty because every connection is opened and closed within a single call, so the instance
    /// holds nothing to release.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
    }

    public void Dispose()
    {
        Dispose(true);
    }

    public async Task<ZbrCommandsResult> DoCommands(IPEndPoint endPoint, HashSet<ZbrCommandBase> commands,
        TimeSpan timeout, CancellationToken ct)
    {
        var results = new ZbrCommandsResult(commands);
        // SGD commands run before ZPL commands, each group on its own connection, so ZPL sees
        // the settings already applied.
        foreach (var commandType in new[] { ZbrCommandType.SGD, ZbrCommandType.ZPL })
        {
            // Commands of one type form a group; a type with no commands opens no connection.
            var typeCommands = commands.Where(c => c.CommandType == commandType).ToHashSet();
            if (typeCommands.Any())
            {
                var typeResults = new ZbrCommandsResult(typeCommands);
                TcpClient? client = await CreateReadyConnection(endPoint, timeout, ct);
                if (client == null)
                {
                    results.SetAllResults(ZbrResultState.ConnectFailed());
                    // Stops here, so the ZPL group is not attempted after a failed SGD connection.
                    break;
                }

                logger.LogTrace("Processing {commandType}", commandType);
                var ns = new ZebraComms(client.GetStream(), logger);
                foreach (var command in typeCommands)
                {
                    try
                    {
                        logger.LogDebug("Sending {command}", command);
                        bool sentOk = await command.Send(ns, timeout, ct);
                        if (sentOk)
                        {
                            // A nonzero ReconnectAfter closes the connection, waits that long,
                            // then opens a new one so Validate reads from the fresh stream.
                            if (command.ReconnectAfter != TimeSpan.Zero)
                            {
                                logger.LogDebug("Reconnecting after {after}", command.ReconnectAfter);
                                client?.Close();
                                await Task.Delay(command.ReconnectAfter, ct);
                                client = await CreateReadyConnection(endPoint, timeout, ct);
                                if (client == null)
                                {
                                    typeResults.SetResult(command,
                                        ZbrCommandResult.FromSingle(command, ZbrResultState.ConnectFailed()));
                                    // Leaves the command loop; later commands in this group are
                                    // not sent, but the group's results are still merged below.
                                    break;
                                }

                                ns = new ZebraComms(client.GetStream(), logger);
                            }
                        }
                        else
                        {
                            typeResults.SetResult(command,
                                ZbrCommandResult.FromSingle(command, ZbrResultState.Timeout()));
                            // A failed send is recorded as a timeout and skips validation for this
                            // command.
                            continue;
                        }

                        typeResults.SetResult(command, await command.Validate(ns, timeout, ct));
                    }
                    catch (Exception e)
                    {
                        // An exception only marks this command; the loop continues with the next
                        // one.
                        typeResults.SetResult(command, ZbrCommandResult.FromSingle(command, ZbrResultState.Exception(e)));
                    }
                }

                client?.Close();
                // Group results are merged into the overall result only after the whole group has
                // run.
                results.SetResults(typeResults);
            }
        }

        return results;
    }
}
