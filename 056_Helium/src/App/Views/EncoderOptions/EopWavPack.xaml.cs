/*
 * Encoder settings page for WavPack. Populate copies the stored quality and normalization choices
 * onto the checkboxes and radio buttons, and SaveSettings writes them back. The two normalization
 * radio buttons share one stored flag: track mode is stored, and album mode is its inverse. Both
 * buttons are enabled only while normalization is checked, and sync mode hides all the
 * normalization controls.
 */
using System.Windows;
using System.Windows.Controls;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Types;

namespace Helium.App.Views.EncoderOptions
{
    public partial class EopWavPack : Page, IEncoderSettingsPage
    {
        private readonly Abstractions.Interfaces.IEncoderSettings _encoderSettings;

        public EopWavPack()
        {
            InitializeComponent();
            _encoderSettings = ServiceLocator.Instance.EncoderSettings;
        }

        public void Populate(bool syncMode)
        {
            HighQuality.IsChecked = _encoderSettings.WavPackHighQuality;
            FastMode.IsChecked = _encoderSettings.WavPackFastMode;
            Normalization.IsChecked = _encoderSettings.WavPackUseNormalize;
            TrackNormalization.IsChecked = _encoderSettings.WavPackTrackNormalization;
            // Album normalization has no flag of its own; it is shown as the opposite of track
            // normalization, so saving the track button alone keeps both.
            AlbumNormalization.IsChecked = !_encoderSettings.WavPackTrackNormalization;

            UpdateUi();

            if (syncMode)
            {
                // Hidden controls keep the values loaded above, so SaveSettings writes the stored
                // normalization settings back unchanged.
                Normalization.Visibility = Visibility.Collapsed;
                TrackNormalization.Visibility = Visibility.Collapsed;
                AlbumNormalization.Visibility = Visibility.Collapsed;
            }
        }

        public void SaveSettings()
        {
            _encoderSettings.WavPackHighQuality = HighQuality.IsChecked ?? false;
            _encoderSettings.WavPackFastMode = FastMode.IsChecked ?? false;
            _encoderSettings.WavPackUseNormalize = Normalization.IsChecked ?? false;
            _encoderSettings.WavPackTrackNormalization = TrackNormalization.IsChecked ?? false;
        }

        private void UpdateUi()
        {
            TrackNormalization.IsEnabled = Normalization.IsChecked ?? false;
            AlbumNormalization.IsEnabled = Normalization.IsChecked ?? false;
        }

        private void Normalization_OnChecked(object sender, RoutedEventArgs e)
        {
            UpdateUi();
        }
    }
}
