/*
 * Code-behind for a WPF user control that holds no logic; its constructor only loads the XAML
 * layout.
 */
using System.Windows.Controls;

namespace Helium.App.UserControls.Insights
{
    /// <summary>
    /// Interaction logic for SpotlightCountryControl.xaml
    /// </summary>
    public partial class SpotlightCountryControl : UserControl
    {
        public SpotlightCountryControl()
        {
            InitializeComponent();
        }
    }
}
