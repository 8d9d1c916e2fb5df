/*
 * Edits ID3v2 TXXX and WXXX user-defined frames through a LockTxxxControl with its lock panel
 * hidden. The caller populates the control with frames and reads Frames back after OK.
 */
using System.Collections.Generic;
using System.Windows;
using ZalreLia.TagFormats.ID3v2;
using Helium.App.UserControls;

// ReSharper disable ArrangeThisQualifier

namespace Helium.App.Dialogs
{
  public partial class EditTxxxTagEditorWindow : ImBaseWindow
  {
    public EditTxxxTagEditorWindow()
    {
      InitializeComponent();

      // Set owner
      Owner = (Window)Application.Current.MainWindow;

      LockTxxxControl.HideLockPanel();
    }

    public void Populate(List<Id3V2TXXXWXXXFrame> frames)
    {
      LockTxxxControl.Populate(frames);
    }

    /// <summary>
    /// Reads straight from the control, with nothing cached in the window.
    /// </summary>
    public List<Id3V2TXXXWXXXFrame> Frames => LockTxxxControl.Frames;

    private void OKButton_OnClick(object sender, RoutedEventArgs e)
    {
      DialogResult = true;
      Close();
    }
  }
}
