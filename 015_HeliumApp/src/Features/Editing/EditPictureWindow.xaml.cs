/*
 * Dialog that collects a picture file path, a description and a picture type chosen from
 * PictureTagTypes.PictureTypes, with OK setting DialogResult to true so acceptance can be told
 * apart from closing. DisableTypeControls greys out the description and type fields and their
 * headers, leaving the file path editable.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Helium.App.Helpers;
using ZalreLia.Abstractions.Types;

namespace Helium.App.Features.Editing;

public partial class EditPictureWindow
{
    public string SourceFile { get; set; }


    public EditPictureWindow()
    {
        InitializeComponent();
        Owner = (Window)Application.Current.MainWindow;
        ComboBox.ItemsSource = PictureTagTypes.PictureTypes;
    }

    public void DisableTypeControls()
    {
        Description.IsEnabled = false;
        ComboBox.IsEnabled = false;
        DescriptionTitle.IsEnabled = false;
        DescriptionTitle.Foreground = Application.Current.FindResource("DisabledControlBrush") as SolidColorBrush;
        PictureTypeHeader.IsEnabled = false;
        PictureTypeHeader.Foreground = Application.Current.FindResource("DisabledControlBrush") as SolidColorBrush;
    }

    private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }

    private void BrowseButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        // Browsing starts from the path already typed, and only when that box is empty falls back
        // to the folder of SourceFile, so SourceFile should be set before browsing.
        var initialDirectory = FileName.Text;
        if (string.IsNullOrEmpty(initialDirectory))
        {
            initialDirectory = Path.GetDirectoryName(SourceFile);
        }
        var fileName = SelectPictureFileHelper.SelectFile(initialDirectory);
        // A null or empty selection keeps the existing path instead of clearing it.
        if (!string.IsNullOrEmpty(fileName))
        {
            FileName.Text = fileName;
        }
    }
}
