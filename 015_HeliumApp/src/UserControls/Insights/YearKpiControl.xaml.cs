/*
 * Code-behind whose constructor only loads the control's XAML-defined content.
 */
using System.Windows.Controls;
using Helium.App.ViewModels;

namespace Helium.App.UserControls.Insights;

public partial class YearKpiControl : UserControl
{
    public YearKpiControl() { InitializeComponent(); }
}
