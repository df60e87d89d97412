using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Grpc.Net.Client;
using TalraTra.Server.DTO.Protos;

namespace TalraTra.Client.Tests;

/// <summary>
/// Starts the backend stand-in (stubs/Backend, built before the tests) as a process on a free
/// loopback port, with its own copy of the shipped data and an empty queue; Dispose stops it.
/// </summary>
internal sealed class BackendStandIn : IDisposable
{
    private readonly Process process;
    private readonly string folder;
    private readonly StringBuilder output = new();

    private BackendStandIn(Process process, string folder, string url)
    {
        this.process = process;
        this.folder = folder;
        Url = url;
    }

    public string Url { get; }
    public string DataFolder => Path.Combine(folder, "data");
    public string QueueFolder => Path.Combine(folder, "queue");
    public string PostLog => Path.Combine(folder, "posted.log");

    /// <summary>
    /// The logged calls of one RPC, oldest first.
    /// </summary>
    public IEnumerable<Newtonsoft.Json.Linq.JObject> Posted(string rpc) =>
        (File.Exists(PostLog) ? File.ReadAllLines(PostLog) : [])
        .Select(Newtonsoft.Json.Linq.JObject.Parse)
        .Where(x => (string?)x["rpc"] == rpc);

    /// <summary>
    /// Queues a remote command message for the next GetPing.
    /// </summary>
    public void Queue(string command, object args)
    {
        Directory.CreateDirectory(QueueFolder);
        File.WriteAllText(Path.Combine(QueueFolder, $"{DateTime.UtcNow:yyyyMMddHHmmssfff}-{Guid.NewGuid():N}.json"),
            Newtonsoft.Json.JsonConvert.SerializeObject(new { Command = command, Args = args }));
    }

    public static async Task<BackendStandIn> Start()
    {
        var binFolder = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
        var framework = Path.GetFileName(binFolder);
        var configuration = Path.GetFileName(Path.GetDirectoryName(binFolder));
        var root = new DirectoryInfo(binFolder);
        while (!File.Exists(Path.Combine(root.FullName, "TalraTra.sln")))
        {
            root = root.Parent ?? throw new InvalidOperationException("TalraTra.sln not found above " + binFolder);
        }
        var project = Path.Combine(root.FullName, "stubs", "Backend");
        var dll = Path.Combine(project, "bin", configuration!, framework, "Backend.dll");

        var folder = Path.Combine(Path.GetTempPath(), "backend-stand-in-" + Guid.NewGuid().ToString("N"));
        CopyFolder(Path.Combine(project, "data"), Path.Combine(folder, "data"));

        var url = $"http://127.0.0.1:{FreePort()}";
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
        foreach (var argument in new[] { dll, "--urls", url, "--DataFolder", Path.Combine(folder, "data"),
                     "--QueueFolder", Path.Combine(folder, "queue"), "--PostLog", Path.Combine(folder, "posted.log") })
        {
            start.ArgumentList.Add(argument);
        }
        var standIn = new BackendStandIn(Process.Start(start)!, folder, url);
        standIn.process.OutputDataReceived += (_, e) => standIn.Record(e.Data);
        standIn.process.ErrorDataReceived += (_, e) => standIn.Record(e.Data);
        standIn.process.BeginOutputReadLine();
        standIn.process.BeginErrorReadLine();
        await standIn.WaitUntilAnswering();
        return standIn;
    }

    public void Dispose()
    {
        if (!process.HasExited)
        {
            process.Kill(entireProcessTree: true);
            process.WaitForExit(5000);
        }
        process.Dispose();
        try { Directory.Delete(folder, recursive: true); } catch (IOException) { }
    }

    private async Task WaitUntilAnswering()
    {
        using var channel = GrpcChannel.ForAddress(Url);
        var client = new Dca.DcaClient(channel);
        for (var attempt = 0; ; attempt++)
        {
            try
            {
                await client.HealthAsync(new VoidRequest(), deadline: DateTime.UtcNow.AddSeconds(2));
                return;
            }
            catch (Grpc.Core.RpcException) when (attempt < 100 && !process.HasExited)
            {
                await Task.Delay(200);
            }
            catch (Grpc.Core.RpcException e)
            {
                Dispose();
                throw new InvalidOperationException($"Backend stand-in did not answer at {Url}:\n{Output}", e);
            }
        }
    }

    private string Output { get { lock (output) return output.ToString(); } }

    private void Record(string? line)
    {
        if (line is not null) lock (output) output.AppendLine(line);
    }

    private static int FreePort()
    {
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    private static void CopyFolder(string from, string to)
    {
        foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
        {
            var target = Path.Combine(to, Path.GetRelativePath(from, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target)!);
            File.Copy(file, target);
        }
    }
}
