/*
 * Shows a startup guide that offers three starting actions from the main view model, plus a check
 * box deciding whether the guide appears again. Hovering over an action button swaps in the help
 * text for that action, and the default text returns when the pointer enters the neutral area.
 * Each action button closes the guide and then runs its command only if CanExecute allows it. The
 * show-again preference is written by SaveShowStartupGuidePreference. Both the Close button and
 * the Closed event call it, and it acts only once.
 */
using System.Windows;
using System.Windows.Input;
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.ViewModels;
using Telerik.Windows.Controls;

namespace Helium.App.Dialogs;

public partial class StartupGuideWindow : RadWindow
{
    private readonly MainVm _mainVm;
    /// <summary>
    /// Set on the first save, so the Close button and the Closed event that follows do not save
    /// twice.
    /// </summary>
    private bool _preferenceSaved;

    public StartupGuideWindow(MainVm mainVm)
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;

        _mainVm = mainVm;
        // The check box starts from the stored setting, so leaving it unchanged writes nothing.
        ShowStartupGuideCheckBox.IsChecked = HeliumGlobal.Instance.ShowStartupWizard;

        ShowDefaultHelp();
        Closed += (_, _) => SaveShowStartupGuidePreference();
    }

    public static void ShowStartupGuideIfNeeded(MainVm mainVm)
    {
        if (!HeliumGlobal.Instance.ShowStartupWizard)
        {
            return;
        }

        ShowStartupGuide(mainVm);
    }

    /// <summary>
    /// Opens the guide whatever the stored setting is.
    /// </summary>
    public static void ShowStartupGuide(MainVm mainVm)
    {
        var win = new StartupGuideWindow(mainVm);
        win.ShowDialog();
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

    private void AddFilesButton_OnClick(object sender, RoutedEventArgs e)
    {
        Close();

        // The command runs only if CanExecute allows it; otherwise the guide simply closes.
        if (_mainVm.AddToDatabaseCommand.CanExecute(null))
        {
            _mainVm.AddToDatabaseCommand.Execute(null);
        }
    }

    private void CdRipperButton_OnClick(object sender, RoutedEventArgs e)
    {
        Close();

        if (_mainVm.CdRipperCommand.CanExecute(null))
        {
            _mainVm.CdRipperCommand.Execute(null);
        }
    }

    private void UpdateLibraryButton_OnClick(object sender, RoutedEventArgs e)
    {
        Close();

        if (_mainVm.UpdateLibraryCommand.CanExecute(null))
        {
            _mainVm.UpdateLibraryCommand.Execute(null);
        }
    }

    private void CloseButton_OnClick(object sender, RoutedEventArgs e)
    {
        SaveShowStartupGuidePreference();
        Close();
    }

    private void SaveShowStartupGuidePreference()
    {
        if (_preferenceSaved)
        {
            return;
        }

        _preferenceSaved = true;

        var showStartupGuide = ShowStartupGuideCheckBox.IsChecked == true;
        // Settings are saved only when the choice differs from the stored value.
        if (HeliumGlobal.Instance.ShowStartupWizard != showStartupGuide)
        {
            HeliumGlobal.Instance.ShowStartupWizard = showStartupGuide;
            HeliumGlobal.SaveSettings();
        }
    }
}
