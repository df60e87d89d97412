/*
 * Turns SNMPv3 protocol names and passwords into a SharpSnmpLib privacy provider. The finder
 * indexes the injected auth and priv providers by name. It resolves the authentication provider
 * first and then hands it to the privacy lookup, because the privacy provider is built around it.
 * Each of the four priv provider classes below maps one fixed name to a library privacy provider
 * built from the password as an OctetString.
 */
using Lextm.SharpSnmpLib;
using Lextm.SharpSnmpLib.Security;
using TalraTra.Snmp.Definition;
using TalraTra.Snmp.SharpSnmp.Auth;

namespace TalraTra.Snmp.SharpSnmp.Priv;

internal sealed class PrivacyProviderFinder : IPrivacyProviderFinder
{
	private readonly Dictionary<string, IAuthProvider> authProviders;
	private readonly Dictionary<string, IPrivProvider> privProviders;

	public PrivacyProviderFinder(IEnumerable<IAuthProvider> authProviders,
		IEnumerable<IPrivProvider> privProviders)
	{
		// Keyed by provider name without regard to case, so "sha1" finds SHA1.
		this.authProviders = authProviders.ToDictionary(p => p.AuthName, StringComparer.OrdinalIgnoreCase);
		// Two providers with the same name, compared without case, make ToDictionary throw an
		// ArgumentException when the finder is built.
		this.privProviders = privProviders.ToDictionary(p => p.PrivName, StringComparer.OrdinalIgnoreCase);
	}

	/// <summary>
	/// A null protocol name gives the default provider with no authentication; an unknown one fails
	/// the settings.
	/// </summary>
	private IAuthenticationProvider GetAuthenticationProvider(string?
			authentication, string? phrase)
	{
		if (authentication == null) return DefaultAuthenticationProvider.Instance;

		if (authProviders.TryGetValue(authentication, out var authProvider))
			return authProvider.GetAuthenticationProvider(phrase);

		throw new ArgumentException($"Unknown SNMPv3 authentication protocol '{authentication}'", nameof(authentication));
	}


	/// <summary>
	/// A null privacy protocol gives the default provider with no encryption, with the chosen auth
	/// provider; an unknown or unsupported one fails the settings.
	/// </summary>
	private IPrivacyProvider GetPrivacyProvider(IAuthenticationProvider auth, string?
		privProtocol, string? privPwd)
	{
		if (privProtocol == null) return new DefaultPrivacyProvider(auth);

		if (privProviders.TryGetValue(privProtocol, out var privProvider))
			return privProvider.GetPrivacyProvider(auth, privPwd);

		throw new ArgumentException($"Unknown SNMPv3 privacy protocol '{privProtocol}'", nameof(privProtocol));
	}

	public IPrivacyProvider GetPrivacyProvider(string?
			authenticationProtocol,
		string? authenticationPassword, string? privacyProtocol, string?
			privacyPassword)
	{
		// Authentication is resolved first, so an unknown auth name throws before the privacy name
		// is ever looked up.
		var authentication = GetAuthenticationProvider(authenticationProtocol,
			authenticationPassword);
		return GetPrivacyProvider(authentication, privacyProtocol, privacyPassword);
	}


	/// <summary>
	/// Unwraps the four setting values and runs the same two-step lookup; null values fall back to
	/// the default providers.
	/// </summary>
	public IPrivacyProvider GetPrivacyProvider(IProtocolSettingsV3 protocolSettings)
	{
		return GetPrivacyProvider(
			protocolSettings.AuthenticationProtocol.Value,
			protocolSettings.AuthenticationPassword.Value,
			protocolSettings.PrivacyProtocol.Value,
			protocolSettings.PrivacyPassword.Value);
	}
}


/// <summary>
/// IsSupported reports the library's AES support, and the container registration uses it to decide
/// whether to add this provider at all.
/// </summary>
internal class AES128PrivProvider : IPrivProvider
{
	public static bool IsSupported => AESPrivacyProviderBase.IsSupported;

	public string PrivName => "AES128";

	public IPrivacyProvider GetPrivacyProvider(IAuthenticationProvider auth, string privPwd)
	{
		// The password and the chosen auth provider both go into the library provider, so the
		// cipher is tied to that authentication.
		return new AESPrivacyProvider(new OctetString(privPwd), auth);
	}
}


/// <summary>
/// Same as the AES128 provider except for the name and the 192-bit library provider it builds.
/// </summary>
internal class AES192PrivProvider : IPrivProvider
{
	public static bool IsSupported => AESPrivacyProviderBase.IsSupported;

	public string PrivName => "AES192";


	public IPrivacyProvider GetPrivacyProvider(IAuthenticationProvider auth, string privPwd)
	{
		return new AES192PrivacyProvider(new OctetString(privPwd), auth);
	}
}


/// <summary>
/// Same as the AES128 provider except for the name and the 256-bit library provider it builds.
/// </summary>
internal class AES256PrivProvider : IPrivProvider
{
	public static bool IsSupported => AESPrivacyProviderBase.IsSupported;

	public string PrivName => "AES256";


	public IPrivacyProvider GetPrivacyProvider(IAuthenticationProvider auth, string privPwd)
	{
		return new AES256PrivacyProvider(new OctetString(privPwd), auth);
	}
}


/// <summary>
/// DES support is checked separately through the library's own DES flag, not the AES one.
/// </summary>
internal class DESPrivProvider : IPrivProvider
{
	public static bool IsSupported => DESPrivacyProvider.IsSupported;

	public string PrivName => "DES";


	public IPrivacyProvider GetPrivacyProvider(IAuthenticationProvider auth, string privPwd)
	{
		return new DESPrivacyProvider(new OctetString(privPwd), auth);
	}
}
