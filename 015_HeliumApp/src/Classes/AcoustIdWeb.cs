/*
 * Looks up an audio fingerprint on the AcoustID web service and reduces the reply to one best
 * match. GetAcoustIdAndScoreAsync is the only public entry point. It goes through GetAcoustIdAsync
 * to AcoustidHttpClientCallAsync, which posts the duration and fingerprint as a form body to
 * BaseUrl and returns the raw JSON text. The caller then parses that text, keeps results scoring
 * at least THRESHOLD and returns the highest one. Every failure ends as an empty id with score 0.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Helium.App.Classes
{
    public class AcoustIdWeb
    {
        /// <summary>The lookup service's address; HELIUM_ACOUSTID_URL points it elsewhere (e.g. a server on this machine).</summary>
        public static string BaseUrl { get; set; } = Environment.GetEnvironmentVariable("HELIUM_ACOUSTID_URL") ?? "http://api.acoustid.org/v2/lookup";
        /// <summary>
        /// Sent as the client field of every request body.
        /// </summary>
        private const string CLIENT_ID = "YOUR_ACOUSTID_CLIENT_ID";

        private const string META_ATTR = "&meta=recordings+releases+compress";
        /// <summary>
        /// Form body template where {0} takes the duration and {1} the fingerprint; this variant
        /// asks for recordings and releases.
        /// </summary>
        private const string POST_PARAMS = "client=" + CLIENT_ID + "&format=json&" + "meta=recordings+releases+compress" + "&duration={0}&fingerprint={1}";
        private const string META_ATTR_LITE = "&meta=recordings+compress";
        /// <summary>
        /// Same template asking only for recordings; it is chosen when briefInformation is true,
        /// which is what GetAcoustIdAndScoreAsync always passes.
        /// </summary>
        private const string POST_PARAMS_LITE = "client=" + CLIENT_ID + "&format=json&" + "meta=recordings+compress" + "&duration={0}&fingerprint={1}";

        /// <summary>
        /// Minimum score, inclusive, for a result to be kept.
        /// </summary>
        private const double THRESHOLD = 0.8;

        private static async Task<string> GetAcoustIdAsync(string duration, string fingerprint, bool briefInformation)
        {
            return await AcoustidHttpClientCallAsync(duration, fingerprint, briefInformation);
        }

        /// <summary>
        /// Gets both the AcoustId and the first probable score
        /// </summary>
        public static async Task<(string, double)> GetAcoustIdAndScoreAsync(string duration, string fingerprint)
        {
            double outscore = 0;
            try
            {
                string i = await GetAcoustIdAsync(duration, fingerprint, true);

                List<AcoustIdResult> results = new();

                // A failed HTTP call returns an empty string, which JObject.Parse rejects with an
                // exception, so that case lands in the catch below.
                var jres = JObject.Parse(i);
                dynamic jsonResults = jres["results"];
                if (jsonResults == null)
                    return (String.Empty, outscore);
                else
                    foreach (var jsonResult in jsonResults)
                    {
                        dynamic score = jsonResult["score"];
                        // Example: scores 0.95, 0.7 and 0.85 keep the first and last, and 0.7 is
                        // dropped.
                        if (score >= THRESHOLD)
                        {
                            results.Add(new AcoustIdResult
                            {
                                Id = jsonResult["id"],
                                Score = score
                            });
                        }
                    }
                // Highest score first, so 0.95 beats 0.85 and its id is returned.
                results = results.OrderByDescending(x => x.Score).ToList(); 
                if(results.Count>0)
                {
                    outscore = results[0].Score;
                    return (results[0].Id, outscore);
                }
                else
                {
                    return (String.Empty, outscore);
                }
                
                
            }
            catch
            {
                // A parse error or an unexpected JSON shape reports no match instead of throwing.
                return (String.Empty, outscore);
            }
        }
        private static async Task<string> AcoustidHttpClientCallAsync(string duration, string fingerprint, bool briefInformation)
        {
            // A new client is made for each call and disposed in the finally block, whether the
            // request succeeds or throws.
            HttpClient client = new HttpClient();
            try
            {
                client.DefaultRequestHeaders.Add("Accept", "application/x-www-form-urlencoded");
                var stringContent = new StringContent(
                        briefInformation ? string.Format(POST_PARAMS_LITE, duration, fingerprint) : string.Format(POST_PARAMS, duration, fingerprint),
                        System.Text.Encoding.UTF8,
                        "application/x-www-form-urlencoded");

                try
                {
                    var response = await client.PostAsync(
                        BaseUrl,
                        stringContent);
                    // A non-success status throws HttpRequestException, which the catch below
                    // turns into an empty string; other exceptions, such as a timeout, reach the
                    // caller.
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsStringAsync();
                }
                catch (HttpRequestException)
                {
                    return string.Empty;
                }
            }
            finally
            {
                client.Dispose();
            }
        }

        /// <summary>
        /// A single AcoustID web service result. It contains an Id and a Score.
        /// </summary>
        internal class AcoustIdResult
        {
            public double Score { get; set; }
            public string Id { get; set; }
        }
    }
}
