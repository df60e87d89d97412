using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Messaging;
using Microsoft.Extensions.DependencyInjection;
using SyriVik.Snmp;
using SyriVik.Snmp.Command;
using TalraTra.Common.Rules.Definition;
using TalraTra.Common.Services;
using TalraTra.Common.Services.Definition;
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.Definition.OperationResult;
using TalraTra.Snmp.SharpSnmp.Internal.Optimized;
using TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Pending;
using TalraTra.Snmp.SharpSnmp.Internal.Optimized.Walk;

namespace TalraTra.Client.Tests;

/// <summary>
/// Reading a printer over SNMP through ISnmpLibService as the agent registers it, against the
/// snmpsim stand-in.
/// </summary>
public class SnmpTests(SnmpSimFixture sim) : IClassFixture<SnmpSimFixture>
{
    private const string SysDescr = "1.3.6.1.2.1.1.1.0";
    private const string IfTable = "1.3.6.1.2.1.2.2";

    private Task<IGetResult> Get(ICommonParm common, string oid)
        => sim.Snmp.Get(new ISnmpLibService.GetParm(common, SnmpOid.Factory.Create(oid)), CancellationToken.None);

    private Task<IWalkResult> Walk(ICommonParm common, string oid, SnmpWalkOptions options)
        => sim.Snmp.Walk(new ISnmpLibService.WalkParm(common, SnmpOid.Factory.Create(oid), options), CancellationToken.None);

    [Theory]
    [InlineData("V1")]
    [InlineData("V2C")]
    [InlineData("V3")]
    public async Task Get_reads_sysDescr(string version)
    {
        var result = Assert.IsAssignableFrom<IGetResultOk>(await Get(SnmpSimFixture.Common(version), SysDescr));

        Assert.Equal(SysDescr, result.Variable.ToDottedString());
        Assert.StartsWith("RICOH IM C3000", result.Variable.AsString());
    }

    [Theory]
    [InlineData("V1", false, false)]
    [InlineData("V2C", false, false)]
    [InlineData("V2C", true, false)]
    [InlineData("V3", true, false)]
    [InlineData("V3", false, true)]
    public async Task Walk_reads_the_ifTable(string version, bool bulk, bool v3ByNext)
    {
        var options = new SnmpWalkOptions(bulk, 5, true, v3ByNext);

        var result = Assert.IsAssignableFrom<IWalkResultOk>(await Walk(SnmpSimFixture.Common(version), IfTable, options));

        Assert.Null(result.FailError);
        Assert.Equal(18, result.Variables.Count);
        Assert.All(result.Variables, v => Assert.StartsWith(IfTable + ".", v.ToDottedString()));
        Assert.Equal("1.3.6.1.2.1.2.2.1.1.1", result.Variables[0].ToDottedString());
        Assert.Equal("00-26-73-A1-B2-C3", result.Variables.Single(v => v.ToDottedString() == "1.3.6.1.2.1.2.2.1.6.2").ToMacAddress().Value);
    }

    [Fact]
    public async Task V3_walk_by_next_keeps_what_it_read_when_the_printer_stops_answering()
    {
        var socket = new StopsAnsweringAfter(sim.Host.Services.GetRequiredService<IOptimizedSocket>(), 5);
        var walk = new SnmpLibWalkServiceInternal(socket, sim.Host.Services.GetRequiredService<ISnmpWalker>());

        var result = await walk.InternalWalk(new ISnmpLibService.WalkParm(SnmpSimFixture.Common("V3"), SnmpOid.Factory.Create(IfTable), new SnmpWalkOptions(false, 5, false, true)), CancellationToken.None);

        Assert.Equal(5, Assert.IsAssignableFrom<IWalkResultOk>(result).Variables.Count);
    }

