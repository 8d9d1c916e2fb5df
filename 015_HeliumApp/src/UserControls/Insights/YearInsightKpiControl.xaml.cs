/*
 * Code-behind for a WPF user control with no logic; construction only loads the layout from XAML.
 */
using System.Windows.Controls;

namespace Helium.App.UserControls.Insights
{
    /// <summary>
    /// Interaction logic for YearInsightKpiControl.xaml
    /// </summary>
    public partial class YearInsightKpiControl : UserControl
    {
        public YearInsightKpiControl()
        {
            InitializeComponent();
        }
    }
}
