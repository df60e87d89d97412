/*
 * Gives a printer's id, environment and protocol settings (with or without a version name) and an
 * SNMP endpoint for a port that may be null.
 */
using TalraTra.Snmp.Definition;

namespace TalraTra.Client.Modules.Printers;

public interface IPrinter
{
    public PrinterId Id { get; }

    public IPrinterEnvironment Environment { get; }

    IProtocolSettings Protocol(string versionName);

    IProtocolSettings Protocol();

    ISnmpEndPoint GetEndPoint(int? port);
}
