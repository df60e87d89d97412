/*
 * Exposes the embedded-mode settings through IOptionsMonitor and reads CurrentValue on every call,
 * so a configuration reload is seen without a restart. Each call takes its own snapshot, so values
 * read across a reload can come from different versions.
 */
using Microsoft.Extensions.Options;

namespace TalraTra.Client.Modules.AgentConfigurations
{
    public class EmbeddedModeProvider : IEmbeddedModeProvider
    {
        private readonly IOptionsMonitor<EmbeddedModeProviderSettings> options;

        public EmbeddedModeProvider(IOptionsMonitor<EmbeddedModeProviderSettings> options)
        {
            this.options = options;
        }

        public string FileFolder() => options.CurrentValue.FileFolder;
        public bool IsEnabled() => options.CurrentValue.IsEnabled;
        public int MaxDegreesOfParallelism() => options.CurrentValue.MaxDegreesOfParallelism;
        public int NrOfFilesToWork() => options.CurrentValue.NrOfFilesToWork;
        public string TableVersion() => options.CurrentValue.TableVersion;
    }
}
