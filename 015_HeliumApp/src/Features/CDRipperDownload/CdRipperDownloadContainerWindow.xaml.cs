/*
 * Hosts the wizard control in a modal dialog owned by the application's main window.
 * InvokeCdRipDownloader builds the window, initializes the control with itself as owner, shows it,
 * and returns the downloaded album image only when the dialog result is true. The control's close
 * action sets the dialog result and closes the window. Loading restores the saved window state and
 * refreshes the buttons, and closing detaches the control's handlers and saves the state.
 */
using System.Windows;
using Telerik.Windows.Controls;
using Helium.App.Features.CdRipper;
using Helium.App.Features.TagDownloader;
using Helium.App.Features.TagEditor;
using Helium.App.Helpers;
using Helium.App.UserControls;

namespace Helium.App.Features.CDRipperDownload;

public partial class CdRipperDownloadContainerWindow
{
    public static (bool Accepted, string Image) InvokeCdRipDownloader(TagEditorVm originalSource, TagDownloaderSource source, string downloaderFile, int sourceOffset, bool fromCdRipper, int selectedRowCount, int rowOffset)
    {
        var window = new CdRipperDownloadContainerWindow();
        // A null track-length function makes the final step pass false for downloading track
        // lengths.
        window.CdRipDownloadContainerUserControl.Init(originalSource, source, downloaderFile, sourceOffset, fromCdRipper, selectedRowCount, rowOffset, window, null);

        window.ShowDialog();
        if (window.DialogResult == true) return (true, window.CdRipDownloadContainerUserControl.DownloadedAlbumImage);
        return (false, string.Empty);
    }

    public CdRipperDownloadContainerWindow()
    {
        InitializeComponent();

        Owner = Application.Current.MainWindow;
        CdRipDownloadContainerUserControl.CloseWindowAction += result =>
        {
            DialogResult = result;
            Close();
        };
    }

    private void ImBaseWindow_Loaded(object? sender, RoutedEventArgs e)
    {
        GeneralAppHelpers.RestoreWindowState(this, GetType().Name);
        // Init has already subscribed the control's UpdateUi to this action, so invoking it sets
        // the initial Back/Next states.
        CdRipDownloadContainerUserControl.InputSelectPage.UpdateUiAction?.Invoke();
    }

    private void ImBaseWindow_PreviewClosed(object? sender, WindowPreviewClosedEventArgs e)
    {
        CdRipDownloadContainerUserControl.UnsubscribeEvents();
        GeneralAppHelpers.SaveWindowState(this, GetType().Name);
    }
}
