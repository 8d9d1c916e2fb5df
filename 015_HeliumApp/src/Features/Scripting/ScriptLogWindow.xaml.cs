/*
 * Code-behind for the script log window. Each ShowScriptLog call opens a new modeless window owned
 * by the main window and bound to the view model resolved from the service locator. The window
 * restores its size and position on Loaded and saves them on PreviewClosed, keyed by the short
 * class name.
 */
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Telerik.Windows.Controls;

namespace Helium.App.Features.Scripting
{
    public partial class ScriptLogWindow
    {
        public static void ShowScriptLog()
        {
            var window = new ScriptLogWindow();
            window.Show();
        }

        public ScriptLogWindow()
        {
            InitializeComponent();
            Owner = System.Windows.Application.Current.MainWindow;
            DataContext = ServiceLocator.Instance.Resolve<IScriptLogViewModel>();
            Loaded += ScriptLogWindow_Loaded;
            PreviewClosed += ScriptLogWindow_PreviewClosed;
        }

        private void ScriptLogWindow_PreviewClosed(object? sender, WindowPreviewClosedEventArgs e)
        {
            GeneralAppHelpers.SaveWindowState(this, GetType().Name);
        }

        private void ScriptLogWindow_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            GeneralAppHelpers.RestoreWindowState (this,  GetType().Name);
        }
    }
}
