using SyriVik.Snmp.Types;

namespace TalraTra.Snmp.Definition
{
    /// <summary>
    /// Parameter class for Walk operations.
    /// </summary>
    /// <param name="Common">Common parameter</param>
    /// <param name="Oid">Oid</param>
    /// <param name="WalkOptions">Walk Options</param>
    public record WalkParm(ICommonParm Common, SnmpOid Oid, SnmpWalkOptions WalkOptions)
    {
        /// <summary>
        /// Gets the log line, this can be used to trace internal walk operations
        /// </summary>
        public string LogLine
            => $"{Common.EndPointAndOptions.EndPoint.Address.Value}, {Oid}, {Common.ProtocolSettings.VersionName}, {Common.EndPointAndOptions.EndPoint.Port.Value}, {Common.ProtocolSettings.ErrorName}, {Common.EndPointAndOptions.SendToOptions.For(OptionsSelector.Walk).Timeout}";
    }
}
