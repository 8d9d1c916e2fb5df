/*
 * Asks whether existing artist pictures in tags should be overwritten, then writes artist pictures
 * into tags: one artist goes through the remote-call service, and a batch runs behind a progress
 * dialog. Each entry point shows the window modally. The constructor loads the overwrite check box
 * from stored settings, the OK handler saves it back, and callers read it only when DialogResult
 * is true. Both batch paths set IgnoreStartPendingJobs for the run, then clear it and publish
 * CommitPendingJobsEvent in a finally block. The HeliumArtist path swallows cancellation and logs
 * other errors through InternaSaveArtistPicturesToTags, while the INeonArtist path lets exceptions
 * leave the action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.UserControls;

namespace Helium.App.Dialogs;

public partial class SaveArtistPicturesToTagsWindow : ImBaseWindow
{
    public SaveArtistPicturesToTagsWindow()
    {
        InitializeComponent();
        Owner = System.Windows.Application.Current.MainWindow;
        OverwriteCheckBox.IsChecked = HeliumGlobal.Instance.OverwriteExistingArtistPictureInTags;
    }

    public static void SaveArtistPictureToTagsMultiple(IEnumerable<HeliumArtist> rawArtists)
    {
        var artists = rawArtists.ToList();

        var win = new SaveArtistPicturesToTagsWindow();
        // The label named AlbumCountTv carries the artist count in this window.
        win.AlbumCountTv.Text = $"{artists.Count} artists selected";
        win.AlbumCountTv.Visibility = Visibility.Visible;
        win.ShowDialog();

        if (win.DialogResult == true)
        {
            // Read after ShowDialog returns; the closed window's check box still holds the state
            // the OK handler saved.
            var overwrite = win.OverwriteCheckBox.IsChecked == true;

            var pd = new ProgressDialog
            {
                Steps = artists.Count,
                Header = TranslationHelper.GetString("ProgressCopyTitle"),
                ProgressText = TranslationHelper.GetString("ProgressCopyFiles")
            };
            pd.ExecAction += async (progress, cts) =>
            {
                // The loop sits in a separate method whose try/catch/finally handles every way the
                // batch can end.
                await InternaSaveArtistPicturesToTags(artists, progress, overwrite, cts);
            };


            pd.ShowDialog();
        }
    }

    /// <summary>
    /// Processes artists in order and, before each one, reports the number already finished (0, 1,
    /// 2 for three artists). Cancellation is checked only between artists and ends the run
    /// silently. Any other exception stops the loop at the failing artist and is logged as a
    /// warning with its message only, so the returned task completes without a fault.
    /// </summary>
    private static async Task InternaSaveArtistPicturesToTags(List<HeliumArtist> artists, IProgress<int> progress,
        bool overwrite, CancellationToken cts)
    {
        try
        {
            var i = 0;
            // Suppresses pending job starts for the batch; the flag is cleared and jobs committed
            // however the loop ends.
            HeliumGlobal.Instance.IgnoreStartPendingJobs = true;
            foreach (var artist in artists.ToArray())
            {
                if (cts.IsCancellationRequested)
                {
                    cts.ThrowIfCancellationRequested();
                }

                GeneralAppHelpers.InvokeOnUiThread(() => { progress.Report(i); });
                await GeneralAppHelpers.SaveArtistPicturesToTags(artist, overwrite);
                i++;
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception e)
        {
            ServiceLocator.Instance.Log.Warning("Error in InternaSaveArtistPicturesToTags: " + e.Message);
        }
        finally
        {
            HeliumGlobal.Instance.IgnoreStartPendingJobs = false;
            await ServiceLocator.Instance.EventAggregator.PublishAsync(new CommitPendingJobsEvent());
        }
    }

    public static async Task SaveArtistPictureToTagsAsync(HeliumArtist artist)
    {
        // A null artist returns before any window opens.
        if (artist is null)
        {
            return;
        }

        var win = new SaveArtistPicturesToTagsWindow();
        win.ShowDialog();

        if (win.DialogResult == true)
        {
            var overwrite = win.OverwriteCheckBox.IsChecked == true;
            // The artist is converted with ToScriptArtist and sent through the remote-call
            // service, with no progress dialog and without the pending-jobs flag.
            await ServiceLocator.Instance.NeonRemoteCalls.SaveArtistPictureToTagsAsync(artist.ToScriptArtist(),
                overwrite);
        }
    }

    /// <summary>
    /// Same flow over INeonArtist under the name SaveAlbumPictureToTags. Each element must be a
    /// HeliumArtist at run time, or the cast inside the loop throws InvalidCastException.
    /// </summary>
    public static void SaveAlbumPictureToTags(IEnumerable<INeonArtist> rawArtists)
    {
        var artists = rawArtists.ToList();

        var win = new SaveArtistPicturesToTagsWindow();
        win.AlbumCountTv.Text = $"{artists.Count} artists selected";
        win.AlbumCountTv.Visibility = Visibility.Visible;
        win.ShowDialog();

        if (win.DialogResult == true)
        {
            var overwrite = win.OverwriteCheckBox.IsChecked == true;

            var pd = new ProgressDialog
            {
                Steps = artists.Count,
                Header = TranslationHelper.GetString("ProgressCopyTitle"),
                ProgressText = TranslationHelper.GetString("ProgressCopyFiles")
            };
            pd.ExecAction += async (progress, cts) =>
            {
                var i = 0;
                HeliumGlobal.Instance.IgnoreStartPendingJobs = true;
                // The flag is set before the try block, so the finally block always resets it.
                // Cancellation and errors are not caught and leave the action after the finally
                // block runs.
                try
                {
                    foreach (var artist in artists.ToArray())
                    {
                        if (cts.IsCancellationRequested)
                        {
                            cts.ThrowIfCancellationRequested();
                        }

                        GeneralAppHelpers.InvokeOnUiThread(() => { progress.Report(i); });
                        await GeneralAppHelpers.SaveArtistPicturesToTags((HeliumArtist)artist, overwrite);
                        i++;
                    }
                }
                finally
                {
                    HeliumGlobal.Instance.IgnoreStartPendingJobs = false;
                    await ServiceLocator.Instance.EventAggregator.PublishAsync(new CommitPendingJobsEvent());
                }
            };


            pd.ShowDialog();
        }
    }

    private void CloseButton_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    private void OkButton_OnClick(object sender, RoutedEventArgs e)
    {
        // Persisted here so that the next window constructed starts with this choice.
        HeliumGlobal.Instance.OverwriteExistingArtistPictureInTags = OverwriteCheckBox.IsChecked == true;
        HeliumGlobal.SaveSettings();

        DialogResult = true;
        Close();
    }
}
