using System.Windows;
using Helium.App.Dialogs;
using Helium.App.UserControls;

namespace Helium.App.Features.DuplicateFinder;

/// <summary>
/// Asks before the duplicate finder removes the checked tracks or albums: from the library only, or
/// from the library and the disk (DeleteType). DialogResult is true on OK.
/// </summary>
public partial class DeleteDialog : ImBaseWindow
{
    public DeleteDialog()
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
    }

    public DeleteType DeleteType { get; private set; } = DeleteType.LibraryOnly;

    public void Populate(int count)
    {
        MessageTextBlock.Text = $"Remove {count} selected track(s)?";
    }

    public void SetAlbumMode()
    {
        MessageTextBlock.Text = "Remove the selected album(s)?";
    }

    private void OkButton_OnClick(object sender, RoutedEventArgs e)
    {
        DeleteType = LibraryAndDiscRadioButton.IsChecked == true ? DeleteType.LibraryAndDisc : DeleteType.LibraryOnly;
        DialogResult = true;
        Close();
    }

    private void CancelButton_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }
}
