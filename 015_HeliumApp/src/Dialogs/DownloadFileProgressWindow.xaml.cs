/*
 * Downloads one file from DownloadUrl into the application's temp folder while a borderless dialog
 * shows progress, then closes itself. The work starts when the window loads. It builds the target
 * path from the URL, removes any old copy, and streams the response body to disk chunk by chunk.
 * If the download succeeds, LocalFilename holds the written path. If anything fails, the user sees
 * an error message and LocalFilename is cleared to an empty string, so after the dialog closes an
 * empty value marks a failed download.
 */
using System.IO;
using System.Net.Http;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Models;
using Telerik.Windows.Controls;

namespace Helium.App.Dialogs;

public partial class DownloadFileProgressWindow : RadWindow
{
    public DownloadFileProgressWindow()
    {
        InitializeComponent();

        // Ties the dialog to the main window and applies the borderless style from the application
        // resources; FindResource throws if that key is missing.
        Owner = (ContentControl)Application.Current.MainWindow;
        Style = (Style)Application.Current.FindResource("BorderlessRadWindowStyle");
    }

    public string DownloadUrl { get; set; }
    public string LocalFilename { get; set; }

    private async void DownloadFileProgressWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
        var client = new HttpClient();
        client.DefaultRequestHeaders.Add("User-Agent", "Neon/1.0");
        // Only the last segment of the URL is kept, so a URL ending in /setup.exe becomes
        // setup.exe inside the temp folder; any LocalFilename set before loading is overwritten.
        LocalFilename = Path.Combine(HeliumGlobal.Instance.TempPath, Path.GetFileName(DownloadUrl));

        // Failures while deleting are ignored here; FileMode.Create below truncates any file that
        // was left in place.
        if (File.Exists(LocalFilename))
        {
            try
            {
                File.Delete(LocalFilename);
            }
            catch
            {
            }
        }

        try
        {
            // ResponseHeadersRead returns once the headers arrive, so the body is read
            // incrementally instead of being buffered whole.
            using (var response = await client.GetAsync(DownloadUrl, HttpCompletionOption.ResponseHeadersRead))
            {
                response.EnsureSuccessStatusCode();

                var totalBytes = response.Content.Headers.ContentLength ?? -1L;
                // Progress is shown only when the server sends a positive Content-Length;
                // otherwise the bar keeps its current value.
                var canReportProgress = totalBytes > 0;

                var buffer = new byte[8192];
                long totalRead = 0;

                bool isMoreToRead = true;

                await using var file = new FileStream(LocalFilename, FileMode.Create, FileAccess.Write, FileShare.None);
                await using var content = await response.Content.ReadAsStreamAsync();

                do
                {
                    var read = await content.ReadAsync(buffer, 0, buffer.Length);
                    if (read == 0)
                        isMoreToRead = false;
                    else
                    {
                        await file.WriteAsync(buffer, 0, read);

                        totalRead += read;
                        if (canReportProgress)
                        {
                            // Percentage of bytes written, e.g. 8192 of 20000 bytes gives 40.96.
                            var value = (double)totalRead / totalBytes * 100;
                            ProgressBar.Value = value;
                        }
                    }
                } while (isMoreToRead);
            }
            Close();
        }
        catch
        {
            // Any error ends up here, including a non-success status raised by
            // EnsureSuccessStatusCode.
            LocalFilename = string.Empty;
            MessageBoxWindow.ShowMessage("Could not download update, try again later.", "");
            Close();
        }
    }
}
