/*
 * Carries out the client's outbound HTTP work through an injected HttpClient: it downloads files
 * into the downloads folder and checks whether a fixed set of endpoints can be reached.
 * DownloadFile refuses URLs that fail the domain check, writes the body under
 * AppDirectory.DownloadsFolder and discards empty results. TestEndPoints tries each endpoint in
 * turn, each with its own short timeout, and reports a status per URL instead of throwing.
 */
using System.Net.Mime;
using TalraTra.Client.Infrastructure;
using TalraTra.Client.Utilities;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace TalraTra.Client.Modules.HttpProxyClient;

public interface IHttpProxy
{
    Task<string> DownloadFile(string relativePath, string url, string fileName);
    Task<IDictionary<string, string>> TestEndPoints(bool withHpSDS);
}

public class HttpProxy : IHttpProxy
{
    private readonly HttpClient client;
    private readonly ILogger<HttpProxy> logger;

    public HttpProxy(HttpClient client, ILogger<HttpProxy>? logger = null)
    {
        this.client = client;
        // Without a logger a NullLogger is used, so the field is never null.
        this.logger = logger ?? new NullLogger<HttpProxy>();
    }

    /// <summary>
    /// Downloads a file from a SyriVik domain into the downloads folder under relativePath and
    /// returns the full path, or an empty string when the body was empty.
    /// </summary>
    public async Task<string> DownloadFile(string relativePath, string url, string fileName)
    {
        // The domain check runs before the try block, so a rejected URL throws this exception
        // directly rather than the wrapped download error.
        if (!DomainVerifier.IsSyriVikDomain(url))
        {
            throw new InvalidOperationException("Invalid SyriVik Url detected: " + url);
        }

        var filePath = string.Empty;
        try
        {
            //Create extract folder 
            string dirExtract = Path.Combine(AppDirectory.DownloadsFolder,
                relativePath);

            // relativePath may name nested folders; CreateDirectory builds any missing parents,
            // including DownloadsFolder itself.
            if (!Directory.Exists(dirExtract))
            {
                Directory.CreateDirectory(dirExtract);
            }

            filePath = Path.Combine(dirExtract, fileName);

            var response = await this.client.GetByteArrayAsync(url);

            // An existing file with the same name is overwritten.
            File.WriteAllBytes(filePath, response);
        }
        catch (Exception ex)
        {
            // Any failure while creating folders, fetching or writing is rethrown with the URL
            // added, and the original exception is kept as InnerException.
            throw new InvalidOperationException("Error during download File: " + url, ex);
        }
        finally
        {
            // Runs on success and on failure: a zero-byte file is deleted. On success the method
            // then returns an empty string, e.g. a 0-byte response leaves no file and yields an
            // empty path; on failure the exception still propagates.
            if (!string.IsNullOrEmpty(filePath))
            {
                var fileCheck = new FileInfo(filePath);
                if (fileCheck.Exists && fileCheck.Length == 0)
                {
                    File.Delete(filePath);
                    filePath = string.Empty;
                }
            }
        }

        return filePath;
    }

    public async Task<IDictionary<string, string>> TestEndPoints(bool withHpSDS)
    {
        IDictionary<string, string> endpointsResult = new Dictionary<string, string>();

        var endpoints = new List<string> {
            "https://cdn2.syrivik.example",
            "https://dca4.syrivik.example",
            "https://dca.syrivik.example",
            "https://usdca.syrivik.example",
            "https://eu01-broker.syrivik.example",
            "https://eu01-dca.syrivik.example",
            "https://eu02-dca.syrivik.example",
            "https://us01-broker.syrivik.example",
            "https://us01-dca.syrivik.example",
            "https://us02-dca.syrivik.example",
            "https://usbeta-dca.syrivik.example"
        };

        // The flag appends twelve more endpoints to the eleven fixed ones.
        if (withHpSDS)
            endpoints.AddRange(
                new List<string>() {
                    "https://jamanagement.hp.com",
                    "https://connectivity.pod1.avatar.ext.hp.com",
                    "https://ews.hpjamservices.com",
                    "http://crl.sca1b.amazontrust.com/sca1b.crl",
                    "https://registration.pod1.avatar.ext.hp.com",
                    "http://crl3.digicert.com/DigiCertGlobalG2TLSRSASHA2562020CA1.crl",
                    "http://crl4.digicert.com/DigiCertGlobalG2TLSRSASHA2562020CA1.crl",
                    "https://eu.jamanagement.hp.com",
                    "https://eu.ews.hpjamservices.com",
                    "http://signal.pod1.avatar.ext.hp.com",
                    "http://crl3.digicert.com/DigiCertGlobalG2TLSRSASHA2562020CA1-2.crl",
                    "http://crl4.digicert.com/DigiCertGlobalG2TLSRSASHA2562020CA1-2.crl"
                });

        foreach (var endpoint in endpoints)
        {
            try
            {
                using var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(5));
                // Any HTTP response, even an error status, counts as OK, because GetAsync throws
                // only on transport failure, cancellation or timeout; each attempt gets five
                // seconds.
                await this.client.GetAsync(endpoint, tokenSource.Token);
                endpointsResult.Add(endpoint, "OK");
            }
            catch (Exception)
            {
                endpointsResult.Add(endpoint, "KO");
            }
        }

        return endpointsResult;
    }
}
