// Stand-in for an HP DesignJet large-format printer: it replaces the printer's web server as the
// agent's HP LFP collector (TalraTra.HPLFP) reads it. It serves the status and usage pages from data/ (their
// <Timestamp> set to the time of each request) and takes the wake-up POST. With --asleep it answers
// every page with a sleep page (without <Current_Printer_Configuration>) until the wake-up arrives;
// with --never-wake it stays asleep. Each request is logged.
//   dotnet run --project stubs/HpLfpPrinter -- [--port 80] [--asleep] [--never-wake]
using System.Text.RegularExpressions;

var port = 80;
var neverWake = args.Contains("--never-wake");
var asleep = neverWake || args.Contains("--asleep");
var portIndex = Array.IndexOf(args, "--port");
if (portIndex >= 0)
{
    port = int.Parse(args[portIndex + 1]);
}

var builder = WebApplication.CreateSlimBuilder();
builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
builder.Logging.ClearProviders();
var app = builder.Build();
var data = Path.Combine(AppContext.BaseDirectory, "data");

app.Use(async (context, next) =>
{
    Console.WriteLine($"{context.Request.Method} {context.Request.Path}{context.Request.QueryString}");
    await next();
    Console.WriteLine($"   {context.Response.StatusCode}{(asleep ? " (asleep)" : "")}");
});

app.MapGet("/hp/device/webAccess/open_status.xml", () => Page("open_status.xml"));
app.MapGet("/hp/device/webAccess/open_usage.xml", () => Page("open_usage.xml"));

// The path and body the agent's DesignJetDefinition.WakeUp sends.
app.MapPost("/wakeup.htm/config", async (HttpRequest request) =>
{
    var body = await new StreamReader(request.Body).ReadToEndAsync();
    Console.WriteLine($"   body: {body}");
    if (body.Contains("WakeUp=") && !neverWake)
    {
        asleep = false;
    }

    return Results.Content("<html><body>Waking up</body></html>", "text/html");
});

await app.StartAsync();
Console.WriteLine($"Listening on 127.0.0.1:{port}");
await app.WaitForShutdownAsync();

IResult Page(string name)
{
    var xml = File.ReadAllText(Path.Combine(data, asleep ? "asleep.xml" : name));
    xml = Regex.Replace(xml, "<Timestamp>.*?</Timestamp>", $"<Timestamp>{DateTime.UtcNow:yyyy-MM-ddTHH:mm:ss.fffZ}</Timestamp>");
    return Results.Content(xml, "text/xml");
}
