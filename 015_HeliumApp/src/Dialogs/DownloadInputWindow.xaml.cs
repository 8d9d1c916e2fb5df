using System.Windows;
using Helium.App.Helpers;
using Helium.App.UserControls;

namespace Helium.App.Dialogs;

/// <summary>
/// Asks for the artist and album an album-data download searches for, prefilled with what the tags give; the answer
/// has GotResult set when OK was pressed with both filled in.
/// </summary>
public partial class DownloadInputWindow : ImBaseWindow
{
    public DownloadInputWindow()
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
        ArtistLabel.Text = TranslationHelper.GetString("Artist");
        AlbumLabel.Text = TranslationHelper.GetString("Album");
    }

    public static DownloadInputHelper GetDownloadInput(DownloadInputHelper input)
    {
        var window = new DownloadInputWindow();
        window.ArtistTextBox.Text = input?.Artist ?? string.Empty;
        window.AlbumTextBox.Text = input?.Album ?? string.Empty;
        window.ShowDialog();
        return new DownloadInputHelper
        {
            Artist = window.ArtistTextBox.Text.Trim(),
            Album = window.AlbumTextBox.Text.Trim(),
            GotResult = window.DialogResult == true
        };
    }

    private void OkButton_OnClick(object sender, RoutedEventArgs e)
    {
        if (string.IsNullOrWhiteSpace(ArtistTextBox.Text) || string.IsNullOrWhiteSpace(AlbumTextBox.Text)) return;
        DialogResult = true;
        Close();
    }
}
