/*
 * Options page that shows whether AudioAnalysisModelLoader is running a user-trained Temperature
 * model or the built-in one. After a Yes/No confirmation, it lets the user discard the custom
 * model.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.Audio.Analysis;

namespace Helium.App.Features.Options.TemperatureModel;

public partial class OptionsTemperatureModelPage : Page, IOptionsPage
{
    public string SearchContents { get; set; } = string.Empty;

    public OptionsTemperatureModelPage()
    {
        InitializeComponent();
    }

    public void Populate()
    {
        RefreshActiveModelStatus();
    }

    private void RefreshActiveModelStatus()
    {
        var model = AudioAnalysisModelLoader.Current;
        // The reset button is enabled only while a custom model is active. The training date is
        // shown as year-month-day.
        if (AudioAnalysisModelLoader.IsUserModelActive)
        {
            ActiveModelText.Text = $"Custom model active (version {model.ModelVersion}, trained {model.TrainedAt:yyyy-MM-dd}).";
            ResetButton.IsEnabled = true;
        }
        else
        {
            ActiveModelText.Text = "Factory default model active (built-in).";
            ResetButton.IsEnabled = false;
        }
    }

    private void ResetButton_OnClick(object sender, RoutedEventArgs e)
    {
        var confirm = MessageBox.Show(
            "This will delete your custom Temperature model and revert to the built-in factory defaults. Continue?",
            "Reset Temperature model",
            MessageBoxButton.YesNo,
            MessageBoxImage.Question);
        // Any answer other than Yes, including closing the dialog, leaves the model untouched.
        if (confirm != MessageBoxResult.Yes)
        {
            return;
        }

        AudioAnalysisModelLoader.ResetToFactory();
        // Re-read after the reset, so the text and button reflect whatever state the loader now
        // reports.
        RefreshActiveModelStatus();
    }
}
