/*
 * Keeps the view model's IsWideLayout flag true only while the control is wider than 1240 units,
 * updating it on resize and whenever the control becomes visible.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.App.ViewModels;
using Telerik.Windows.Controls;
using Helium.App;

namespace Helium.App.UserControls.Insights
{
    public partial class CountryInsightsUserControl : HelpBaseUserControl
    {
        public CountryInsightsUserControl()
        {
            this.InitializeComponent();
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Late binding accepts any DataContext type; one lacking a settable IsWideLayout
            // throws, and the empty catch ignores it.
            dynamic vm = this.DataContext;
            if (vm == null)
            {
                return;
            }

            try
            {
                vm.IsWideLayout = e.NewSize.Width > 1240;
            }
            catch
            {
            }
        }

        private void EnsureResizeControl()
        {
            // Unlike the resize handler, only a CountryInsightsVm is updated here; a width of
            // exactly 1240 counts as narrow.
            if (this.DataContext is CountryInsightsVm vm)
            {
                vm.IsWideLayout = this.RootControl.ActualWidth > 1240;
            }
        }

        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool b && b)
            {
                this.EnsureResizeControl();
            }
        }
    }
}
