// Stand-in for the backend (the server the agent registers with and reports to over dca.proto).
// A plain ASP.NET Core gRPC server: it answers from JSON files in its data folder, hands out
// remote commands queued as files and appends everything the agent posts to a log file.
using System.Reflection;
using Backend;

var builder = WebApplication.CreateBuilder(new WebApplicationOptions
{
    Args = args,
    ContentRootPath = AppContext.BaseDirectory
});

// Without --urls the stand-in listens on 127.0.0.1 at the configured port; Kestrel's endpoint
// defaults (appsettings.json) make every endpoint plain HTTP/2, as the agent's h2c channel needs.
if (string.IsNullOrEmpty(builder.Configuration["urls"]))
{
    builder.WebHost.UseUrls($"http://127.0.0.1:{builder.Configuration.GetValue("Port", 5100)}");
}

var projectFolder = typeof(DcaService).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
    .FirstOrDefault(a => a.Key == "ProjectFolder")?.Value ?? AppContext.BaseDirectory;
string SettingPath(string key, string fallback) =>
    Path.GetFullPath(Path.Combine(projectFolder, builder.Configuration[key] is { Length: > 0 } value ? value : fallback));

var store = new BackendStore(
    SettingPath("DataFolder", "data"),
    SettingPath("QueueFolder", "queue"),
    SettingPath("PostLog", "posted.log"));

builder.Services.AddSingleton(store);
builder.Services.AddGrpc(options => options.EnableDetailedErrors = true);

var app = builder.Build();
app.MapGrpcService<DcaService>();
app.Logger.LogInformation("Backend stand-in: data {DataFolder}, queue {QueueFolder}, post log {PostLog}",
    store.DataFolder, store.QueueFolder, store.PostLog);
app.Run();
