/*
 * Code-behind for a WPF user control with no logic; the constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace Helium.App.UserControls.Insights
{
    /// <summary>
    /// Interaction logic for SpotlightLabelControl.xaml
    /// </summary>
    public partial class SpotlightLabelControl : UserControl
    {
        public SpotlightLabelControl()
        {
            InitializeComponent();
        }
    }
}
