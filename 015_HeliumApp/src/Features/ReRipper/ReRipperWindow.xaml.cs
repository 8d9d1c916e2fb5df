/*
 * Hosts the re-rip view and swaps between its main grid and progress grid as the view model
 * reports. After the view model's load completes, it attaches callbacks that move every update
 * onto the UI thread, because progress and completion are raised from the ripping thread.
 */
using Helium.App.Helpers;
using Helium.App.Helpers.View;

namespace Helium.App.Features.ReRipper
{
    public partial class ReRipperWindow : IViewModelAware<ReRipperViewModel>
    {
        public ReRipperWindow()
        {
            InitializeComponent();
        }

        private async void ReRipperWindow_OnLoaded(object sender, global::System.Windows.RoutedEventArgs e)
        {
            await ViewModel.OnLoaded();

            // The first update hides the main grid and shows the progress grid. The track ring
            // shows percent out of 100, and the total ring shows the track step out of the total
            // steps.
            ViewModel.UpdateProgressAction += () =>
            {
                GeneralAppHelpers.InvokeOnUiThread(() =>
                {
                    if (MainGrid.Visibility == global::System.Windows.Visibility.Visible)
                    {
                        MainGrid.Visibility = global::System.Windows.Visibility.Collapsed;
                        ProgressGrid.Visibility = global::System.Windows.Visibility.Visible;
                    }
                    ProgressRing.UpdateProgress(ViewModel.CurrentPercent, 100);

                    TotalProgressRing.UpdateProgress(ViewModel.CurrentProgressStep, ViewModel.TotalProgressSteps);
                    TotalMessageLabel.Text = $"Ripping track {ViewModel.CurrentProgressStep}/{ViewModel.TotalProgressSteps} ({ViewModel.CurrentPercent}%)";
                });
            };

            // Restores the main grid after a rip, whatever its outcome.
            ViewModel.RippingCompleteAction += () =>
            {
                GeneralAppHelpers.InvokeOnUiThread(() =>
                {
                    MainGrid.Visibility = global::System.Windows.Visibility.Visible;
                    ProgressGrid.Visibility = global::System.Windows.Visibility.Collapsed;
                });
            };
        }

        public ReRipperViewModel ViewModel { get; set; } = null!;

        /// <summary>
        /// Closes the window, which is all this button does.
        /// </summary>
        private void RadButton_Click(object sender, global::System.Windows.RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
