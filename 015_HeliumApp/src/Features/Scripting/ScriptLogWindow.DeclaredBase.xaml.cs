/*
 * Shows the script log in a window owned by the main window, with the log view model from the
 * service locator as its data context. The window's placement is restored on load and saved before
 * closing, keyed by the class's short type name. Each ShowScriptLog call opens a new non-modal
 * instance.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.UserControls;
using Telerik.Windows.Controls;

namespace Helium.App.Features.Scripting;

public partial class ScriptLogWindow : ImBaseWindow
{
    public ScriptLogWindow()
    {
        InitializeComponent();

        // Set the owner of the window
        Owner = Application.Current.MainWindow;

        DataContext = ServiceLocator.Instance.Resolve<IScriptLogViewModel>();
        Loaded += ScriptLogWindow_Loaded;
        PreviewClosed += ScriptLogWindow_PreviewClosed;
    }

    private void ScriptLogWindow_PreviewClosed(object? sender, WindowPreviewClosedEventArgs e)
    {
        GeneralAppHelpers.SaveWindowState(this, GetType().Name);
    }

    private void ScriptLogWindow_Loaded(object sender, RoutedEventArgs e)
    {
        GeneralAppHelpers.RestoreWindowState(this, GetType().Name);
    }

    public static void ShowScriptLog()
    {
        ScriptLogWindow w = new ScriptLogWindow();
        w.Show();
    }
}
