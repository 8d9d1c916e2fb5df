/*
 * Lets the user edit the capitalizer delimiters and custom word list, pick the UI language, switch
 * to the light theme and check for updates. The constructor fills the controls from the shared
 * HeliumGlobal settings. Only the OK handler writes values back and saves them, so closing the
 * window any other way leaves the settings as they were.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.UserControls;
using Helium.Splitter.Bootstrapper;
using Telerik.Windows.Controls;

namespace Helium.Splitter.Features.Options;

public partial class OptionsWindow : ImBaseWindow
{
    public OptionsWindow()
    {
        InitializeComponent();
        this.Owner = Application.Current.MainWindow;
        Populate();
    }

    private void Populate()
    {
        DelimitersTextBox.Text = HeliumGlobal.Instance.CapitalizerDelimiters;
        WordListTextBox.Text   = string.Join(Environment.NewLine, HeliumGlobal.Instance.CapitalizerCustomWordList);

        var langs = new SplitterAvailableLanguages();
        langs.Populate();
        LanguageComboBox.ItemsSource = langs.Languages;

        // A null or empty stored file means the default "Translation.resx". If no language
        // matches, the first one is selected, and with an empty list nothing is selected.
        var activeFile = string.IsNullOrEmpty(HeliumGlobal.Instance.ActiveLanguageFile) ? "Translation.resx" : HeliumGlobal.Instance.ActiveLanguageFile;
        LanguageComboBox.SelectedItem = langs.Languages.FirstOrDefault(x => x.Filename == activeFile) ?? langs.Languages.FirstOrDefault();

        LightThemeCb.IsChecked = HeliumGlobal.Instance.UseLightTheme;
    }

    /// <summary>
    /// The button stays disabled while the check runs so repeated clicks can't start overlapping
    /// checks, and finally re-enables it even if the check throws. A null result is shown as a
    /// failed check.
    /// </summary>
    private async void CheckForUpdatesButton_OnClick(object sender, RoutedEventArgs e)
    {
        var btn = (Button)sender;
        btn.IsEnabled = false;
        try
        {
            var result = await SplitterUpdateChecker.CheckForUpdates();
            if (result == null)
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("UpdateCheckFailed"), "");
                return;
            }
            if (result.HasUpdate)
            {
                MessageBoxWindow.ShowMessage($"{TranslationHelper.GetString("NewVersionAvailable")} {result.VersionDisplay}\n{result.LatestNewsText}", "");
            }
            else
            {
                MessageBoxWindow.ShowMessage(TranslationHelper.GetString("YouHaveTheLatestVersion"), "");
            }
        }
        finally
        {
            btn.IsEnabled = true;
        }
    }

    private void OkButton_OnClick(object sender, RoutedEventArgs e)
    {
        HeliumGlobal.Instance.CapitalizerDelimiters = DelimitersTextBox.Text;
        // Splitting on both CRLF and bare LF handles pasted text with either line ending; entries
        // are trimmed and blank lines dropped, e.g. "Foo \r\n\r\n bar" gives ["Foo", "bar"].
        HeliumGlobal.Instance.CapitalizerCustomWordList = WordListTextBox.Text
            .Split(new[] { Environment.NewLine, "\n" }, StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries)
            .ToList();

        // With no language selected, the stored language file is kept unchanged.
        if (LanguageComboBox.SelectedItem is SplitterLanguage selected)
        {
            HeliumGlobal.Instance.ActiveLanguageFile = selected.Filename;
        }

        // An indeterminate (null) checkbox state counts as dark theme.
        HeliumGlobal.Instance.UseLightTheme = LightThemeCb.IsChecked ?? false;
        HeliumGlobal.SaveSettings();
        DialogResult = true;
        Close();
    }
}
