/*
 * A statistics view whose code only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.UserControls.Statistics;

public partial class ListeningHabitsUserControl : UserControl
{
    public ListeningHabitsUserControl()
    {
        InitializeComponent();
    }
}
