/*
 * Holds one device's remote-session connection details; only CommandId and Otp reach the
 * RemoteCommand base.
 */
namespace TalraTra.Client.Modules.RemoteCommands.Commands;

/// <summary>
/// Record equality compares Ports by array reference, not by element contents.
/// </summary>
public record RemoteWsRemoteCommand(string CommandId, int CustomerId, int CustomerConfigurationId, int DeviceId, string SerialNumber, string IpAddress, string MacAddress, string Brand, string Model, int Port, string SessionId, string CompactSessionId, int SshServerForwardPort, string Otp, int[] Ports, bool UseSsl, int SshTestRetries, int SshTestTimeout, string MpsStack) : RemoteCommand(CommandId, Otp);
