using System.Reflection;
using System.Windows;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.UserControls;
using MessageBox = System.Windows.MessageBox;

namespace Helium.App.Dialogs;

public partial class AboutWindow : ImBaseWindow
{
  public static void ShowAbout()
  {
    var wnd = new AboutWindow();
    wnd.ShowDialog();
  }

  public AboutWindow()
  {
    InitializeComponent();
    Owner = Application.Current.MainWindow;
    VersionTextBlock.Text = TranslationHelper.GetString("Version") + ": " + Assembly.GetExecutingAssembly().GetName().Version;

    AboutTb.Text = TranslationHelper.GetString("AboutData");

    string copyrightStr = $"©1997 - {DateTime.Now.Year}, Lornevik Software AB";
    CopyrightText.Text = copyrightStr;

    string translationInfo   = TranslationHelper.GetString("TranslationInfo");
    string translationDate = TranslationHelper.GetString("TranslationComment");

    // A value that both starts and ends with "!" is treated as missing and shown as fallback text.
    // The date below gets the same check.
    if (translationInfo.StartsWith("!") && translationInfo.EndsWith("!"))
    {
      translationInfo = "Unknown version";
    }

    if (translationDate.StartsWith("!") && translationDate.EndsWith("!"))
    {
      translationDate = "Unknown date";
    }

    TranslationDateText.Text = translationDate + " " + translationInfo;
  }

  private void CopyButtonBase_OnClick(object sender, RoutedEventArgs e)
  {
    try
    {
      Clipboard.SetText("Helium version: "          +
                        Assembly.GetExecutingAssembly().GetName().Version);
    }
    catch
    {
      // Clipboard access can throw, for example when another process holds the clipboard. The
      // failure is shown in a message box instead of propagating.
      MessageBox.Show("Unable to copy to clipboard");
    }
  }

  private void FreeMemory_OnClick(object sender, RoutedEventArgs e)
  {
    NativeMethodsInvoker.TrimWorkingSet();
  }
}
