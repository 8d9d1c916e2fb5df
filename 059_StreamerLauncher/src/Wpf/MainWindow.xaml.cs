/*
 * The main launcher window. Its constructor first checks that config.json exists in the
 * application data folder. If the file is missing, it shows an error and shuts the application
 * down with exit code 10. Otherwise it builds the XAML content and binds a resolved
 * MainWindowViewModel as the data context.
 */
using System.IO;
using Streamer.Launcher.IoC;
using Streamer.Launcher.ViewModels;
using Telerik.Windows.Controls;

namespace Streamer.Launcher.Wpf;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : RadWindow
{
    public MainWindow()
    {
        const string configurationFileName = "config.json";

        var appProgramDataFolder = Helium.Api.Utils.Helpers.FileSystemHelper.GetAppDataFolder();
        var configFilePath = Path.Combine(appProgramDataFolder, configurationFileName);

        if (!File.Exists(configFilePath))
        {
            System.Windows.MessageBox.Show("Could not open configuration file at: " + configFilePath, "Unable to read configuration", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            System.Windows.Application.Current.Shutdown(10);
            // Returning here skips InitializeComponent and view model resolution, so nothing is
            // built against a missing configuration file.
            return;
        }

        InitializeComponent();
        var mainWindowViewModel = ViewModelResolver.Resolve<MainWindowViewModel>();
        DataContext = mainWindowViewModel;
    }
}
