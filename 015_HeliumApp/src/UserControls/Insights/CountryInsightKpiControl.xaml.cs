/*
 * Code-behind for a WPF user control with no logic of its own; the constructor only loads its XAML
 * layout.
 */
using System.Windows.Controls;

namespace Helium.App.UserControls.Insights
{
    /// <summary>
    /// Interaction logic for CountryInsightKpiControl.xaml
    /// </summary>
    public partial class CountryInsightKpiControl : UserControl
    {
        public CountryInsightKpiControl()
        {
            InitializeComponent();
        }
    }
}
