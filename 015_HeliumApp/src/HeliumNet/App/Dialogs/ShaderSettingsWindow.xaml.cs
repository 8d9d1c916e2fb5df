/*
 * Modal dialog for two global shader settings. On load it copies the shared scale and cycle speed
 * into a slider and an up-down control. OK writes both values back before closing, and Cancel
 * closes without changing them.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.App.Models;
using Helium.App.UserControls;

namespace HeliumNet.App.Dialogs;
/// <summary>
/// Interaction logic for ShaderSettingsWindow.xaml
/// </summary>
public partial class ShaderSettingsWindow : ImBaseWindow
{
    public ShaderSettingsWindow()
    {
        InitializeComponent();
        // The main window owns the dialog, so the dialog opens over it.
        this.Owner = Application.Current.MainWindow;
    }

    public static bool ShaderSettings()
    {
        ShaderSettingsWindow dlg = new ShaderSettingsWindow();
        bool? result = dlg.ShowDialog();
        // A null result from ShowDialog counts as not accepted.
        return result == true;
    }

    private void ImBaseWindow_Loaded(object sender, RoutedEventArgs e)
    {
        QualitySlider.Value = HeliumGlobal.Instance.ShaderScale;
        CycleSpeedUpDown.Value = HeliumGlobal.Instance.ShaderCycleSpeed;
    }

    private void OkClick(object sender, RoutedEventArgs e)
    {
        this.DialogResult = true;
        HeliumGlobal.Instance.ShaderScale = (float)QualitySlider.Value;
        HeliumGlobal.Instance.ShaderCycleSpeed = (int)CycleSpeedUpDown.Value.Value;
        this.Close();
    }

    private void CancelClick(object sender, RoutedEventArgs e)
    {
        this.DialogResult = false;
        this.Close();
    }
}
