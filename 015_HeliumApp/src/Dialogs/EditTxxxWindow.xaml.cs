/*
 * Minimal dialog owned by the main window whose only logic is a button that accepts the dialog and
 * closes it.
 */
using System.Windows;
using Helium.App.UserControls;

namespace Helium.App.Dialogs
{
  public partial class EditTxxxWindow : ImBaseWindow
  {
    public EditTxxxWindow()
    {
      InitializeComponent();

      // Set owner
      Owner = (Window)Application.Current.MainWindow;
    }

    private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
      DialogResult = true;
      Close();
    }
  }
}
