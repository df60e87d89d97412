using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;

namespace TalraTra.Client.Tests;

/// <summary>
/// A stand-in from stubs/ run as a process from its built dll; ready once it prints its
/// "Listening on 127.0.0.1:PORT" line, killed on Dispose.
/// </summary>
internal sealed class StandIn : IDisposable
{
    private readonly Process process;
    private readonly ConcurrentQueue<string> output = new();

    private StandIn(string name, string[] args)
    {
        // The test runs from tests/<project>/bin/<Configuration>/net10.0/.
        var baseDirectory = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
        var configuration = Path.GetFileName(Path.GetDirectoryName(baseDirectory));
        var root = Path.GetFullPath(Path.Combine(baseDirectory, "../../../../.."));
        var dll = Path.Combine(root, "stubs", name, "bin", configuration!, "net10.0", name + ".dll");

        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
        start.ArgumentList.Add(dll);
        args.ToList().ForEach(start.ArgumentList.Add);
        var ready = new TaskCompletionSource<IPEndPoint>(TaskCreationOptions.RunContinuationsAsynchronously);
        process = new Process { StartInfo = start };
        process.OutputDataReceived += (_, e) =>
        {
            if (e.Data == null)
            {
                ready.TrySetException(new InvalidOperationException($"{name} ended: {string.Join("\n", output)}"));
                return;
            }

            output.Enqueue(e.Data);
            if (e.Data.StartsWith("Listening on "))
            {
                ready.TrySetResult(IPEndPoint.Parse(e.Data["Listening on ".Length..]));
            }
        };
        process.ErrorDataReceived += (_, e) => output.Enqueue(e.Data ?? "");
        process.Start();
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        try
        {
            EndPoint = ready.Task.WaitAsync(TimeSpan.FromSeconds(30)).GetAwaiter().GetResult();
        }
        catch
        {
            Dispose();
            throw;
        }
    }

    public IPEndPoint EndPoint { get; }

    /// <summary>
    /// The lines the stand-in has logged so far.
    /// </summary>
    public IEnumerable<string> Output => output;

    public static StandIn Start(string name, params string[] args) => new(name, args);

    public void Dispose()
    {
        process.Kill(entireProcessTree: true);
        process.WaitForExit();
        process.Dispose();
    }
}
