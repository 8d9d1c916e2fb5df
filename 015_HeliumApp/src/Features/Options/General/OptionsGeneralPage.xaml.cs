/*
 * Populate copies the active language and seven on/off settings from HeliumGlobal.Instance into
 * the page's controls, and SaveSettings writes them back from the controls. Comparing the two
 * methods, the values go back into the same globals they were read from.
 */
using System.Linq;
using System.Windows.Controls;
using Helium.App.Models;
using Helium.App.Models.Classes;

namespace Helium.App.Features.Options.General;

/// <summary>
/// The general options: interface language (from the window's language index) and start-up and logging flags.
/// </summary>
public partial class OptionsGeneralPage : Page, IOptionsPage
{
    public OptionsGeneralPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Must be set before Populate runs, which reads its AvailableLanguages without a null check to
    /// fill the language list.
    /// </summary>
    public OptionsWindowViewModel OptionsWindowViewModel { get; set; }

    public string SearchContents { get; set; }

    /// <summary>
    /// The file name of the chosen language; the active one while nothing else is chosen.
    /// </summary>
    public string SelectedLanguage =>
        (LanguageComboBox.SelectedItem as HeliumLanguage)?.Filename ?? HeliumGlobal.Instance.ActiveLanguageFile;

    public void Populate()
    {
        var languages = OptionsWindowViewModel.AvailableLanguages.Languages;
        LanguageComboBox.ItemsSource = languages;
        // The match is exact and case-sensitive. When no language's Filename equals the active
        // file, nothing is selected, and SelectedLanguage then falls back to the active file, so
        // saving leaves the language unchanged.
        LanguageComboBox.SelectedItem = languages.FirstOrDefault(x => x.Filename == HeliumGlobal.Instance.ActiveLanguageFile);

        ShowStartupWizard.IsChecked = HeliumGlobal.Instance.ShowStartupWizard;
        DisableAutoCheckForUpdates.IsChecked = HeliumGlobal.Instance.DisableAutoCheckForUpdates;
        AutoLogin.IsChecked = HeliumGlobal.Instance.AutoLogin;
        AddSingleTrackOnDoubleClick.IsChecked = HeliumGlobal.Instance.AddSingleTrackOnDoubleClick;
        UpdateFileTimeOnSave.IsChecked = HeliumGlobal.Instance.UpdateFileTimeOnSave;
        DisableTrackTelemetry.IsChecked = HeliumGlobal.Instance.DisableTrackTelemetry;
        ExtendedLogging.IsChecked = HeliumGlobal.Instance.ExtendedLogging;
    }

    public void SaveSettings()
    {
        HeliumGlobal.Instance.ActiveLanguageFile = SelectedLanguage;
        // IsChecked is null for an indeterminate checkbox; here and below, ?? false stores that
        // state as off.
        HeliumGlobal.Instance.ShowStartupWizard = ShowStartupWizard.IsChecked ?? false;
        HeliumGlobal.Instance.DisableAutoCheckForUpdates = DisableAutoCheckForUpdates.IsChecked ?? false;
        HeliumGlobal.Instance.AutoLogin = AutoLogin.IsChecked ?? false;
        HeliumGlobal.Instance.AddSingleTrackOnDoubleClick = AddSingleTrackOnDoubleClick.IsChecked ?? false;
        HeliumGlobal.Instance.UpdateFileTimeOnSave = UpdateFileTimeOnSave.IsChecked ?? false;
        HeliumGlobal.Instance.DisableTrackTelemetry = DisableTrackTelemetry.IsChecked ?? false;
        HeliumGlobal.Instance.ExtendedLogging = ExtendedLogging.IsChecked ?? false;
    }
}
