/*
 * Proxy host, port and credentials bound from the WebProxy section; HttpProxyClientHandler builds
 * the outgoing proxy from them.
 */
namespace TalraTra.Client.Modules.AgentConfigurations;

public class WebProxySettings
{
    public static readonly string SectionName = "WebProxy";

    public string Host { get; set; } = default!;

    public int Port { get; set; } = default!;

    public string UserName { get; set; } = default!;

    public string Password { get; set; } = default!;
}
