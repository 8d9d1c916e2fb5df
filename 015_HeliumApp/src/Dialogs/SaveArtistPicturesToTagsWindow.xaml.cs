/*
 * Lets the user choose whether existing artist pictures in tags are overwritten, then writes
 * artist pictures into tags for one or many artists. The constructor loads the stored overwrite
 * setting, and OK persists the checkbox and closes with a true result. A single artist is passed
 * to NeonRemoteCalls. The multi-artist paths show the selection count, run an async loop inside a
 * ProgressDialog, and set IgnoreStartPendingJobs while saving so queued jobs are committed
 * together through one CommitPendingJobsEvent. The HeliumArtist path catches and logs failures,
 * while the INeonArtist path only guarantees the flag reset and the commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.UserControls;

namespace Helium.App.Dialogs;

/// <summary>
///     Interaction logic for SaveArtistPicturesToTagsWindow.xaml
/// </summary>
public partial class SaveArtistPicturesToTagsWindow : ImBaseWindow
{
    /// <summary>
    /// Each dialog starts from the persisted artist overwrite setting, which is separate from the
    /// album one.
    /// </summary>
    public SaveArtistPicturesToTagsWindow()
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;

        OverwriteCheckBox.IsChecked = HeliumGlobal.Instance.OverwriteExistingArtistPictureInTags;
    }

    /// <summary>
    /// The label reuses the control named AlbumCountTv but shows an artist count.
    /// </summary>
    public static void SaveArtistPictureToTagsMultiple(IEnumerable<HeliumArtist> rawArtists)
    {
        var artists = rawArtists.ToList();
        var dialog = new SaveArtistPicturesToTagsWindow
        {
            AlbumCountTv =
            {
                Text = $"{artists.Count} artists selected",
                Visibility = Visibility.Visible
            }
        };

        dialog.ShowDialog();
        if (dialog.DialogResult.GetValueOrDefault())
        {
            var overwrite = dialog.OverwriteCheckBox.IsChecked.GetValueOrDefault();

            // Start Dialog with progression
            var win = new ProgressDialog
            {
                Steps = artists.Count,
                Header = TranslationHelper.GetString("ProgressCopyTitle"),
                ProgressText = TranslationHelper.GetString("ProgressCopyFiles")
            };

            // The lambda only forwards to the helper, which handles cancellation and errors
            // itself.
            win.ExecAction += async (progress, cts) => { await InternaSaveArtistPicturesToTags(artists, progress, overwrite, cts); };

            win.ShowDialog();
        }
    }

    /// <summary>
    /// Saves artists one after another, awaiting each save. Cancellation ends the loop quietly, and
    /// any other exception is logged as a warning with its message only, so neither reaches the
    /// progress dialog.
    /// </summary>
    private static async Task InternaSaveArtistPicturesToTags(List<HeliumArtist> artists, IProgress<int> progress, bool overwrite,
        System.Threading.CancellationToken cts)
    {
        try
        {
            var i = 0;

            // Set inside the try, so the finally block clears it and commits on every path out.
            HeliumGlobal.Instance.IgnoreStartPendingJobs = true;

            // Iterates over an array copy rather than the list itself.
            foreach (var artist in artists.ToArray())
            {
                // Throwing here lands in the OperationCanceledException catch below; the artists
                // already saved keep their changes.
                if (cts.IsCancellationRequested)
                {
                    cts.ThrowIfCancellationRequested();
                }
                // Reports the count of finished artists before starting the next one, so the first
                // report is 0.
                GeneralAppHelpers.InvokeOnUiThread(() => progress.Report(i));
                await GeneralAppHelpers.SaveArtistPicturesToTags(artist, overwrite);

                i++;
            }

        }
        catch (OperationCanceledException)
        {
            // Expected when user cancels the progress dialog
        }
        catch (Exception ex)
        {
            ServiceLocator.Instance.Log.Warning("Error in InternaSaveArtistPicturesToTags: " + ex.Message);
        }
        finally
        {
            // Runs however the loop ends, releasing the held-back jobs and committing
            // them in one batch.
            HeliumGlobal.Instance.IgnoreStartPendingJobs = false;
            await ServiceLocator.Instance.EventAggregator
                .PublishAsync(new CommitPendingJobsEvent());
        }
    }

    /// <summary>
    /// A null artist returns without opening the dialog.
    /// </summary>
    public static async Task SaveArtistPictureToTagsAsync(HeliumArtist? artist)
    {
        if (artist == null)
            return;

        var w = new SaveArtistPicturesToTagsWindow();
        w.ShowDialog();
        if (w.DialogResult.GetValueOrDefault())
        {
            var overwrite = w.OverwriteCheckBox.IsChecked.GetValueOrDefault();
            await ServiceLocator.Instance.NeonRemoteCalls.SaveArtistPictureToTagsAsync(artist.ToScriptArtist(),
                overwrite);
        }
    }

    /// <summary>
    /// Same flow as SaveArtistPictureToTagsMultiple, but written inline with no catch: a
    /// cancellation or a failed save leaves the lambda after the finally block has reset the flag
    /// and committed.
    /// </summary>
    public static void SaveAlbumPictureToTags(IEnumerable<INeonArtist> rawArtists)
    {
        var artists = rawArtists.ToList();
        var dialog = new SaveArtistPicturesToTagsWindow
        {
            AlbumCountTv =
            {
                Text = $"{artists.Count} artists selected",
                Visibility = Visibility.Visible
            }
        };

        dialog.ShowDialog();
        if (dialog.DialogResult.GetValueOrDefault())
        {
            var overwrite = dialog.OverwriteCheckBox.IsChecked.GetValueOrDefault();

            var win = new ProgressDialog
            {
                Steps = artists.Count,
                Header = TranslationHelper.GetString("ProgressCopyTitle"),
                ProgressText = TranslationHelper.GetString("ProgressCopyFiles")
            };

            win.ExecAction += async (progress, cts) =>
            {
                var i = 0;

                HeliumGlobal.Instance.IgnoreStartPendingJobs = true;

                try
                {
                    foreach (var artist in artists.ToArray())
                    {
                        if (cts.IsCancellationRequested)
                        {
                            cts.ThrowIfCancellationRequested();
                        }
                        GeneralAppHelpers.InvokeOnUiThread(() => progress.Report(i));
                        // Each INeonArtist must be a HeliumArtist; otherwise the cast throws part
                        // way through, and the artists already handled stay saved.
                        await GeneralAppHelpers.SaveArtistPicturesToTags((HeliumArtist)artist, overwrite);

                        i++;
                    }
                }
                finally
                {
                    // Runs even after a cast failure or cancellation, so pending jobs are never
                    // left held back.
                    HeliumGlobal.Instance.IgnoreStartPendingJobs = false;
                    await ServiceLocator.Instance.EventAggregator
                        .PublishAsync(new CommitPendingJobsEvent());
                }
            };

            win.ShowDialog();
        }
    }

    private void CloseButton_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    private void OkButton_OnClick(object sender, RoutedEventArgs e)
    {
        var overwrite = OverwriteCheckBox.IsChecked.GetValueOrDefault();
        HeliumGlobal.Instance.OverwriteExistingArtistPictureInTags = overwrite;
        HeliumGlobal.SaveSettings();
        DialogResult = true;
        Close();
    }
}
