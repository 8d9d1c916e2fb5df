/*
 * Edits one picture: its type, chosen from PictureTagTypes, its description and its image file.
 * DisableTypeControls greys out the type and description controls. Browse opens the picture picker
 * at the current file name or, when that is empty, at SourceFile's folder.
 */
using System.IO;
using System.Windows;
using Helium.App.Helpers;
using ZalreLia.Abstractions.Types;
using Telerik.Windows.Controls;

namespace Helium.App.Dialogs
{
  public partial class EditPictureWindow
  {
    public string SourceFile { get; set; }

    public EditPictureWindow()
    {
      InitializeComponent();

      // Set owner
      Owner = (Window)Application.Current.MainWindow;

      ComboBox.ItemsSource = PictureTagTypes.PictureTypes;
    }

    public void DisableTypeControls()
    {
      Description.IsEnabled = false;
      ComboBox.IsEnabled = false;
      DescriptionTitle.IsEnabled = false;
      DescriptionTitle.Foreground = Application.Current.FindResource("DisabledControlBrush") as System.Windows.Media.SolidColorBrush;
      PictureTypeHeader.IsEnabled = false;
      PictureTypeHeader.Foreground = Application.Current.FindResource("DisabledControlBrush") as System.Windows.Media.SolidColorBrush;
    }

    private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
      DialogResult = true;
      Close();
    }

    private void BrowseButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
      var currentPath = FileName.Text;
      if (string.IsNullOrEmpty(currentPath))
      {
        // If SourceFile is also null or empty, Path.GetDirectoryName yields null or throws,
        // depending on the input.
        currentPath = Path.GetDirectoryName(SourceFile);
      }

      var newFile = SelectPictureFileHelper.SelectFile(currentPath);
      // A cancelled or empty selection keeps the current file name.
      if (!string.IsNullOrEmpty(newFile))
      {
        FileName.Text = newFile;
      }
    }
  }
}
