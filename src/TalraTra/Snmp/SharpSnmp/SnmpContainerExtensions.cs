/*
 * Registers the SNMP client services in a dependency-injection container. AddSnmpService is the
 * public entry point and calls private helpers that add the fast socket sender stack, packet
 * statistics, walkers, and the privacy provider finder with its auth and priv providers. Every
 * service is added as a singleton, so each container shares one instance of each. The several
 * IAuthProvider and IPrivProvider registrations are resolved together as an enumerable, which is
 * how PrivacyProviderFinder receives them.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using SyriVik.Snmp;
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.SharpSnmp.Auth;
using TalraTra.Snmp.SharpSnmp.Internal.Optimized;
using TalraTra.Snmp.SharpSnmp.Internal.Optimized.Auth;
using TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast;
using TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.BufferSenders;
using TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Channels;
using TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Pending;
using static TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.Pending.ReplyInfo;
using TalraTra.Snmp.SharpSnmp.Internal.Optimized.Walk;
using TalraTra.Snmp.SharpSnmp.Priv;
using ISnmpPacketsStatistics = TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.ISnmpPacketsStatistics;
using SnmpPacketsStatistics = TalraTra.Snmp.SharpSnmp.Internal.Optimized.Senders.Fast.SnmpPacketsStatistics;

namespace TalraTra.Snmp.SharpSnmp;

public static class SnmpContainerExtensions
{
	private static void AddSocketSenderFast(this IServiceCollection services)
	{
		services.AddSingleton<ISocketSender, SocketSenderFast>();
		services.AddSingleton<IReplyInfoFactory, ReplyInfo.Factory>();
		services.AddSingleton<IPendingRequestsForAllAgents.IFactory, PendingRequestsForAllAgents.Factory>();
		services.AddSingleton<IPendingRequestForAgent.IFactory, PendingRequestForAgentFactory>();
		services.AddSingleton<IMessageParser, MessageParser>();
		// TryAddSingleton keeps any registration made earlier, so a caller can supply its own
		// handler factory before calling AddSnmpService.
		services.TryAddSingleton<IUdpSocketHandlersFactory, UdpSocketHandlersFactory>();
		services.AddSnmpIo();
		// Also a TryAdd, so an earlier IUdpChannels registration wins over this one.
		services.TryAddSingleton<IUdpChannels, UdpChannels>();
		services.AddSingleton<ITimeTicker, TimeTicker>();
	}

	public static void AddSnmpPacketStatistics(this IServiceCollection services)
	{
		// One instance is registered under three interfaces, so the counters, the logger and the
		// options all share the same state.
		SnmpPacketsStatistics statistics = new SnmpPacketsStatistics();
		services.AddSingleton<ISnmpPacketsStatistics>(statistics);
		services.AddSingleton<ISnmpPacketsStatisticsLogger>(statistics);
		services.AddSingleton<ISnmpPacketsStatisticsOptions>(statistics);
	}

	/// <summary>
	/// Each line adds another IAuthProvider instead of replacing the last one, so the finder
	/// receives all five; running this twice would give it duplicate names, which its dictionary
	/// rejects.
	/// </summary>
	private static void AddAuthProviders(this IServiceCollection services)
	{
		services.AddSingleton<IAuthProvider, MD5AuthProvider>();
		services.AddSingleton<IAuthProvider, SHA1AuthProvider>();
		services.AddSingleton<IAuthProvider, SHA256AuthProvider>();
		services.AddSingleton<IAuthProvider, SHA384AuthProvider>();
		services.AddSingleton<IAuthProvider, SHA512AuthProvider>();
	}

	/// <summary>
	/// Ciphers the runtime cannot provide are left out, so asking for them fails as an unknown
	/// privacy protocol. Triple DES is always registered.
	/// </summary>
	private static void AddPrivProviders(this IServiceCollection services)
	{
		// IsSupported is read once at registration, so the set of ciphers is fixed for the
		// container's lifetime.
		if (DESPrivProvider.IsSupported)
			services.AddSingleton<IPrivProvider, DESPrivProvider>();
		services.AddSingleton<IPrivProvider, TripleDESPrivProvider>();
		if (AES128PrivProvider.IsSupported)
			services.AddSingleton<IPrivProvider, AES128PrivProvider>();
		if (AES192PrivProvider.IsSupported)
			services.AddSingleton<IPrivProvider, AES192PrivProvider>();
		if (AES256PrivProvider.IsSupported)
			services.AddSingleton<IPrivProvider, AES256PrivProvider>();
	}

	private static void AddPrivacyProviderFinder(this IServiceCollection services)
	{
		// The finder is registered before its providers; order does not matter, because they are
		// only resolved when the finder is first requested.
		services.AddSingleton<IPrivacyProviderFinder, PrivacyProviderFinder>();
		services.AddAuthProviders();
		services.AddPrivProviders();
	}

	/// <summary>
	/// Expects to run once per container, since the provider lists are added with AddSingleton and
	/// would be duplicated.
	/// </summary>
	public static void AddSnmpService(this IServiceCollection services)
	{
		services.AddSingleton<ISnmpLibService, SnmpLibServiceSync>();
		services.AddSingleton<IOptimizedSocket, OptimizedSocket>();
		services.AddSingleton<ISnmpLibServiceInternal, SnmpLibServiceInternalOptimized>();
		services.AddSingleton<ISnmpLibGetServiceInternal, SnmpLibGetServiceInternal>();
		services.AddSingleton<ISnmpLibWalkServiceInternal, SnmpLibWalkServiceInternal>();
		services.AddSingleton<IMessageToResultConverter, MessageToResultConverter>();
		services.AddSingleton<ISendAndReceiveParmFactory, SendAndReceiveParmFactory>();
		services.AddSocketSenderFast();
		services.AddSnmpPacketStatistics();
		services.AddSingleton<ISnmpWalker, SnmpWalker>();
		services.AddSingleton<ISnmpWalkerByNext, SnmpWalkerByNext>();
		services.AddSingleton<IHasNext, HasNext>();
		services.AddSingleton<ISnmpWalkerByBulk, SnmpWalkerByBulk>();
		services.AddPrivacyProviderFinder();
	}
}
