/*
 * Window wrapping a control that edits ID3v2 TXXX/WXXX frames: Populate passes frames in, Frames
 * reads them back, and OK sets DialogResult to true.
 */
using System.Windows;
using ZalreLia.TagFormats.ID3v2;

namespace Helium.App.Features.Editing;

public partial class EditTxxxTagEditorWindow
{
    public EditTxxxTagEditorWindow()
    {
        InitializeComponent();
        Owner = (Window)Application.Current.MainWindow;
        LockTxxxControl.HideLockPanel();
    }

    public void Populate(List<Id3V2TXXXWXXXFrame> frames)
    {
        LockTxxxControl.Populate(frames);
    }

    public List<Id3V2TXXXWXXXFrame> Frames => LockTxxxControl.Frames;

    private void OKButton_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }
}
