/*
 * Dialog with Description and TextContent fields for one TXXX entry, where OK sets DialogResult to
 * true, which EditTxxxVm checks.
 */
using System.Windows;

namespace Helium.App.Features.Editing;

public partial class EditTxxxWindow
{
    public EditTxxxWindow()
    {
        InitializeComponent();
        Owner = (Window)Application.Current.MainWindow;
    }
    
    private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }
}
