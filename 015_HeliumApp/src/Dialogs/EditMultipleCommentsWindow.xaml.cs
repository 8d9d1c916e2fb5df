/*
 * Edits several ID3v2 comment frames through a LockCommentControl whose lock panel is hidden. The
 * caller populates the control with frames, shows the dialog and reads Frames after OK sets
 * DialogResult.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.TagFormats.ID3v2;
using Helium.App.UserControls;

// ReSharper disable ArrangeThisQualifier

namespace Helium.App.Dialogs
{
  public partial class EditMultipleCommentsWindow : ImBaseWindow
  {
    public EditMultipleCommentsWindow()
    {
      InitializeComponent();

      // Set owner
      Owner = (Window)Application.Current.MainWindow;

      LockCommentControl.HideLockPanel();
    }

    public void Populate(IEnumerable<IId3V2CommFrame> frames)
    {
      LockCommentControl.Populate(frames);
    }

    /// <summary>
    /// Forwards to the control on every read, so the result reflects whatever edits the control
    /// holds at that moment.
    /// </summary>
    public List<Id3V2COMMFrame> Frames => LockCommentControl.Frames;

    private void OKButton_OnClick(object sender, RoutedEventArgs e)
    {
      DialogResult = true;
      Close();
    }
  }
}
