/*
 * Wraps a single HttpClient with a fixed CRM base address that asks for JSON responses. Relative
 * request URLs resolve against that base. The typed Get deserializes a successful body with the
 * shared API JSON options and throws on any non-success status. The untyped Get and Post return
 * the raw response for the caller to inspect.
 */
using System;
using System.Net.Http.Headers;
using System.Net.Http;
using System.Threading.Tasks;
using System.Text.Json;
using System.Text;
using Helium.Api.Models.Json;

namespace Helium.Api.Logic.Services
{
    public class WebService
    {
        HttpClient? _client;

        const string CRM_BASE_URL = "http://crm.vendor.example";

        public WebService()
        {
            // Initialize and configure HttpClient
            _client = new HttpClient();
            _client.BaseAddress = new Uri(CRM_BASE_URL); // Base URL for your API
            _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json")); // Accept JSON responses
        }


        public Task<HttpResponseMessage> Get(String requestUrl)
        {
            return _client!.GetAsync(requestUrl);
        }

        /// <summary>
        /// A success body of JSON null returns null rather than throwing.
        /// </summary>
        public async Task<T?> Get<T>(String url)
        {
            var response = await _client!.GetAsync(url).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                return JsonSerializer.Deserialize<T>(result, ApiJsonOptions.Default);
            }
            // The exception message carries only the URL, not the status code or the response
            // body.
            throw new Exception($"Unable to get resource at {url}.");
        }


        public Task<HttpResponseMessage> Post(String requestUrl, Object data)
        {
            // The body is serialized with the same options the typed Get uses for reading, so
            // property naming matches in both directions.
            var json = JsonSerializer.Serialize(data, ApiJsonOptions.Default);
            var content = new StringContent(json, Encoding.UTF8, "application/json");
            return _client!.PostAsync(requestUrl, content);
        }
    }
}
