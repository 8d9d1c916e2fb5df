/*
 * Lets the user write or edit an album's review as markdown in a modal dialog. EditAlbumReview
 * loads the stored review and the album name through the service locator's AlbumViewBusiness and
 * shows the window. Only after OK does it await the update, then hand the edited text back to the
 * caller. Window state is restored on load and saved on close under the class name.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Helpers;
using Helium.App.UserControls;
using Telerik.Windows.Controls;

namespace Helium.App.Dialogs;

/// <summary>
/// Interaction logic for NewEditAlbumReviewWindow.xaml
/// </summary>
public partial class NewEditAlbumReviewWindow : ImBaseWindow
{
    public static async Task<(string reviewMarkdown, bool success)> EditAlbumReview(int albumId)
    {
        NewEditAlbumReviewWindow dlg = new();
        dlg.Populate(albumId);
        if (dlg.ShowDialog() == true)
        {
            await dlg.SaveResult(albumId);
            // The text is read after the save, so the caller gets the same string that was passed
            // to UpdateAlbumReview.
            return (dlg.MarkDownEditorUserControl.EditText, true);
        }
        // Callers must check the flag rather than the text, because an empty string is also a
        // valid saved review.
        return (string.Empty, false);
    }


    public NewEditAlbumReviewWindow()
    {
        InitializeComponent();
        Owner = (ContentControl)Application.Current.MainWindow;
    }

    private void Populate(int albumId)
    {
        var albumViewBusiness = Infrastructure.Bootstrapper.ServiceLocator.Instance.AlbumViewBusiness;
        var album = albumViewBusiness.AlbumFromCache(albumId);
        if (album is not null)
        {
            // A Header of "Review" becomes "Review: My Album". A null Header gives just ": My
            // Album".
            Header = Header?.ToString() + ": " + album.AlbumName;
        }

        var md = albumViewBusiness.GetAlbumReview(albumId);
        MarkDownEditorUserControl.SetEditText(md);
    }

    private void OKButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }

    private async Task SaveResult(int albumId)
    {
        var albumViewBusiness = Infrastructure.Bootstrapper.ServiceLocator.Instance.AlbumViewBusiness;
        await albumViewBusiness.UpdateAlbumReview(albumId, MarkDownEditorUserControl.EditText);
    }

    private void NewEditAlbumReviewWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
        // The type name is the key for both RestoreWindowState and SaveWindowState, so the two
        // calls must keep using the same key.
        GeneralAppHelpers.RestoreWindowState(this, GetType().Name);
    }

    private void NewEditAlbumReviewWindow_OnPreviewClosed(object sender, WindowPreviewClosedEventArgs e)
    {
        GeneralAppHelpers.SaveWindowState(this, GetType().Name);
    }
}
