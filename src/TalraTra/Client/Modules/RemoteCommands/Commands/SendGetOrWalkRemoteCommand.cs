namespace TalraTra.Client.Modules.RemoteCommands.Commands;

/// <summary>
///     Remote command for an SNMP get or walk on a device with the address and credentials given
/// </summary>
/// <param name="CommandId">The command's ID</param>
/// <param name="CustomerId">The customer ID</param>
/// <param name="IpAddress">The device's IP address or host name</param>
/// <param name="Port">The SNMP port (161 when null)</param>
/// <param name="Timeout">The get and walk timeout in ms (the library's default when null)</param>
/// <param name="Version">The SNMP version (V1, V2C or V3)</param>
/// <param name="Community">The v1/v2c community</param>
/// <param name="Username">The v3 user</param>
/// <param name="ContextName">The v3 context</param>
/// <param name="AuthenticationProtocol">The v3 authentication protocol</param>
/// <param name="AuthenticationPassword">The v3 authentication password</param>
/// <param name="PrivacyProtocol">The v3 privacy protocol</param>
/// <param name="PrivacyPassword">The v3 privacy password</param>
/// <param name="RootOid">The OID to get, or the root OID to walk from</param>
/// <param name="DoWalk">Whether to do a walk</param>
/// <param name="ContentType">The content type to use for exporting the SNMP data</param>
public record SendGetOrWalkRemoteCommand(
    string CommandId,
    int CustomerId,
    string IpAddress,
    int? Port,
    int? Timeout,
    string Version,
    string Community,
    string Username,
    string ContextName,
    string AuthenticationProtocol,
    string AuthenticationPassword,
    string PrivacyProtocol,
    string PrivacyPassword,
    string RootOid,
    bool DoWalk,
    string ContentType,
    string Otp
) : RemoteCommand(CommandId, Otp);
