/*
 * Window that wraps a picture-list control for the picture frames of one audio file, with its lock
 * panel hidden. Populate passes the frames, file type, source path, album and artist to that
 * control, and Frames reads the edited list back from it. Window size and position are restored on
 * load and saved before closing, keyed by the window's full type name.
 */
using System.Windows;
using Helium.App.Helpers;
using Helium.App.UserControls;

namespace Helium.App.Features.Editing;

public partial class EditPicturesWindow : ImBaseWindow
{
    public EditPicturesWindow()
    {
        InitializeComponent();
        Owner = (Window)Application.Current.MainWindow;
        LockPictureControl.HideLockPanel();
    }

    public void Populate(List<ZalreLia.Abstractions.Types.ImPictureFrame> frames,
        ZalreLia.Abstractions.Types.AudioFileTypes fileType, string sourceFile, string album, string artist)
    {
        LockPictureControl.Populate(frames, fileType, sourceFile, album, artist);
    }


    private void OKButton_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }

    public List<ZalreLia.Abstractions.Types.ImPictureFrame> Frames => LockPictureControl.Frames;

    private void EditPicturesWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
        GeneralAppHelpers.RestoreWindowState(this, GetType().FullName);
    }

    private void EditPicturesWindow_OnPreviewClosed(object sender, Telerik.Windows.Controls.WindowPreviewClosedEventArgs e)
    {
        GeneralAppHelpers.SaveWindowState(this, GetType().FullName);
    }
}
