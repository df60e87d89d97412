/*
 * Downloads a file to a string result and tests endpoints into a string-keyed map, with a
 * withHpSDS flag.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalraTra.Client.Modules.HttpProxyClient
{
    public interface IHttpProxy
    {
        Task<string> DownloadFile(string relativePath, string url, string fileName);
        Task<IDictionary<string, string>> TestEndPoints(bool withHpSDS);
    }
}
