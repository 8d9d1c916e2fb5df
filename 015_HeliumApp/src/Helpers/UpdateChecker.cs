using System;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using Helium.App.Dialogs;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;

namespace Helium.App.Helpers;

/// <summary>
/// Asks the vendor's product service for a newer version of the program, as the Splitter's update checker does for
/// the Splitter, and hands the answer on as a VersionCheckedEvent (the start-up's UpdateCheckListener lights the flag
/// button and offers the download).
/// </summary>
public static class UpdateChecker
{
    private const string VersionStateKey = "VERSION_OFFICIAL";
    private const string ProductKey = "HELIUM";

    /// <summary>
    /// The product service; the environment variable HELIUM_UPDATE_URL points it elsewhere (e.g. at this machine).
    /// </summary>
    private static string UpdateUrl =>
        Environment.GetEnvironmentVariable("HELIUM_UPDATE_URL") ?? "http://services.example/api/product/checkfornewversion";

    /// <summary>
    /// broadcast: the user asked (main menu), so the answer is shown even when there is no newer version, and a failed
    /// request is reported; at start-up only a newer version is shown and a failure ends as "no newer version".
    /// </summary>
    public static async Task CheckForUpdates(bool broadcast)
    {
        var fi = FileVersionInfo.GetVersionInfo(Application.ResourceAssembly.Location);
        var version = $"{fi.FileMajorPart}.{fi.FileMinorPart}.{fi.FileBuildPart}.{fi.FilePrivatePart}";
        var content = $"Version={version}&ProductKey={ProductKey}&VersionStateKey={VersionStateKey}";

        var information = new UpdateInformation();
        var failed = true;
        try
        {
            using var http = new HttpClient();
            var response = await http.PostAsync(UpdateUrl, new StringContent(content, Encoding.UTF8, "application/x-www-form-urlencoded"));
            if (response.StatusCode == HttpStatusCode.OK)
            {
                information = JsonSerializer.Deserialize<UpdateInformation>(await response.Content.ReadAsStringAsync()) ?? information;
                failed = false;
            }
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or JsonException)
        {
            ServiceLocator.Instance.Log.Warning("Update check failed: " + ex.Message);
        }

        if (failed && broadcast)
        {
            MessageBoxWindow.ShowMessage(TranslationHelper.GetString("UnableToPerformUpdateCheck"), "");
            return;
        }

        ServiceLocator.Instance.EventAggregator.Publish(new VersionCheckedEvent
        {
            UpdateInformation = information,
            SkipUpdateMessage = !broadcast
        });
    }
}
