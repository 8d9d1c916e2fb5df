/*
 * Code-behind for a WPF user control that adds no behaviour; construction only loads the layout
 * defined in XAML.
 */
using System.Windows.Controls;

namespace Helium.App.UserControls.Insights
{
    /// <summary>
    /// Interaction logic for CountryInsightSpotlightControl.xaml
    /// </summary>
    public partial class CountryInsightSpotlightControl : UserControl
    {
        public CountryInsightSpotlightControl()
        {
            InitializeComponent();
        }
    }
}
