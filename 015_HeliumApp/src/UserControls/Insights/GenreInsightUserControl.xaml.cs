/*
 * Sets the bound GenrePageVm's IsGenreInsightWideLayout flag from RootControl's width, true only
 * above 1240 units. The same check runs on resize, on load and when the control becomes visible.
 */
using Helium.App.UserControls;
using System.Windows;
using System.Windows.Controls;

namespace Helium.App.UserControls.Insights
{
    /// <summary>
    /// Interaction logic for GenreInsightUserControl.xaml
    /// </summary>
    public partial class GenreInsightUserControl : HelpBaseUserControl
    {
        public GenreInsightUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads RootControl's ActualWidth rather than the event's NewSize, so all three triggers
        /// share one measurement.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e) => EnsureResizeControl();

        private void EnsureResizeControl()
        {
            // A DataContext of any other type, or null, leaves the flag untouched; 1300 gives
            // true, 1240 gives false.
            if (DataContext is ViewModels.GenrePageVm vm)
                vm.IsGenreInsightWideLayout = this.RootControl.ActualWidth > 1240;
        }
        private void ControlLoaded(object sender, RoutedEventArgs e)
        {
            EnsureResizeControl();
        }
        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is bool val && val)
                EnsureResizeControl();
        }
    }
}
