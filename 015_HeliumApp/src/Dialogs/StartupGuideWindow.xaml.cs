/*
 * Shows a startup guide window that explains the main first actions and can start them.
 * ShowStartupGuideIfNeeded opens it only when the stored ShowStartupWizard setting is on. Hovering
 * a button swaps the help text, and clicking an action button closes the window and then runs the
 * matching MainVm command if it can execute. The "show at startup" checkbox is saved once, whether
 * the window is closed by the Close button or any other way.
 */
using System.Windows;
using System.Windows.Input;
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.ViewModels;
using Telerik.Windows.Controls;

namespace Helium.App.Dialogs;

/// <summary>
///     Interaction logic for StartupGuideWindow.xaml
/// </summary>
public partial class StartupGuideWindow : RadWindow
{
    private readonly MainVm _mainVm;
    /// <summary>
    /// Guards SaveShowStartupGuidePreference so the Close button and the Closed event together save
    /// at most once.
    /// </summary>
    private bool _preferenceSaved;

    public StartupGuideWindow(MainVm mainVm)
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
        _mainVm = mainVm;

        ShowStartupGuideCheckBox.IsChecked = HeliumGlobal.Instance.ShowStartupWizard;
        ShowDefaultHelp();
        // Covers closes that bypass the Close button, such as the action buttons or the window
        // frame.
        Closed += (_, _) => SaveShowStartupGuidePreference();
    }

    public static void ShowStartupGuideIfNeeded(MainVm mainVm)
    {
        if (!HeliumGlobal.Instance.ShowStartupWizard)
            return;

        ShowStartupGuide(mainVm);
    }

    public static void ShowStartupGuide(MainVm mainVm)
    {
        var dialog = new StartupGuideWindow(mainVm);
        dialog.ShowDialog();
    }

    private void DefaultHelp_OnMouseEnter(object sender, MouseEventArgs e)
    {
        ShowDefaultHelp();
    }

    private void ShowDefaultHelp()
    {
        HelpText.Text = TranslationHelper.GetString("StartupGuideDefaultHelp");
    }

    private void AddFilesButton_OnMouseEnter(object sender, MouseEventArgs e)
    {
        HelpText.Text = TranslationHelper.GetString("StartupGuideAddFilesHelp");
    }

    private void CdRipperButton_OnMouseEnter(object sender, MouseEventArgs e)
    {
        HelpText.Text = TranslationHelper.GetString("StartupGuideCdRipperHelp");
    }

    private void UpdateLibraryButton_OnMouseEnter(object sender, MouseEventArgs e)
    {
        HelpText.Text = TranslationHelper.GetString("StartupGuideUpdateLibraryHelp");
    }

    /// <summary>
    /// The guide is closed before the command runs, so the command starts with the guide gone.
    /// </summary>
    private void AddFilesButton_OnClick(object sender, RoutedEventArgs e)
    {
        Close();
        if (_mainVm.AddToDatabaseCommand.CanExecute(null))
            _mainVm.AddToDatabaseCommand.Execute(null);
    }

    private void CdRipperButton_OnClick(object sender, RoutedEventArgs e)
    {
        Close();
        if (_mainVm.CdRipperCommand.CanExecute(null))
            _mainVm.CdRipperCommand.Execute(null);
    }

    private void UpdateLibraryButton_OnClick(object sender, RoutedEventArgs e)
    {
        Close();
        if (_mainVm.UpdateLibraryCommand.CanExecute(null))
            _mainVm.UpdateLibraryCommand.Execute(null);
    }

    private void CloseButton_OnClick(object sender, RoutedEventArgs e)
    {
        SaveShowStartupGuidePreference();
        Close();
    }

    /// <summary>
    /// Writes settings only when the checkbox differs from the stored value; unchanged choices skip
    /// disk access but still mark the preference as handled.
    /// </summary>
    private void SaveShowStartupGuidePreference()
    {
        if (_preferenceSaved)
            return;

        _preferenceSaved = true;
        var showStartupGuide = ShowStartupGuideCheckBox.IsChecked.GetValueOrDefault();
        if (HeliumGlobal.Instance.ShowStartupWizard == showStartupGuide)
            return;

        HeliumGlobal.Instance.ShowStartupWizard = showStartupGuide;
        HeliumGlobal.SaveSettings();
    }
}
