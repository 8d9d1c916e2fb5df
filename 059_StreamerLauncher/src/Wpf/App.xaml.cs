using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Helium.ErrorReporting;
using Microsoft.Extensions.Configuration;
using Serilog;
using Serilog.Events;
using Streamer.Launcher.Infrastructure.ExceptionReporting;
using Streamer.Launcher.Infrastructure.IoC;
using Telerik.Windows.Controls;

namespace Streamer.Launcher.Wpf;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App
{
    public static IContainer Container;

    public App()
    {
        string programDataFolderPath = Environment.GetEnvironmentVariable("ProgramData");
        // If ProgramData is unset, the path is relative to the current directory. With daily
        // rolling, Serilog inserts the date before ".txt", giving one file per day.
        var folderPath = Path.Combine(programDataFolderPath ?? string.Empty, "Northwind Labs", "Streamer Configurator", "logs", "launcher-.txt");
        // Information is the effective floor, because the sink's Verbose restriction cannot go
        // below the logger's minimum. 31 daily files are kept. Each file is capped at 1073741824
        // bytes (1 GiB), after which that file takes no more entries.
        Log.Logger = new LoggerConfiguration()
            .MinimumLevel.Information()
            .WriteTo.File(folderPath, rollingInterval: RollingInterval.Day, retainedFileCountLimit: 31, fileSizeLimitBytes: 1073741824, outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}", restrictedToMinimumLevel: LogEventLevel.Verbose)
            .CreateLogger();
        Windows11Palette.LoadPreset(Windows11Palette.ColorVariation.Dark);
        Windows11Palette.Palette.UseSystemAccentColor = true;
        Windows11Palette.Palette.FontFamily = new System.Windows.Media.FontFamily("Calibri");
        Windows11Palette.Palette.FontSize = 14;
        // The container must exist before the handlers below are attached, since
        // ReportFatalException resolves the reporting service from it.
        Container = AppRegistration.Register();

        AppDomain.CurrentDomain.FirstChanceException += (sender, e) =>
        {
        };

        Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
        AppDomain.CurrentDomain.UnhandledException += App_UnhandledException;
        TaskScheduler.UnobservedTaskException += App_UnobservedTaskException;
    }

    protected override void OnStartup(System.Windows.StartupEventArgs e)
    {
        const string configurationFileName = "config.json";

        var appProgramDataFolder = Helium.Api.Utils.Helpers.FileSystemHelper.GetAppDataFolder();
        var configFilePath = Path.Combine(appProgramDataFolder, configurationFileName);

        // Without config.json the app exits with code 10 before any window is created.
        if (!File.Exists(configFilePath))
        {
            System.Windows.MessageBox.Show("Could not open configuration file at: " + configFilePath, "Unable to read configuration", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            Shutdown(10);
            return;
        }

        var mainWindow = new MainWindow();
        mainWindow.Show();
    }

    /// <summary>
    /// Reports an exception that no handler on the UI thread caught.
    /// </summary>
    private void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
    {
        ReportFatalException(e.Exception);
    }

    /// <summary>
    /// Reports any unhandled exception that escaped every try/catch (UI thread, background
    /// threads, async void handlers).
    /// </summary>
    private void App_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        if (e.ExceptionObject is Exception exception)
            ReportFatalException(exception);
    }

    /// <summary>
    /// Reports unobserved task exceptions and marks them observed so they do not
    /// resurface as process-terminating unobserved exceptions.
    /// </summary>
    private void App_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
    {
        ReportFatalException(e.Exception);
        e.SetObserved();
    }

    /// <summary>
    /// Sends an exception through the shared reporting service with a bounded timeout,
    /// so reporting can never hang shutdown of a terminating process.
    /// </summary>
    /// <param name="exception">The exception to report.</param>
    private static void ReportFatalException(Exception exception)
    {
        try
        {
            var reportingService = Container.Resolve<IExceptionReportingService>();

            var context = new ExceptionReportContext
            {
                ApplicationName = "Helium Streamer Launcher",
                ApplicationVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? "unknown",
                Environment = "Production",
                MachineName = Environment.MachineName,
            };

            // Two seconds bounds the send. A cancelled or failed send is swallowed by the catch
            // below.
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(2));
            reportingService.ReportExceptionAsync(exception, context, timeout.Token).GetAwaiter().GetResult();
        }
        catch
        {
            // never let reporting crash the app — this also runs while it is terminating
        }
    }
}
