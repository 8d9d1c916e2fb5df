using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Helium.Abstractions.Interfaces;

namespace DiscogsPlugin
{
    /// <summary>
    /// GET requests to the Discogs API. Addresses starting with https://api.discogs.com are sent to
    /// BaseUrl instead, which HELIUM_DISCOGS_URL sets at start (e.g. a local stand-in server).
    /// DownloadDoc and DownloadPicture's failures are WebExceptions with the HttpWebResponse attached.
    /// </summary>
    public class DiscogsWebRequest
    {
        public const string DiscogsApiUrl = "https://api.discogs.com";

        public static string BaseUrl { get; set; } = Environment.GetEnvironmentVariable("HELIUM_DISCOGS_URL") ?? DiscogsApiUrl;

        public Task<string> DownloadDoc(string url)
        {
            return DownloadDoc(url, null);
        }

        public Task<string> GetContent(string url)
        {
            return GetContent(url, null);
        }

        public Task<bool> DownloadPicture(string url, string file)
        {
            return DownloadPicture(url, file, null);
        }

        /// <summary>The response body as text; throws on any failure.</summary>
        public static async Task<string> DownloadDoc(string url, IImLog log)
        {
            HttpWebRequest request = CreateRequest(url);
            using (WebResponse response = await request.GetResponseAsync())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
            {
                return await reader.ReadToEndAsync();
            }
        }

        /// <summary>The response body as text, or an empty string when the request fails.</summary>
        public static async Task<string> GetContent(string url, IImLog log)
        {
            try
            {
                return await DownloadDoc(url, log);
            }
            catch (Exception e)
            {
                log?.Warning($"Discogs request {url} failed: {e.Message}");
                return string.Empty;
            }
        }

        /// <summary>Saves the response body to file; false when the request fails.</summary>
        public static async Task<bool> DownloadPicture(string url, string file, IImLog log)
        {
            try
            {
                HttpWebRequest request = CreateRequest(url);
                using (WebResponse response = await request.GetResponseAsync())
                using (Stream body = response.GetResponseStream())
                using (FileStream target = File.Create(file))
                {
                    await body.CopyToAsync(target);
                }

                return true;
            }
            catch (Exception e)
            {
                log?.Warning($"Discogs picture {url} failed: {e.Message}");
                return false;
            }
        }

        private static HttpWebRequest CreateRequest(string url)
        {
            if (url.StartsWith(DiscogsApiUrl, StringComparison.OrdinalIgnoreCase))
            {
                url = BaseUrl.TrimEnd('/') + url.Substring(DiscogsApiUrl.Length);
            }

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.UserAgent = DiscogsConstants.USER_AGENT;
            return request;
        }
    }
}