    [Fact]
    public async Task Cancelled_waits_for_the_pending_requests_cancel()
    {
        var pending = sim.Host.Services.GetRequiredService<IPendingRequestsForAllAgents.IFactory>().Create();
        var cancelled = new CancellationToken(true);

        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => pending.Handle(null!, cancelled));
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => pending.TryAdd(null!, cancelled));
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => pending.CheckTimeout(cancelled));
    }

    [Fact]
    public async Task Negative_integers_and_Counter64_values_keep_their_value()
    {
        var level = Assert.IsAssignableFrom<IGetResultOk>(await Get(SnmpSimFixture.Common("V2C"), "1.3.6.1.2.1.43.11.1.1.9.1.1"));
        var octets = Assert.IsAssignableFrom<IGetResultOk>(await Get(SnmpSimFixture.Common("V2C"), "1.3.6.1.2.1.31.1.1.1.6.2"));

        Assert.Equal(-3, level.Variable.GetValueAsInteger());
        Assert.Equal(SnmpDataType.Counter64, octets.Variable.DataType);
        Assert.Equal(12345678901234, octets.Variable.GetValueAsInteger());
    }

    [Fact]
    public async Task Wrong_credentials_give_failure_results()
    {
        var community = Assert.IsAssignableFrom<IGetResultFail>(await Get(SnmpSimFixture.Common("V2C", community: "wrong", timeout: 300, retries: 0), SysDescr));
        var password = Assert.IsAssignableFrom<IGetResultFail>(await Get(SnmpSimFixture.Common("V3", authPassword: "wrongpass123"), SysDescr));
        var walk = await Walk(SnmpSimFixture.Common("V3", authPassword: "wrongpass123"), IfTable, SnmpWalkOptions.Factory.Create(true, 5, true));

        Assert.Same(FailErrorTimeout.Instance, community.FailError);
        Assert.Equal(UsmStat.WrongDigests, Assert.IsType<FailErrorUserbasedSecurityModel>(password.FailError).UsmStat);
        Assert.IsAssignableFrom<IWalkResultFail>(walk);
    }

    [Fact]
    public async Task V3_protocol_names_match_in_any_case_and_unknown_names_fail()
    {
        var lowerCase = Assert.IsAssignableFrom<IGetResultOk>(await Get(SnmpSimFixture.Common("V3", authProtocol: "sha1", privProtocol: "aes128"), SysDescr));

        Assert.StartsWith("RICOH IM C3000", lowerCase.Variable.AsString());
        await Assert.ThrowsAsync<ArgumentException>(() => Get(SnmpSimFixture.Common("V3", authProtocol: "SHA2"), SysDescr));
        await Assert.ThrowsAsync<ArgumentException>(() => Get(SnmpSimFixture.Common("V3", privProtocol: "AES"), SysDescr));
    }

    [Fact]
    public async Task IsPrinterOnline_is_true_for_the_printer_and_false_for_a_closed_port()
    {
        var oids = SnmpOid.Factory.CreateList(["1.3.6.1.2.1.25.3.2.1.3.1", SysDescr]);

        Assert.True(await sim.Snmp.IsPrinterOnline(new ISnmpLibService.IsPrinterOnlineParm(SnmpSimFixture.Common("V2C"), oids), CancellationToken.None));
        Assert.False(await sim.Snmp.IsPrinterOnline(new ISnmpLibService.IsPrinterOnlineParm(SnmpSimFixture.Common("V2C", port: 1, timeout: 300, retries: 0), oids), CancellationToken.None));
    }

    [Theory]
    [InlineData("public", "00-26-73-A1-B2-C3")]
    [InlineData("zebra", "00-07-4D-5E-6F-70")]
    public async Task TryGetMacFromMib_returns_the_printers_MAC(string community, string mac)
    {
        var common = SnmpSimFixture.Common("V2C", community);
        var options = SnmpWalkOptions.Factory.Create(true, 10, false);
        var performer = new SnmpCommandPerformer(
            async (oid, ct) => (await sim.Snmp.Walk(new ISnmpLibService.WalkParm(common, SnmpOid.Factory.Create(oid.Value), options), ct)) is IWalkResultOk ok ? ok.Variables : [],
            async (oid, ct) => (await sim.Snmp.Get(new ISnmpLibService.GetParm(common, SnmpOid.Factory.Create(oid.Value)), ct)) is IGetResultOk ok ? ok.Variable : null);
        var service = sim.Host.Services.GetRequiredService<ITryGetMacFromMibService>();

        var found = await service.TryGetMacFromMibAsync(new MacAddressDiscoveryRules(SetupMacAddressDiscoveryRules.GetRules()), _ => false, performer, CancellationToken.None);

        Assert.Equal(mac, found?.Value);
    }

    [Fact]
    public async Task Values_as_text_keep_text_and_give_MACs_and_zero_octets_in_hex()
    {
        async Task<string> Text(string oid)
            => Assert.IsAssignableFrom<IGetResultOk>(await Get(SnmpSimFixture.Common("V2C"), oid)).Variable.GetValueAsString();

        Assert.Equal("ncmac0", await Text("1.3.6.1.2.1.2.2.1.2.2"));
        Assert.Equal("00:26:73:A1:B2:C3", await Text("1.3.6.1.2.1.2.2.1.6.2"));
        Assert.Equal("00", await Text("1.3.6.1.2.1.25.3.5.1.2.1"));
    }

    /// <summary>
    /// The agent's socket whose v3 get-next walk steps get no reply after the first ones, as from a
    /// printer that stops answering; the walk uses nothing else.
    /// </summary>
    private sealed class StopsAnsweringAfter(IOptimizedSocket socket, int replies) : IOptimizedSocket
    {
        public ValueTask<ISnmpMessage> GetNextV3(IOptimizedSocket.IGetParmV3 parm, CancellationToken ct)
            => replies-- > 0 ? socket.GetNextV3(parm, ct) : ValueTask.FromResult<ISnmpMessage>(null);

        public ValueTask<IReportMessageEnvelope> GetReport(IEndPointAndOptions endPointAndOptions, SnmpType snmpType, CancellationToken ct) => throw new NotSupportedException();
        public ValueTask<ISnmpMessage> GetV1V2(IOptimizedSocket.IGetParmV1V2 parm, CancellationToken ct) => throw new NotSupportedException();
        public ValueTask<ISnmpMessage> GetV3(IOptimizedSocket.IGetParmV3 parm, ISnmpMessage report, CancellationToken ct) => throw new NotSupportedException();
        public ValueTask<ISnmpMessage> GetV3(IOptimizedSocket.IGetParmV3 parm, CancellationToken ct) => throw new NotSupportedException();
        public ValueTask<ISnmpMessage> GetNextV3(IOptimizedSocket.IGetParmV3 parm, ISnmpMessage report, CancellationToken ct) => throw new NotSupportedException();
        public ValueTask<ISnmpMessage> GetNextV1V2(IEndPointAndOptions endPointAndOptions, OctetString community, Variable nextOid, VersionCode versionCode, CancellationToken ct) => throw new NotSupportedException();
        public ValueTask<ISnmpMessage> GetBulkV2(IEndPointAndOptions endPointAndOptions, OctetString community, Variable nextOid, int maxRepetitions, CancellationToken ct) => throw new NotSupportedException();
        public ValueTask<(ISnmpMessage theResult, ISnmpMessage theReport)> GetBulkV3(IEndPointAndOptions endPointAndOptions, Variable nextOid, int maxRepetitions, IProtocolSettingsV3 protocolSettingsV3, ISnmpMessage report, CancellationToken ct) => throw new NotSupportedException();
    }
}
