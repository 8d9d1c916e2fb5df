/*
 * Plain code-behind whose constructor only loads the XAML-defined layout.
 */
using System.Windows.Controls;

namespace Helium.App.UserControls.Insights;

public partial class ArtistDetailKpiControl : UserControl
{
    public ArtistDetailKpiControl()
    {
        InitializeComponent();
    }
}
