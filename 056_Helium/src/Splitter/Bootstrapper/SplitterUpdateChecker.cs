/*
 * Asks a web service whether a newer splitter build exists. The build's file version, a product
 * key and a version-state key are posted as a form body, and an OK reply is read as JSON into
 * SplitterUpdateInformation. Any other status, or any exception, yields null, so callers must
 * check for null.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Windows;

namespace Helium.Splitter.Bootstrapper;

/// <summary>
/// Reply model; each JSON name matches its property name exactly.
/// </summary>
public class SplitterUpdateInformation
{
    [JsonPropertyName("DownloadUrl")]
    public string DownloadUrl { get; set; }

    [JsonPropertyName("HasUpdate")]
    public bool HasUpdate { get; set; }

    [JsonPropertyName("LatestNewsText")]
    public string LatestNewsText { get; set; }

    [JsonPropertyName("NewsUrl")]
    public string NewsUrl { get; set; }

    [JsonPropertyName("VersionDisplay")]
    public string VersionDisplay { get; set; }

    [JsonPropertyName("Success")]
    public bool Success { get; set; }

    [JsonPropertyName("Message")]
    public string Message { get; set; }
    
    [JsonPropertyName("FullVersion")]
    public string FullVersion { get; set; }

}

public static class SplitterUpdateChecker
{
    private const string VersionStateKey = "VERSION_OFFICIAL";
    private const string ProductKey = "HELIUM_SPLITTER";
    private const string UpdateUrl = "http://services.example/api/product/checkfornewversion";
    
    public static async Task<SplitterUpdateInformation> CheckForUpdates()
    {
        var http = new HttpClient();
        http.DefaultRequestHeaders.TryAddWithoutValidation("Content-Type", "application/json");
        
        var fi = FileVersionInfo.GetVersionInfo(Application.ResourceAssembly.Location);
        var assemblyVersion = $"{fi.FileMajorPart}.{fi.FileMinorPart}.{fi.FileBuildPart}.{fi.FilePrivatePart}";
        
        var content = new StringBuilder();
        content.AppendFormat("Version={0}&", assemblyVersion);
        content.AppendFormat("ProductKey={0}&", ProductKey);
        content.AppendFormat("VersionStateKey={0}", VersionStateKey);
        
        try
        {
            var response = await http.PostAsync(UpdateUrl, new StringContent(content.ToString(), Encoding.UTF8, "application/x-www-form-urlencoded"));
            // Only 200 is treated as success; redirects and errors fall through to null. A JSON
            // body of the literal null also deserializes to null.
            if (response.StatusCode == HttpStatusCode.OK)
                return JsonSerializer.Deserialize<SplitterUpdateInformation>(await response.Content.ReadAsStringAsync());   
                
        }
        catch { }

        // Reached on non-OK status and on any exception caught above.
        return null;
    }
}
