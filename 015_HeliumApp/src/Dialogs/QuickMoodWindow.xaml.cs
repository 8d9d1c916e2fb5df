/*
 * Builds a WPF window on ImBaseWindow; its constructor loads the XAML-defined content.
 */
using System.Windows;
using Helium.App.UserControls;

namespace Helium.App.Dialogs;

public partial class QuickMoodWindow : ImBaseWindow
{
    public QuickMoodWindow()
    {
        InitializeComponent();
    }
}
