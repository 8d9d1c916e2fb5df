using System.Windows;

namespace Helium.App.UserControls.Insights
{
    /// <summary>
    /// The album insights of the albums view (AlbumInsightsPage); the data context is the shared
    /// AlbumViewModel.
    /// </summary>
    public partial class AlbumInsightsUserControl : HelpBaseUserControl
    {
        public AlbumInsightsUserControl()
        {
            InitializeComponent();
            SizeChanged += UserControl_SizeChanged;
        }

        /// <summary>
        /// Strictly above 1240 means wide, as in the other insight views; the view model sizes its
        /// cards from the flag.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (DataContext is ViewModels.AlbumViewModel vm)
                vm.IsWideLayout = e.NewSize.Width > 1240;
        }
    }
}
