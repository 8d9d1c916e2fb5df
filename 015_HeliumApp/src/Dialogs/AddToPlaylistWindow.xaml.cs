/*
 * Binds the dialog to its own view model. On load, it fills the view model before focusing the
 * combo box.
 */
using System.Windows;
using Helium.App.ViewModels;

namespace Helium.App.Dialogs;

public partial class AddToPlaylistWindow : UserControls.ImBaseWindow
{
  private readonly AddToPlaylistVm _vm = new();

  public AddToPlaylistWindow()
  {
    InitializeComponent();
    DataContext = _vm;
  }

  private async void AddToPlaylistWindow_OnLoaded(object sender, RoutedEventArgs e)
  {
    await _vm.Populate();
    ComboBox.Focus();
  }
}
