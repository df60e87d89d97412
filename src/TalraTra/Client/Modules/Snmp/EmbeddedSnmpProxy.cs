using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using SyriVik.Snmp;
using TalraTra.Client.Modules.AgentConfigurations.CustomerConfigurations;
using TalraTra.Client.Modules.AgentConfigurations.DiscoveryRules;
using TalraTra.Client.Modules.Printers;
using TalraTra.Common.Services.Definition;
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.Definition.OperationResult;

namespace TalraTra.Client.Modules.Snmp;

/// <summary>
/// Discovery and scans against a stored walk (OID without leading dot → value as text) instead of
/// a live device: the brand, model, serial number and MAC rules of SnmpProxyBase run on an
/// ISnmpLibService that answers gets and walks from the walk.
/// </summary>
public class EmbeddedSnmpProxy : SnmpProxyBase, IEmbeddedSnmpProxy
{
    private readonly IDictionary<string, string> embeddedWalk;
    private readonly ILogger<EmbeddedSnmpProxy> logger;

    public EmbeddedSnmpProxy(IDictionary<string, string> embeddedWalk, IPrintersService printersService,
        ITryGetMacFromMibService tryGetMacFromMibService, ILogger<EmbeddedSnmpProxy> logger = null)
        : base(new StoredWalk(embeddedWalk), printersService, tryGetMacFromMibService)
    {
        this.embeddedWalk = embeddedWalk;
        this.logger = logger ?? new NullLogger<EmbeddedSnmpProxy>();
    }

    /// <summary>
    /// The printer of the walk at the given address, when a brand rule matches it and no exclusion
    /// names its address, MAC or serial number.
    /// </summary>
    public async IAsyncEnumerable<Printer> DiscoverPrinters(CustomerConfiguration customerConfiguration, DiscoveryRulesConfiguration discoveryRules,
        CustomerExclusion[] excluded, CustomerOverride[] overrides, string ipAddress, [EnumeratorCancellation] CancellationToken ct)
    {
        if (SnmpProxy.IsExcluded(excluded, ipAddress, null, null))
        {
            logger.LogInformation("Device excluded - ipaddress: {ip}", ipAddress);
            yield break;
        }

        // A walk carries no credential: the device counts as a v2c device without community.
        var device = new IpTesterResult(ipAddress, ProtocolSettings.Factory.Create("V2C", null, null, null, null, null, null, null), null, Array.Empty<int>());
        var brandAndModel = await TryGetBrandAndModel(device, discoveryRules, customerConfiguration, overrides, ct);
        if (string.IsNullOrEmpty(brandAndModel.Brand))
        {
            logger.LogWarning("No brand found in the walk - ipaddress: {ip}", ipAddress);
            yield break;
        }

        if (SnmpProxy.IsExcluded(excluded, ipAddress, device.MacAddress, brandAndModel.SerialNumber))
        {
            logger.LogInformation("Device excluded - ipaddress: {ip}, macaddress: {mac}, serialnumber: {serial}", ipAddress, device.MacAddress, brandAndModel.SerialNumber);
            yield break;
        }

        yield return SnmpProxy.NewPrinter(customerConfiguration, ipAddress, device, brandAndModel);
    }

    /// <summary>
    /// As a live scan reads them: the value of each OID the walk holds, else the values under it.
    /// </summary>
    public Task<OidValue[]> Scan(IEnumerable<SnmpOid> oids, CustomerConfiguration customerConfiguration, CancellationToken ct)
    {
        var values = new List<OidValue>();
        foreach (var oid in oids.Select(x => x.ToDottedString()))
        {
            if (embeddedWalk.TryGetValue(oid, out var value))
            {
                values.Add(new OidValue(oid, value));
                continue;
            }

            values.AddRange(StoredWalk.Under(embeddedWalk.Keys, oid).Select(key => new OidValue(key, embeddedWalk[key])));
        }

        return Task.FromResult(values.ToArray());
    }

    /// <summary>
    /// Gets and walks answered from the walk. Values are octet strings in the request's encoding,
    /// except a MAC written as six hex octets joined by ':' (as walks print it), which is six octets again.
    /// </summary>
    private sealed class StoredWalk(IDictionary<string, string> walk) : ISnmpLibService
    {
        private static readonly Regex Mac = new("^[0-9A-Fa-f]{2}(:[0-9A-Fa-f]{2}){5}$");

        public Task<IGetResult> Get(ISnmpLibService.GetParm parm, CancellationToken ct) =>
            Task.FromResult(walk.TryGetValue(parm.Oid.ToDottedString(), out var value)
                ? GetResult.Factory.Ok(Variable(parm.Oid.ToDottedString(), value, parm.Common))
                : GetResult.Factory.Fail());

        public Task<IWalkResult> Walk(ISnmpLibService.WalkParm parm, CancellationToken ct) =>
            Task.FromResult(WalkResult.Factory.Ok(Under(walk.Keys, parm.Oid.ToDottedString())
                .Select(key => Variable(key, walk[key], parm.Common)).ToList()));

        /// <summary>
        /// The OIDs below the root, in OID order.
        /// </summary>
        internal static IEnumerable<string> Under(IEnumerable<string> oids, string root) =>
            oids.Where(x => x.StartsWith(root + ".", StringComparison.Ordinal)).Order(Comparer<string>.Create(CompareOids));

        private static int CompareOids(string a, string b)
        {
            var x = a.Split('.');
            var y = b.Split('.');
            for (var i = 0; i < Math.Min(x.Length, y.Length); i++)
            {
                var c = uint.Parse(x[i]).CompareTo(uint.Parse(y[i]));
                if (c != 0)
                {
                    return c;
                }
            }

            return x.Length.CompareTo(y.Length);
        }

        private static ISnmpVariable Variable(string oid, string value, ICommonParm common) =>
            SnmpVariableFactory.CreateFromBytes(Oid.Create(oid), Mac.IsMatch(value)
                ? BerEncoder.OctetString(Convert.FromHexString(value.Replace(":", "")))
                : BerEncoder.OctetString(value, common.Encoding), common.Encoding);
    }
}
