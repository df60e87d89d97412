/*
 * Lets a settings section be read through the options system and also changed and saved back to a
 * JSON file. ConfigureWritable binds the section and registers a transient IWritableOptions<T>,
 * built from the host environment, the options monitor and the configuration root. Update rewrites
 * only the section at the bound path and then reloads configuration, so readers of the monitor see
 * the new values.
 */
using System;
using System.IO;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JsonSerializer = System.Text.Json.JsonSerializer;

namespace TalraTra.Client.Modules.AgentConfigurations
{
    public static class ServiceCollectionExtensions
    {
        public static void ConfigureWritable<T>(this IServiceCollection services, IConfigurationSection section,
            string file = "appsettings.json") where T : class, new()
        {
            services.Configure<T>(section);
            services.AddTransient<IWritableOptions<T>>(provider =>
            {
                // The cast requires the registered IConfiguration to be an IConfigurationRoot;
                // otherwise resolving the writable options throws. The root is needed for Reload.
                var configuration = (IConfigurationRoot)provider.GetRequiredService<IConfiguration>();
                var environment = provider.GetRequiredService<IHostingEnvironment>();
                var options = provider.GetRequiredService<IOptionsMonitor<T>>();
                // section.Path is the full colon-separated path, for example
                // "Serilog:MinimumLevel", which Update turns into a JSON token path.
                return new WritableOptions<T>(environment, options, configuration, section.Path, file);
            });
        }
    }

    public class SnmpAgentSettings
    {
        public static readonly string SectionName = "SnmpAgent";

        public bool UseBlocking { get; set; }
    }

    public class WebProxySettings
    {
        public static readonly string SectionName = "WebProxy";

        public string Host { get; set; }
        public int Port { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
    
    public class WritableOptions<T> : IWritableOptions<T> where T : class, new()
    {
        private readonly IHostingEnvironment _environment;
        private readonly IOptionsMonitor<T> _options;
        private readonly IConfigurationRoot _configuration;
        private readonly string _section;
        private readonly string _file;
        

        public WritableOptions(
            IHostingEnvironment environment,
            IOptionsMonitor<T> options,
            IConfigurationRoot configuration,
            string section,
            string file)
        {
            _environment = environment;
            _options = options;
            _configuration = configuration;
            _section = section;
            _file = file;
        }

        public T Value => _options.CurrentValue;
        public T Get(string name) => _options.Get(name);

        public void Update(Action<T> applyChanges, JsonMergeSettings jsonMergeSettings = null)
        {
            // Union merges arrays without repeating items already present. For example, file [a,
            // b] merged with updated [b, c] gives [a, b, c], so an item removed in applyChanges
            // stays in the file.
            jsonMergeSettings ??= new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Union };

            // A relative path resolves against the application's content root.
            var fileInfo = new FileInfo(Path.Combine(_environment.ContentRootPath, _file));
            var physicalPath = fileInfo.FullName;
            
            var jObject = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(physicalPath));
            // Colons become dots, so "Serilog:MinimumLevel" selects Serilog.MinimumLevel. If that
            // token is missing or is not an object, nothing is written and no error is raised.
            if (jObject.SelectToken(_section.Replace(':', '.')) is JObject jObjectSection)
            {
                var sectionObject = JsonConvert.DeserializeObject<T>(jObjectSection.ToString());
                applyChanges.Invoke(sectionObject);
                // Merging into the existing section keeps any keys in the file that T has no
                // property for.
                jObjectSection.Merge(JObject.Parse(JsonConvert.SerializeObject(sectionObject)), jsonMergeSettings);
                File.WriteAllText(physicalPath, JsonConvert.SerializeObject(jObject, Formatting.Indented));
                // Reloading lets IOptionsMonitor, and so Value, pick up the written values.
                _configuration.Reload();
            }
        }
    }
    
}
