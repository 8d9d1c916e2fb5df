/*
 * Code-behind for a WPF user control without extra logic; the constructor just loads the
 * XAML-defined layout.
 */
using System.Windows.Controls;

namespace Helium.App.UserControls.Insights
{
    /// <summary>
    /// Interaction logic for GenreInsightKpiControl.xaml
    /// </summary>
    public partial class GenreInsightKpiControl : UserControl
    {
        public GenreInsightKpiControl()
        {
            InitializeComponent();
        }
    }
}
