/*
 * Sets the bound LabelViewVm's IsWideLayout flag only when the control's size changes, never on
 * load or visibility.
 */
using Helium.App.UserControls;
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.UserControls.Insights
{
    /// <summary>
    /// Interaction logic for LabelInsightsUserControl.xaml
    /// </summary>
    public partial class LabelInsightsUserControl : HelpBaseUserControl
    {
        public LabelInsightsUserControl()
        {
            InitializeComponent();
        }
        
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Uses the event's new width: 1500 sets true, 1240 or less false; other DataContext
            // types are ignored.
            if (DataContext is ViewModels.LabelViewVm vm)
                vm.IsWideLayout = e.NewSize.Width > 1240;
        }
    }
}
