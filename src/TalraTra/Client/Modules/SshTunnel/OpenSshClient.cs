using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using Microsoft.Extensions.Logging;
using TalraTra.Client.Infrastructure;

namespace TalraTra.Client.Modules.SshTunnel;

/// <summary>
/// A reverse SSH tunnel to a relay through the system's OpenSSH client (AppDirectory.SshCommandPath):
/// the relay's forward port leads to the printer's web port. The session's compact id is the user
/// on the relay, the private key authenticates it, and only the relay's host key (its type given,
/// the key in the user's known_hosts) is accepted.
/// </summary>
public class OpenSshClient
{
    private readonly string host;
    private readonly int port;
    private readonly string hostKey;
    private readonly string compactSessionId;
    private readonly string privateKeyFile;

    public OpenSshClient(string host, int port, string hostKey, string compactSessionId, string privateKeyFile)
    {
        this.host = host;
        this.port = port;
        this.hostKey = hostKey;
        this.compactSessionId = compactSessionId;
        this.privateKeyFile = privateKeyFile;
    }

    /// <summary>
    /// Whether the relay's SSH port takes a TCP connection, trying retries times with timeout
    /// seconds each.
    /// </summary>
    public bool CheckSshPortOpen(int retries, int timeout)
    {
        for (var i = 0; i < retries; i++)
        {
            try
            {
                using var client = new TcpClient();
                if (client.ConnectAsync(host, port).Wait(TimeSpan.FromSeconds(timeout)) && client.Connected)
                {
                    return true;
                }
            }
            catch (AggregateException)
            {
            }
        }

        return false;
    }

    /// <summary>
    /// Runs ssh with the reverse tunnel and returns when it ends (the relay closes the session or
    /// stops answering keepAliveInterval-second keep-alives three times); its output is logged.
    /// Throws when ssh ends with a non-zero exit code (login or forward refused, relay lost).
    /// </summary>
    public void OpenTunnel(string printerIp, int printerPort, int serverForwardPort, int keepAliveInterval, ILogger logger)
    {
        // ssh ignores a private key that others can read.
        if (!OperatingSystem.IsWindows())
        {
            File.SetUnixFileMode(privateKeyFile, UnixFileMode.UserRead | UnixFileMode.UserWrite);
        }

        var start = new ProcessStartInfo(AppDirectory.SshCommandPath)
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false
        };
        foreach (var argument in TunnelArguments(printerIp, printerPort, serverForwardPort, keepAliveInterval))
        {
            start.ArgumentList.Add(argument);
        }

        using var process = new Process { StartInfo = start };
        process.OutputDataReceived += (_, e) => { if (e.Data != null) logger.LogInformation("ssh: {line}", e.Data); };
        process.ErrorDataReceived += (_, e) => { if (e.Data != null) logger.LogInformation("ssh: {line}", e.Data); };
        process.Start();
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        process.WaitForExit();
        logger.LogInformation("ssh tunnel to {host}:{port} ended with exit code {code}", host, port, process.ExitCode);
        if (process.ExitCode != 0)
        {
            throw new InvalidOperationException($"ssh ended with exit code {process.ExitCode}");
        }
    }

    /// <summary>
    /// The ssh command line: no remote command, the forward must succeed, keep-alives, and the
    /// relay's forward port (on its loopback) forwarded to the printer's port.
    /// </summary>
    internal IReadOnlyList<string> TunnelArguments(string printerIp, int printerPort, int serverForwardPort, int keepAliveInterval) =>
    [
        "-N", "-T",
        "-i", privateKeyFile,
        "-p", port.ToString(),
        "-o", "BatchMode=yes",
        "-o", "IdentitiesOnly=yes",
        "-o", "StrictHostKeyChecking=yes",
        "-o", "UserKnownHostsFile=" + Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), ".ssh", "known_hosts"),
        "-o", "HostKeyAlgorithms=" + hostKey.Split(' ')[0],
        "-o", "ExitOnForwardFailure=yes",
        "-o", $"ServerAliveInterval={keepAliveInterval}",
        "-o", "ServerAliveCountMax=3",
        "-R", $"{serverForwardPort}:{printerIp}:{printerPort}",
        $"{compactSessionId}@{host}"
    ];
}
