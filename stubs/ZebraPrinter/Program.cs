// Stand-in for a Zebra label printer: it replaces the printer's raw TCP port (9100) as the agent's
// Zebra client (ZebraComms, ZbrTcpClient) uses it. It keeps the printer's SGD settings
// (loaded from settings.json) and answers "! U1 getvar", the "! U ... END" block form, applies
// "setvar" (no reply), "device.reset" and the darkness of received ZPL (~SD), and logs each request.
//   dotnet run --project stubs/ZebraPrinter -- --port 9100 [--refuse NAME]...
// --port 0 picks a free port; the "Listening on" line names it. A refused setting ignores setvar.
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace ZebraPrinter;

public static class Program
{
    public static async Task Main(string[] args)
    {
        var port = 9100;
        var refused = new HashSet<string>();
        for (var i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--port": port = int.Parse(args[i + 1]); break;
                case "--refuse": refused.Add(args[i + 1]); break;
                default: throw new ArgumentException($"Unknown argument {args[i]}");
            }
        }

        var file = Path.Combine(AppContext.BaseDirectory, "settings.json");
        var settings = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))!;
        var printer = new Printer(settings, refused);

        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"Listening on {listener.LocalEndpoint}");
        while (true)
        {
            var client = await listener.AcceptTcpClientAsync();
            _ = Task.Run(() => printer.Serve(client));
        }
    }
}

/// <summary>
/// The printer's settings and the handling of one connection's requests.
/// </summary>
public sealed partial class Printer(Dictionary<string, string> settings, HashSet<string> refused)
{
    private const string Uptime = "device.uptime";
    private const string Reset = "device.reset";

    /// <summary>
    /// Single-letter print modes a setvar may use, and the names the printer reports for them.
    /// </summary>
    private static readonly Dictionary<string, string> PrintModes = new()
    {
        ["T"] = "tear off", ["P"] = "peel off", ["R"] = "rewind", ["C"] = "cutter",
        ["A"] = "applicator", ["D"] = "delayed cut", ["K"] = "kiosk",
    };

    private readonly object sync = new();
    private TimeSpan uptimeAtStart = ParseUptime(settings.GetValueOrDefault(Uptime));
    private Stopwatch sinceStart = Stopwatch.StartNew();

    [GeneratedRegex("^(getvar|setvar|do)\\s+\"([^\"]*)\"(?:\\s+\"([^\"]*)\")?")]
    private static partial Regex SgdCommand();

    [GeneratedRegex("~SD(\\d{1,2})")]
    private static partial Regex ZplDarkness();

    public async Task Serve(TcpClient client)
    {
        var peer = client.Client.RemoteEndPoint;
        Console.WriteLine($"{peer} connected");
        using (client)
        {
            var stream = client.GetStream();
            using var reader = new StreamReader(stream, Encoding.UTF8);
            // Replies of a "! U" block, sent together when its END arrives.
            StringBuilder? block = null;
            try
            {
                while (await reader.ReadLineAsync() is { } line)
                {
                    Console.WriteLine($"{peer} << {line}");
                    var reply = new StringBuilder();
                    bool reset;
                    if (line.StartsWith("! U1 "))
                    {
                        reset = Sgd(line[5..], reply);
                    }
                    else if (line.StartsWith("! U ") || (block != null && line != "END"))
                    {
                        block ??= new StringBuilder();
                        reset = Sgd(line.StartsWith("! U ") ? line[4..] : line, block);
                    }
                    else if (line == "END" && block != null)
                    {
                        reply.Append(block);
                        block = null;
                        reset = false;
                    }
                    else
                    {
                        reset = Zpl(line);
                    }

                    if (reply.Length > 0)
                    {
                        Console.WriteLine($"{peer} >> {reply}");
                        await stream.WriteAsync(Encoding.UTF8.GetBytes(reply.ToString()));
                    }

                    if (reset)
                    {
                        // The printer restarts: its connections drop.
                        break;
                    }
                }
            }
            catch (IOException)
            {
            }
        }

        Console.WriteLine($"{peer} closed");
    }

    /// <summary>
    /// Runs one getvar/setvar/do; a getvar appends its quoted value to reply. True after a reset.
    /// </summary>
    private bool Sgd(string command, StringBuilder reply)
    {
        var match = SgdCommand().Match(command.Trim());
        if (!match.Success)
        {
            Console.WriteLine($"   not an SGD command: {command}");
            return false;
        }

        var name = match.Groups[2].Value;
        lock (sync)
        {
            if (match.Groups[1].Value == "getvar")
            {
                reply.Append('"').Append(Get(name)).Append('"');
                return false;
            }

            return Set(name, match.Groups[3].Value);
        }
    }

    private string Get(string name) =>
        name == Uptime ? FormatUptime(uptimeAtStart + sinceStart.Elapsed) : settings.GetValueOrDefault(name, "?");

    private bool Set(string name, string value)
    {
        if (name == Reset)
        {
            Console.WriteLine("   reset: uptime restarts from 0");
            uptimeAtStart = TimeSpan.Zero;
            sinceStart = Stopwatch.StartNew();
            return true;
        }

        if (refused.Contains(name) || !settings.ContainsKey(name) || name == Uptime)
        {
            Console.WriteLine($"   {name} not changed");
            return false;
        }

        if (name == "media.printmode" && PrintModes.TryGetValue(value.ToUpperInvariant(), out var mode))
        {
            value = mode;
        }

        settings[name] = value;
        Console.WriteLine($"   {name} = {value}");
        return false;
    }

    /// <summary>
    /// ZPL text: ~SD sets the darkness; the rest (^MF, ^MPM, ^KP, ^JJ, ^JUS, ...) is only logged.
    /// </summary>
    private bool Zpl(string line)
    {
        var darkness = ZplDarkness().Match(line);
        if (darkness.Success)
        {
            lock (sync)
            {
                settings["zpl.relative_darkness"] = int.Parse(darkness.Groups[1].Value).ToString();
            }

            Console.WriteLine($"   zpl.relative_darkness = {settings["zpl.relative_darkness"]}");
        }

        return false;
    }

    /// <summary>
    /// Uptime as 8 digits: days, hours, minutes, seconds (ddhhmmss).
    /// </summary>
    private static string FormatUptime(TimeSpan t) => $"{t.Days % 100:D2}{t.Hours:D2}{t.Minutes:D2}{t.Seconds:D2}";

    private static TimeSpan ParseUptime(string? value) =>
        value is { Length: 8 }
            ? new TimeSpan(int.Parse(value[..2]), int.Parse(value[2..4]), int.Parse(value[4..6]), int.Parse(value[6..]))
            : TimeSpan.Zero;
}
