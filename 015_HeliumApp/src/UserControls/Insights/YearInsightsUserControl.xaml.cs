/*
 * On resize, sets the bound YearPageVm's IsWideLayout, a flag distinct from the one
 * YearInsightUserControl sets on the same view model type.
 */
using Helium.App.UserControls;
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.UserControls.Insights
{
    /// <summary>
    /// Interaction logic for YearInsightsUserControl.xaml
    /// </summary>
    public partial class YearInsightsUserControl : HelpBaseUserControl
    {
        public YearInsightsUserControl()
        {
            InitializeComponent();
        }
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Uses the event's new width; any other DataContext type is ignored.
            if (DataContext is ViewModels.YearPageVm vm)
                vm.IsWideLayout = e.NewSize.Width > 1240;
        }
    }
}
