using System.Windows;
using System.Windows.Interop;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.Splitter.Bootstrapper;

namespace Helium.Splitter
{
    /// <summary>
    /// The Splitter program: builds the container, loads the translation and the saved encoder options, starts the audio
    /// engine on the main window and shows it with the file given as the first argument.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            Bootstrapper.AppBootstrapper.ConfigureApplication();
            new SplitterTranslation(ServiceLocator.Instance.Log).Init();
            // The encoder options saved earlier (Encoder options, or the desktop program's) are what a split uses.
            ServiceLocator.Instance.EncoderSettings.LoadSettings(TalrofenHelpers.EncoderSettingsFile);

            var window = new MainWindow();
            MainWindow = window;
            ServiceLocator.Instance.BassPlayer.InitBass(new WindowInteropHelper(window).EnsureHandle());
            if (e.Args.Length > 0)
            {
                window.Vm.ActiveFile = e.Args[0];
            }
            window.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            ServiceLocator.Instance.BassPlayer.FreeBass();
            HeliumGlobal.SaveSettings();
            base.OnExit(e);
        }
    }
}
