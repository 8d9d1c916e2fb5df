/*
 * Lets the user choose whether existing pictures in tags are overwritten, then writes album
 * pictures into the tags of one or many albums. The constructor loads the stored overwrite setting
 * into the checkbox, and OK stores the checkbox value back before closing with a true result. The
 * single-album path hands the work to NeonRemoteCalls. The multi-album paths count the albums, run
 * SaveAlbumsWithProgress inside a ProgressDialog, and hold back pending jobs through the global
 * IgnoreStartPendingJobs flag until one CommitPendingJobsEvent is published at the end.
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
using Helium.Models;

namespace Helium.App.Dialogs;

/// <summary>
///     Interaction logic for SaveAlbumPictureToTagsWindow.xaml
/// </summary>
public partial class SaveAlbumPictureToTagsWindow : ImBaseWindow
{
    /// <summary>
    /// Every entry point builds a new instance, so the checkbox always starts from the last saved
    /// overwrite choice.
    /// </summary>
    public SaveAlbumPictureToTagsWindow()
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;

        OverwriteCheckBox.IsChecked = HeliumGlobal.Instance.OverwriteExistingAlbumPictureInTags;
    }

    /// <summary>
    /// Materialises the sequence once, so the count shown in the label and the ProgressDialog step
    /// count come from the same list that is processed.
    /// </summary>
    public static void SaveAlbumPictureToTagsMultiple(IEnumerable<HeliumAlbum> rawAlbums)
    {
        var albums = rawAlbums.ToList();
        var dialog = new SaveAlbumPictureToTagsWindow
        {
            AlbumCountTv =
            {
                Text = $"{albums.Count} albums selected",
                Visibility = Visibility.Visible
            }
        };

        dialog.ShowDialog();
        // DialogResult is null unless a button handler set it, and GetValueOrDefault treats that
        // case as a cancel.
        if (dialog.DialogResult.GetValueOrDefault())
        {
            var overwrite = dialog.OverwriteCheckBox.IsChecked.GetValueOrDefault();

            // Start Dialog with progression
            var win = new ProgressDialog
            {
                Steps = albums.Count,
                Header = TranslationHelper.GetString("ProgressCopyTitle"),
                ProgressText = TranslationHelper.GetString("ProgressCopyFiles")
            };

            // The choice is captured once here, so toggling the checkbox later has no effect on
            // the run.
            win.ExecAction += (progress, cts) =>
            {
                SaveAlbumsWithProgress(albums, overwrite, progress, cts);
            };

            win.ShowDialog();
        }
    }

    /// <summary>
    /// Saves each album in order, blocking on every save so only one runs at a time. Progress is
    /// reported before each album, so with three albums the dialog receives 0, 1 and 2.
    /// </summary>
    private static void SaveAlbumsWithProgress(IReadOnlyList<HeliumAlbum> albums, bool overwrite,
        IProgress<int> progress, System.Threading.CancellationToken cts)
    {
        // While this flag is set, jobs queued by the saves are held back and later committed
        // together by the finally block.
        HeliumGlobal.Instance.IgnoreStartPendingJobs = true;
        try
        {
            for (var i = 0; i < albums.Count; i++)
            {
                // A cancellation throws out of the loop; the finally block still clears the flag
                // and commits the jobs queued so far.
                cts.ThrowIfCancellationRequested();

                // The for-loop variable is shared by all iterations, so the index is copied to
                // keep the reported value fixed if the UI-thread call runs later.
                var current = i;
                GeneralAppHelpers.InvokeOnUiThread(() => progress.Report(current));

                GeneralAppHelpers.SaveAlbumPicturesToTags(albums[i], overwrite).GetAwaiter().GetResult();
            }
        }
        finally
        {
            HeliumGlobal.Instance.IgnoreStartPendingJobs = false;
            ServiceLocator.Instance.EventAggregator
                .PublishAsync(new CommitPendingJobsEvent()).GetAwaiter().GetResult();
        }
    }

    /// <summary>
    /// A null album returns at once without showing the dialog.
    /// </summary>
    public static async Task SaveAlbumPictureToTagsAsync(HeliumAlbum album)
    {
        if (album == null)
            return;

        var w = new SaveAlbumPictureToTagsWindow();
        w.ShowDialog();
        if (w.DialogResult.GetValueOrDefault())
        {
            var overwrite = w.OverwriteCheckBox.IsChecked.GetValueOrDefault();
            await ServiceLocator.Instance.NeonRemoteCalls.SaveAlbumPictureToTagsAsync(album.ToScriptAlbum(),
                overwrite);
        }
    }

    public static void SaveAlbumPictureToTags(IEnumerable<INeonAlbum> rawAlbums)
    {
        var albums = rawAlbums.ToList();
        var dialog = new SaveAlbumPictureToTagsWindow
        {
            AlbumCountTv =
            {
                Text = $"{albums.Count} albums selected",
                Visibility = Visibility.Visible
            }
        };

        dialog.ShowDialog();
        if (dialog.DialogResult.GetValueOrDefault())
        {
            var overwrite = dialog.OverwriteCheckBox.IsChecked.GetValueOrDefault();

            var win = new ProgressDialog
            {
                Steps = albums.Count,
                Header = TranslationHelper.GetString("ProgressCopyTitle"),
                ProgressText = TranslationHelper.GetString("ProgressCopyFiles")
            };

            // Each element must really be a HeliumAlbum, or Cast throws while ToList runs, which
            // is after the user confirms and before any progress is shown.
            var heliumAlbums = albums.Cast<HeliumAlbum>().ToList();
            win.ExecAction += (progress, cts) =>
            {
                SaveAlbumsWithProgress(heliumAlbums, overwrite, progress, cts);
            };

            win.ShowDialog();
        }
    }

    private void CloseButton_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    /// <summary>
    /// The overwrite choice is persisted before the window closes, so the caller reads the same
    /// value that was saved.
    /// </summary>
    private void OkButton_OnClick(object sender, RoutedEventArgs e)
    {
        var overwrite = OverwriteCheckBox.IsChecked.GetValueOrDefault();
        HeliumGlobal.Instance.OverwriteExistingAlbumPictureInTags = overwrite;
        HeliumGlobal.SaveSettings();
        DialogResult = true;
        Close();
    }
}
