/*
 * Asks whether existing album pictures in tags should be overwritten, then writes album pictures
 * into tags: one album goes through the remote-call service, and a batch runs behind a progress
 * dialog. Each entry point creates the window, whose constructor loads the overwrite check box
 * from the stored setting, and shows it modally. The check box is read only when DialogResult is
 * true, and by then the OK handler has already saved that choice to settings. The batch paths set
 * the shared IgnoreStartPendingJobs flag for the whole run and, in a finally block, clear it and
 * publish CommitPendingJobsEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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

public partial class SaveAlbumPictureToTagsWindow : ImBaseWindow
{
    public SaveAlbumPictureToTagsWindow()
    {
        InitializeComponent();
        Owner = System.Windows.Application.Current.MainWindow;
        OverwriteCheckBox.IsChecked = HeliumGlobal.Instance.OverwriteExistingAlbumPictureInTags;
    }

    public static void SaveAlbumPictureToTagsMultiple(IEnumerable<HeliumAlbum> rawAlbums)
    {
        var albums = rawAlbums.ToList();

        var win = new SaveAlbumPictureToTagsWindow();
        // Only the batch entry points fill in and show the count label; the single-album path
        // leaves it as the layout defines it.
        win.AlbumCountTv.Text = $"{albums.Count} albums selected";
        win.AlbumCountTv.Visibility = Visibility.Visible;
        win.ShowDialog();

        // DialogResult is a nullable bool, so a window closed without either button (null) counts
        // like Cancel (false) and nothing is written.
        if (win.DialogResult == true)
        {
            // The check box is read after ShowDialog returns; the window is closed, but its
            // controls still hold their last state.
            var overwrite = win.OverwriteCheckBox.IsChecked == true;
            var pd = new ProgressDialog
            {
                Steps = albums.Count,
                Header = TranslationHelper.GetString("ProgressCopyTitle"),
                ProgressText = TranslationHelper.GetString("ProgressCopyFiles")
            };
            pd.ExecAction += async (progress, cts) =>
            {
                var i = 0;
                HeliumGlobal.Instance.IgnoreStartPendingJobs = true;
                try
                {
                    foreach (var album in albums.ToArray())
                    {
                        if (cts.IsCancellationRequested)
                        {
                            // Cancellation is checked once per album, before that album starts, so
                            // an album already being written finishes. The exception is not caught
                            // here and leaves the action after the finally block runs.
                            cts.ThrowIfCancellationRequested();
                        }

                        // Reports the number of albums finished before the current one, so three
                        // albums report 0, 1 and 2.
                        GeneralAppHelpers.InvokeOnUiThread(() => { progress.Report(i); });
                        await GeneralAppHelpers.SaveAlbumPicturesToTags(album, overwrite);
                        i++;
                    }
                }
                finally
                {
                    // Also reached on a cancellation or exception, so the flag is reset and the
                    // pending jobs are committed however the loop ends.
                    HeliumGlobal.Instance.IgnoreStartPendingJobs = false;
                    await ServiceLocator.Instance.EventAggregator.PublishAsync(new CommitPendingJobsEvent());
                }
            };


            pd.ShowDialog();
        }

    }


    public static async Task SaveAlbumPictureToTagsAsync(HeliumAlbum album)
    {
        // A null album returns before any window opens.
        if (album is null)
        {
            return;
        }

        var win = new SaveAlbumPictureToTagsWindow();
        win.ShowDialog();

        if (win.DialogResult == true)
        {
            var overwrite = win.OverwriteCheckBox.IsChecked == true;
            // The single album is converted with ToScriptAlbum and handed to the remote-call
            // service, with no progress dialog and without the pending-jobs flag.
            await ServiceLocator.Instance.NeonRemoteCalls.SaveAlbumPictureToTagsAsync(album.ToScriptAlbum(),
                overwrite);
        }
    }


    /// <summary>
    /// Same flow as SaveAlbumPictureToTagsMultiple but over INeonAlbum. Each element must be a
    /// HeliumAlbum at run time, or the cast inside the loop throws InvalidCastException.
    /// </summary>
    public static void SaveAlbumPictureToTags(IEnumerable<INeonAlbum> rawAlbums)
    {
        var albums = rawAlbums.ToList();

        var win = new SaveAlbumPictureToTagsWindow();
        win.AlbumCountTv.Text = $"{albums.Count} albums selected";
        win.AlbumCountTv.Visibility = Visibility.Visible;
        win.ShowDialog();

        if (win.DialogResult == true)
        {
            var pd = new ProgressDialog
            {
                Steps = albums.Count,
                Header = TranslationHelper.GetString("ProgressCopyTitle"),
                ProgressText = TranslationHelper.GetString("ProgressCopyFiles")
            };

            var overwrite = win.OverwriteCheckBox.IsChecked == true;

            pd.ExecAction += async (progress, cts) =>
            {
                // Cancellation is caught here and ends the run quietly. Any other exception still
                // leaves the action, after the finally block has reset the flag and committed the
                // pending jobs.
                try
                {
                    var i = 0;
                    HeliumGlobal.Instance.IgnoreStartPendingJobs = true;
                    foreach (var album in albums.ToArray())
                    {
                        if (cts.IsCancellationRequested)
                        {
                            cts.ThrowIfCancellationRequested();
                        }

                        GeneralAppHelpers.InvokeOnUiThread(() => { progress.Report(i); });
                        await GeneralAppHelpers.SaveAlbumPicturesToTags((HeliumAlbum)album, overwrite);
                        i++;
                    }
                }
                catch (OperationCanceledException)
                {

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
        // An explicit false makes the calling method skip the write step.
        DialogResult = false;
        Close();
    }

    private void OkButton_OnClick(object sender, RoutedEventArgs e)
    {
        // Saving before closing makes this choice the starting state of the check box the next
        // time the window is constructed.
        HeliumGlobal.Instance.OverwriteExistingAlbumPictureInTags = OverwriteCheckBox.IsChecked == true;
        HeliumGlobal.SaveSettings();

        DialogResult = true;
        Close();
    }
}
