namespace TalraTra.Client.Modules.Environment;

/// <summary>
/// Opens remote web access to a printer: RemoteWsSupervisor starts a RemoteWsActor for it. The
/// fields are those of the RemoteWs remote command.
/// </summary>
public record ExecuteWs(
    string CommandId,
    string IpAddress,
    int Port,
    int[] Ports,
    string SessionId,
    string CompactSessionId,
    int SshServerForwardPort,
    int SshTestRetries,
    int SshTestTimeout,
    bool UseSsl,
    string MpsStack);

/// <summary>
/// Tells a RemoteWsActor to open its tunnel.
/// </summary>
public class Activate
{
    private Activate() { }
    public static Activate Instance { get; } = new();
}

/// <summary>
/// The SSH relay of remote web access (section RemoteWs). Empty values keep the relay the code
/// names for the stack; a run points RelayHost (with RelayPort and the relay's host key) at another
/// relay, e.g. a local sshd.
/// </summary>
public class RemoteWsSettings
{
    public const string SectionName = "RemoteWs";

    public string RelayHost { get; set; }
    public int RelayPort { get; set; }
    public string RelayHostKey { get; set; }
}
