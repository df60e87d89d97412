/*
 * Turns each platform service into labelled diagnostic lines, one line per property.
 */
namespace TalraTra.Client.Utilities;

internal static class PlatformServiceExtensions
{
    /// <summary>
    /// The lines are yielded lazily: the properties are read only when the sequence is enumerated,
    /// and read again on each enumeration.
    /// </summary>
    public static IEnumerable<string> ToDebugString(this IPlatformService platformService)
    {
        yield return $"OS Platform: {platformService.GetOsPlatform()}";
        yield return $"OS Architecture: {platformService.GetOsArchitecture}";
        yield return $"Is 64 Bit Operating System: {platformService.Is64BitOperatingSystem}";
        yield return $"Is 64 Bit Process: {platformService.Is64BitProcess}";
        yield return $"Processor Count: {platformService.ProcessorCount}";
        yield return $"Is Little Endian: {platformService.IsLittleEndian}";
    }

    public static IEnumerable<string> ToDebugString(this IPlatformOsService platformService)
    {
        yield return $"OS Description: {platformService.OSDescription}";
        yield return $"OS Version: {platformService.OSVersion}";
    }

    /// <summary>
    /// Enumerating this reads CoreCLRVersion and CoreCLRHash, which parse the core library's
    /// informational version, so an exception there appears while iterating, not when this method
    /// is called.
    /// </summary>
    public static IEnumerable<string> ToDebugString(this IPlatformNetCoreService platformService)
    {
        yield return $"NetCore Version: {platformService.NetCoreVersion}";
        yield return $"Framework Description: {platformService.FrameworkDescription}";
        yield return $"Runtime Identifier: {platformService.RuntimeIdentifier}";
        yield return $"CoreCLR Version: {platformService.CoreCLRVersion}";
        yield return $"CoreCLR Hash: {platformService.CoreCLRHash}";
    }
}
