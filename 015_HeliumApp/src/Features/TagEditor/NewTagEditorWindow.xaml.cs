using Helium.App.Helpers;
using Helium.App.Models.Helpers;
using System.Windows;

namespace Helium.App.Features.TagEditor;

public partial class NewTagEditorWindow
{
    /// <summary>
    /// Init runs before Show, so the grid is filled before Loaded restores the window state.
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

    public NewTagEditorWindow()
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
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
        // The embedded editor can veto closing, for example while it still has work to keep.
        e.Cancel = EmbeddedTrackEditorUserControl.CancelWindowClose;
    }

    private void ImBaseWindow_Closed(object sender, Telerik.Windows.Controls.WindowClosedEventArgs e)
    {
        // The handlers attached in the constructor are detached before the tags are cleared.
        EmbeddedTrackEditorUserControl.CloseAction -= OnCloseAction;
        EmbeddedTrackEditorUserControl.CanCloseFunc -= OnCanCloseFunc;
        EmbeddedTrackEditorUserControl.ClearTagsFromMemory();

        // Pane widths are saved only while the pane is visible, so a hidden pane keeps the last
        // visible widths.
        if (EmbeddedTrackEditorUserControl.TrackListControl.ViewModel.AlbumPaneVisible)
        {
            Models.HeliumGlobal.Instance.AlbumPaneContentWidth = EmbeddedTrackEditorUserControl.ContentCd.Width.Value;
            Models.HeliumGlobal.Instance.AlbumPaneRsbWidth = EmbeddedTrackEditorUserControl.AlbumPaneCd.Width.Value;
        }

        GeneralAppHelpers.SaveWindowState(this, GetType().Name);
    }

    private void OnCloseAction(bool state)
    {
        DialogResult = state;
        Close();
    }

    private bool OnCanCloseFunc()
    {
        return CanClose;
    }
}
