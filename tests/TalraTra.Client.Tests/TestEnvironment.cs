using System.Runtime.CompilerServices;

namespace TalraTra.Client.Tests;

/// <summary>
/// Points the agent's AppData folder (under HOME) at a fresh temporary folder before any test runs.
/// </summary>
internal static class TestEnvironment
{
    public static readonly string Home = Path.Combine(Path.GetTempPath(), "talratra-tests-" + Guid.NewGuid().ToString("N"));

    [ModuleInitializer]
    internal static void Initialize()
    {
        Directory.CreateDirectory(Home);
        Environment.SetEnvironmentVariable("HOME", Home);
    }
}
