/*
 * Shows a modal text prompt with a title and default text, and returns what the user typed. OK
 * sets DialogResult before closing. Cancel or any other close leaves it unset, so InputDialog
 * returns an empty string.
 */
using System.Windows;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Startup;
using Telerik.Windows.Controls;

namespace Helium.App.Dialogs;

/// <summary>
/// Interaction logic for ScriptInputDialog.xaml
/// </summary>
public partial class ScriptInputDialog : RadWindow
{
  public ScriptInputDialog()
  {
    this.InitializeComponent();
    
    var globalState = ServiceLocator.Instance.Resolve<IGlobalState>();
    
    this.Owner = globalState.ScriptOwnerWindow ?? Application.Current.MainWindow;
  }

  private void CancelButtonBase_OnClick(object sender, RoutedEventArgs e)
  {
    this.Close();
  }

  private void OKButtonBase_OnClick(object sender, RoutedEventArgs e)
  {
    this.DialogResult = true;
    this.Close();
  }

  public static string InputDialog(string title, string defaultText = "")
  {
    // The nested initializers set properties on the named controls created by InitializeComponent
    // in the constructor.
    var box = new ScriptInputDialog()
    {
      TitleTb =
      {
        Text = title,
      },
      TextBox =
      {
        Text = defaultText
      }
    };
    box.ShowDialog();

    if (box.DialogResult == true)
    {
      return box.TextBox.Text;
    }
    else
    {
      return string.Empty;
    }
  }
}
