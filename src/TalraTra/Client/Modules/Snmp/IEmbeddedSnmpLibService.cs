/*
 * Extends ISnmpLibService with a walk from one SnmpOid that returns a string-to-string map, the
 * same type IEmbeddedSnmpProxyFactory.Create takes as embeddedWalk.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Threading;
using TalraTra.Snmp.Definition;

namespace TalraTra.Client.Modules.Snmp
{
    public interface IEmbeddedSnmpLibService : ISnmpLibService
    {
        Task<IDictionary<string, string>> GetWalk(SnmpOid oid, CancellationToken ct);
    }
}
