namespace TalraTra.Client.Modules.RemoteCommands.Commands;

/// <summary>
///     Remote command for doing an SNMP walk on a printer using an existing config
/// </summary>
/// <param name="CommandId">The command's ID</param>
/// <param name="DoWalk">Whether to do a walk</param>
/// <param name="CustomerId">The customer ID</param>
/// <param name="CustomerConfigurationId">The ID for the customer's config to use for SNMP</param>
/// <param name="PrinterId">The ID of the printer to use in the walk</param>
/// <param name="RootOid">The root OID to start walking from</param>
/// <param name="Port">An optional port to override PRINTER_CONFIG API use with</param>
/// <param name="Timeout">An optional timeout to override PRINTER_CONFIG API use with</param>
/// <param name="ContentType">The content type to use for exporting the SNMP walk data</param>
/// <param name="UseBulkWalk">Whether to use bulk walk</param>
/// <param name="MaxEntries">The amount of entries to get when using bulk walk</param>
public record SendGetOrWalkByPrinterConfigRemoteCommand (
    string CommandId,
    bool DoWalk,
    int  CustomerId,
    int  CustomerConfigurationId,
    int  PrinterId,
    string RootOid,
    int? Port,
    int? Timeout,
    string ContentType,
    string Otp,
    bool UseBulkWalk,
    int? MaxEntries
) : RemoteCommand(CommandId, Otp);
