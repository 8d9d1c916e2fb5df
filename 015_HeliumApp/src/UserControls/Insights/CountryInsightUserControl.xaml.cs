/*
 * Keeps the bound CountryInsightVm's IsWideLayout flag in step with the control's width, true only
 * above 1240 units. Size changes use the width reported by the event, while loading and becoming
 * visible re-read RootControl's ActualWidth.
 */
using Helium.App.UserControls;
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.UserControls.Insights
{
    /// <summary>
    /// Interaction logic for CountryInsightUserControl.xaml
    /// </summary>
    public partial class CountryInsightUserControl : HelpBaseUserControl
    {
        public CountryInsightUserControl()
        {
            InitializeComponent();
        }
        
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Ignored when DataContext is not a CountryInsightVm, such as null before binding. A
            // width of 1241 sets true; exactly 1240 sets false.
            if (DataContext is ViewModels.CountryInsightVm vm)
                vm.IsWideLayout = e.NewSize.Width > 1240;
        }

        private void EnsureResizeControl()
        {
            if (DataContext is ViewModels.CountryInsightVm vm)
                vm.IsWideLayout = this.RootControl.ActualWidth > 1240;
        }
        private void ControlLoaded(object sender, RoutedEventArgs e)
        {
            EnsureResizeControl();
        }

        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a new value of true re-checks; hiding leaves the flag as it was.
            if (e.NewValue is bool val && val)
                EnsureResizeControl();
        }
    }
}
