using Microsoft.Extensions.DependencyInjection;
using TalraTra.Client.Infrastructure;
using TalraTra.HPLFP.Definition;
using TalraTra.Zebra.Definition;

namespace TalraTra.Client.Tests;

public class StartTests
{
    [Fact]
    public void Start_seeds_the_settings_files_and_resolves_the_parts()
    {
        using var host = Program.CreateHost([]);

        Assert.StartsWith(TestEnvironment.Home, AppDirectory.AppDataPath);
        Assert.True(File.Exists(AppDirectory.CommonSettingsFile));
        Assert.True(File.Exists(AppDirectory.SecuritySettingsFile));
        Assert.NotNull(host.Services.GetRequiredService<IHpLfpCollector>());
        Assert.NotNull(host.Services.GetRequiredService<IZbrClient>());
    }
}
