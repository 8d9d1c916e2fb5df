using System.Windows.Controls;

namespace Helium.App.UserControls.Insights
{
    /// <summary>
    /// Interaction logic for CountryKpiControl.xaml
    /// </summary>
    public partial class CountryKpiControl : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML; named elements are null before it runs.
        /// </summary>
        public CountryKpiControl()
        {
            InitializeComponent();
        }
    }
}
