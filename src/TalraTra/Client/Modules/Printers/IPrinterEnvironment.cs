/*
 * Holds what is known of a printer on the network: addresses, ports, names, SNMP protocols,
 * offline state, product details and detection and wake-up OIDs. Every property is get-only, so
 * the five With methods are the only way to change those values through this interface; each
 * returns an IPrinterEnvironment, so callers keep the returned instance and can chain the calls.
 */
namespace TalraTra.Client.Modules.Printers;

public interface IPrinterEnvironment
{
    string Ip { get; }
    string MacAddress { get; }
    string SerialNumber { get; }
    int[] Ports { get; }
    string HostName { get; }
    string SystemName { get; }
    string[] SnmpProtocols { get; }
    bool IsOffline { get; }
    string[] DetectionOids { get; }
    string[] WakeUpOids { get; }
    IPrinterEnvironment WithOffLine(bool isOffLine);
    IPrinterEnvironment WithPorts(int[] ports);
    IPrinterEnvironment WithSnmpProtocols(string[] snmpProtocols);

    IPrinterEnvironment WithProductNumber(string productNumber);

    IPrinterEnvironment WithIsHPLFP(bool isHPLFP);

    string GetVersionName();

    string ProductNumber { get; }

    string SpecificModel { get; }

    bool IsHPLFP { get; }
}
