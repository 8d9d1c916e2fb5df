/*
 * Base class that lets a user control answer the standard Help command. It opens a help page built
 * from its HelpUrl property. The command is enabled only while HelpUrl is non-empty.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.App.Helpers;

namespace Helium.App.UserControls;

/// <summary>
/// Base user control class that supports help files.
/// </summary>
public class HelpBaseUserControl : UserControl
{
    public static readonly DependencyProperty HelpUrlProperty = 
        DependencyProperty.Register("HelpUrl", typeof(string), typeof(HelpBaseUserControl));

    public string HelpUrl
    {
        get => (string)GetValue(HelpUrlProperty);
        set => SetValue(HelpUrlProperty, value);
    }

    public HelpBaseUserControl()
    {
        // The binding is added per instance in the constructor, so every derived control handles
        // Help routed to it from itself or its children.
        var helpCommand = new CommandBinding(ApplicationCommands.Help);
        helpCommand.CanExecute += CanHelpExecute;
        helpCommand.Executed += HelpExecuted;
        CommandBindings.Add(helpCommand);
    }
    
    private void CanHelpExecute(object sender, CanExecuteRoutedEventArgs e)
    {
        e.CanExecute = !string.IsNullOrEmpty(HelpUrl);
    }

    private void HelpExecuted(object sender, ExecutedRoutedEventArgs e)
    {
        if (!string.IsNullOrEmpty(HelpUrl))
        {
            // HelpUrl is appended to a fixed base address as-is, with no separator handling, so it
            // must be a relative path.
            GeneralAppHelpers.OpenUrl("https://support.example/" + HelpUrl);
        }
    }
}
