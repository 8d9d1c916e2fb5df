/*
 * Shows a modal list picker and returns the chosen string with its index. ScriptComboBoxSelector
 * builds the window, fills the list through Populate, and blocks on ShowDialog. It reads the
 * selection only when the button handler has set DialogResult to true. Any other way of closing
 * returns an empty string and -1.
 */
using System.Collections.Generic;
using System.Windows;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Startup;
using Telerik.Windows.Controls;

namespace Helium.App.Dialogs;

/// <summary>
/// Interaction logic for ScriptComboWindow.xaml
/// </summary>
public partial class ScriptComboWindow : RadWindow
{
  public ScriptComboWindow()
  {
    this.InitializeComponent();
    
    var globalState = ServiceLocator.Instance.Resolve<IGlobalState>();
    
    // Falls back to the application's main window when no script owner window is set.
    this.Owner = globalState.ScriptOwnerWindow ?? Application.Current.MainWindow;
  }

  public void Populate(IEnumerable<string> contents, int selectedIndex)
  {
    this.ListBox.ItemsSource = contents;
    this.ListBox.SelectedIndex = selectedIndex;
  }

  public static (string, int) ScriptComboBoxSelector(IEnumerable<string> contents, int selectedIndex)
  {
    var box = new ScriptComboWindow();
    box.Populate(contents, selectedIndex);
    box.ShowDialog();

    if (box.DialogResult == true)
    {
      // If nothing is selected when the button is pressed, this is null and the index is -1.
      var selectedItem = (string)box.ListBox.SelectedItem;
      var selectedIndexChosen = box.ListBox.SelectedIndex;
      return (selectedItem, selectedIndexChosen);
    }

    return (string.Empty, -1);
  }

  private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
  {
    this.DialogResult = true;
    this.Close();
  }
}
