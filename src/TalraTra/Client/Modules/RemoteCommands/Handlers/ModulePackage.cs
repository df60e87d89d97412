using System;
using System.IO;
using System.Threading.Tasks;
using TalraTra.Client.Infrastructure;
using TalraTra.Client.Modules.HttpProxyClient;
using TalraTra.Security;

namespace TalraTra.Client.Modules.RemoteCommands.Handlers
{
    /// <summary>
    /// A module's update package: downloaded into downloads/&lt;module&gt; and extracted to
    /// downloads/&lt;module&gt;/extract, where the monitor's updater takes it.
    /// </summary>
    internal static class ModulePackage
    {
        public static async Task DownloadAndExtract(IHttpProxy httpProxy, string module, string url)
        {
            var fileName = Path.GetFileName(new Uri(url).LocalPath);
            var file = await httpProxy.DownloadFile(module, url, string.IsNullOrEmpty(fileName) ? module + ".zip" : fileName);
            if (string.IsNullOrEmpty(file) || !FileSystemHelpers.UnzipFile(file, Path.Combine(AppDirectory.DownloadsFolder, module, AppDirectory.DownloadsExtractRelativePath)))
            {
                throw new InvalidOperationException($"The download of {module} is empty or not a zip: {url}");
            }
        }
    }
}
