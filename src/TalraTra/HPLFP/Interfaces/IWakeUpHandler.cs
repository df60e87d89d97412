/*
 * Declares fetching one page from a host through a request factory; the result may be null.
 */
using TalraTra.HPLFP.Definition;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace TalraTra.HPLFP.Interfaces
{
    internal interface IWakeUpHandler
    {
        Task<GetPageResult?> GetPage(HttpClient client, LfpHost hostIP, Func<LfpHost, HttpRequestMessage> createMessage, HttpProtocol protocol, CancellationToken ct);
    }
}
