/*
 * Hosts the embedded track editor in a window and offers three ways to open it: modeless, modal
 * with an optional simple mode, or modeless with the plug-in download pane wired to the grid. The
 * editor drives closing through CloseAction and CanCloseFunc. The window subscribes to both in its
 * constructor and removes them on close, when it also frees the tags and saves the window and
 * album-pane sizes. In the download variant, the rows as first loaded are kept as JSON, so each
 * plug-in result or a restore is rebuilt from them.
 */
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Models.Helpers;
using Helium.App.UserControls;
using BrateRix.Abstractions.Entities;
using BrateRix.Abstractions.Entities.Enums;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Windows;

namespace Helium.App.Features.TagEditor;

public partial class NewTagEditorWindow
{
    /// <summary>
    /// Init runs before Show, so the rows are loaded before the window appears; this call does not
    /// wait for the window to close.
    /// </summary>
    public static void StartTagEditor(IMFileList fileList, bool forceNoGrouping = false)
    {
        var nte = new NewTagEditorWindow();
        nte.Init(fileList, forceNoGrouping);
        nte.Show();
    }

    /// <summary>
    /// Opens the editor on the files and waits for it to close; true when the changes were applied. The simple mode
    /// hides the download, filename and tool panes.
    /// </summary>
    public static bool? StartTagEditorModal(IMFileList fileList, bool forceNoGrouping, bool simpleMode)
    {
        var nte = new NewTagEditorWindow();
        nte.Init(fileList, forceNoGrouping);
        if (simpleMode)
        {
            nte.EmbeddedTrackEditorUserControl.SimpleMode();
        }
        return nte.ShowDialog();
    }

    /// <summary>
    /// The tag editor with the download plug-ins' album data in its left pane (the track list's "Download track
    /// info"): the plug-ins are searched for input, and the result the user picks fills the rows and the album pane,
    /// kept until Save.
    /// </summary>
    public static void StartTagEditorWithPluginDownload(IMFileList fileList, DownloadInputHelper input)
    {
        var nte = new NewTagEditorWindow();
        // Grouping is always forced off in this mode.
        nte.Init(fileList, true);
        nte.InitPluginDownload();
        nte.Show();
        // The returned task is discarded rather than awaited, so this method does not wait for the
        // search.
        _ = nte.TeDownloadUserControl.InvokeDownloadFromUi(input);
    }

    /// <summary>
    /// The rows as loaded, before any plug-in result was merged in; each result and the "restore" entry start
    /// from them.
    /// </summary>
    private string _rowsBeforeDownload;

    /// <summary>
    /// Connects the download pane to the grid through delegates. Each delegate reads vm.Tags when
    /// it is called, so it sees the rows as they are at that moment, not as they were when they
    /// were wired.
    /// </summary>
    private void InitPluginDownload()
    {
        var editor = EmbeddedTrackEditorUserControl;
        var vm = editor.TrackListControl.ViewModel;
        TeDownloadUserControl.GetAlbumArtistFunc = () =>
        {
            var row = vm.Tags.FirstOrDefault();
            return new DownloadInputHelper
            {
                Artist = row == null ? string.Empty : string.IsNullOrEmpty(row.AlbumArtist) ? row.Artist : row.AlbumArtist,
                Album = row?.Album ?? string.Empty
            };
        };
        TeDownloadUserControl.GetPluginExtraInfoFunc = () => new PluginExtraInfo
        {
            TrackCount = vm.Tags.Count,
            DiscNumber = vm.Tags.FirstOrDefault()?.CurrentCd ?? 0,
            CatalogNumber = vm.Tags.FirstOrDefault()?.CatalogNumber ?? string.Empty,
            ExternalIds = new Dictionary<PluginExternalIds, string>()
        };
        TeDownloadUserControl.GetTagsFunc = () => vm.Tags;
        TeDownloadUserControl.GetMaxItemsFunc = () => vm.Tags.Count;
        TeDownloadUserControl.ActivateDownloadPaneAction = () => TeDownloadUserControl.Visibility = Visibility.Visible;
        TeDownloadUserControl.PopulateAlbumPaneAction = (info, mergeMode) =>
        {
            // The snapshot is taken only on the first result: after picking result A and then
            // result B, B is merged into the original rows, not into rows already changed by A.
            _rowsBeforeDownload ??= JsonSerializer.Serialize(vm.Tags.ToList());
            vm.PluginMergeMode = mergeMode;
            PluginService.AddPluginTracks(info.TrackList ?? new List<PluginTrackInformation>(), _rowsBeforeDownload, vm.Tags, mergeMode);
            // The grid is rebound because AddPluginTracks replaces every item in the collection.
            editor.TrackListControl.grid.Rebind();
            editor.AlbumRsbPane.PopulateFromAlbumInformation(info, mergeMode);
            vm.InternalUpdateAlbumPictureFromFile(info.PictureFile);
        };
        TeDownloadUserControl.RestoreDefaultDataAction = () =>
        {
            // Nothing has been merged yet, so the rows are still the original ones.
            if (_rowsBeforeDownload == null) return;
            // An empty track list makes AddPluginTracks rebuild the rows from the snapshot without
            // merging anything, using the last merge mode.
            PluginService.AddPluginTracks(new List<PluginTrackInformation>(), _rowsBeforeDownload, vm.Tags, vm.PluginMergeMode);
            editor.TrackListControl.grid.Rebind();
            editor.AlbumRsbPane.PopulateFromViewModel();
        };
    }

    public NewTagEditorWindow()
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
        // Both handlers are removed again in ImBaseWindow_Closed.
        EmbeddedTrackEditorUserControl.CloseAction += OnCloseAction;
        EmbeddedTrackEditorUserControl.CanCloseFunc += OnCanCloseFunc;
    }

    private void Init(IMFileList fileList, bool forceNoGrouping)
    {
        EmbeddedTrackEditorUserControl.InitFromFiles(fileList, forceNoGrouping);
    }

    private void ImBaseWindow_Loaded(object sender, RoutedEventArgs e)
    {
        GeneralAppHelpers.RestoreWindowState(this, GetType().Name);
    }

    private void ImBaseWindow_PreviewClosed(object sender, Telerik.Windows.Controls.WindowPreviewClosedEventArgs e)
    {
        // The embedded editor decides whether the close goes ahead.
        e.Cancel = EmbeddedTrackEditorUserControl.CancelWindowClose;
    }

    private void ImBaseWindow_Closed(object sender, Telerik.Windows.Controls.WindowClosedEventArgs e)
    {
        EmbeddedTrackEditorUserControl.CloseAction -= OnCloseAction;
        EmbeddedTrackEditorUserControl.CanCloseFunc -= OnCanCloseFunc;
        EmbeddedTrackEditorUserControl.ClearTagsFromMemory();

        // The pane widths are stored only while the album pane is shown, so a hidden pane does not
        // overwrite the last saved widths.
        if (EmbeddedTrackEditorUserControl.TrackListControl.ViewModel.AlbumPaneVisible)
        {
            Models.HeliumGlobal.Instance.AlbumPaneContentWidth = EmbeddedTrackEditorUserControl.ContentCd.Width.Value;
            Models.HeliumGlobal.Instance.AlbumPaneRsbWidth = EmbeddedTrackEditorUserControl.AlbumPaneCd.Width.Value;
        }

        GeneralAppHelpers.SaveWindowState(this, GetType().Name);
    }

    private void OnCloseAction(bool state)
    {
        // The editor's state becomes the dialog result, which StartTagEditorModal returns.
        DialogResult = state;
        Close();
    }

    private bool OnCanCloseFunc()
    {
        return CanClose;
    }
}
