/*
 * Edits several picture frames of one audio file through a LockPictureControl with its lock panel
 * hidden. Populate hands the frames, file type, source path, album and artist to the control, and
 * Frames reads them back after OK. Window placement is restored on load and saved on close.
 */
using System.Collections.Generic;
using System.Windows;
using ZalreLia.Abstractions.Types;
using Telerik.Windows.Controls;
using Helium.App.Helpers;
using Helium.App.UserControls;

// ReSharper disable ArrangeThisQualifier

namespace Helium.App.Dialogs
{
  // More pictures window
  public partial class EditPicturesWindow : ImBaseWindow
  {
    public EditPicturesWindow()
    {
      InitializeComponent();

      // Set owner
      Owner = (Window)Application.Current.MainWindow;

      LockPictureControl.HideLockPanel();
    }

    public void Populate(List<ImPictureFrame> frames, AudioFileTypes fileType, string sourceFile, string album, string artist)
    {
      LockPictureControl.Populate(frames, fileType, sourceFile, album, artist);
    }

    private void OKButton_OnClick(object sender, RoutedEventArgs e)
    {
      DialogResult = true;
      Close();
    }

    public List<ImPictureFrame> Frames => LockPictureControl.Frames;

    // On load
    private void EditPicturesWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
      // Both restore and save use the type's full name as the key, so each dialog type keeps its
      // own stored placement.
      GeneralAppHelpers.RestoreWindowState(this, GetType().FullName);
    }

    // On close
    private void EditPicturesWindow_OnPreviewClosed(object sender, WindowPreviewClosedEventArgs e)
    {
      GeneralAppHelpers.SaveWindowState(this, GetType().FullName);
    }
  }
}
