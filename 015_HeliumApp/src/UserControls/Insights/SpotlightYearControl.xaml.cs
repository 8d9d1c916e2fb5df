/*
 * Code-behind for a WPF user control without behaviour; the constructor just loads the
 * XAML-defined layout.
 */
using System.Windows.Controls;

namespace Helium.App.UserControls.Insights
{
    /// <summary>
    /// Interaction logic for SpotlightYearControl.xaml
    /// </summary>
    public partial class SpotlightYearControl : UserControl
    {
        public SpotlightYearControl()
        {
            InitializeComponent();
        }
    }
}
