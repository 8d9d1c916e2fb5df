using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.UserControls;

namespace Helium.App.Dialogs
{
    /// <summary>
    /// The manual BPM dialog of the advanced tag editor: plays the library track DatabaseId names in the main player
    /// while the user taps the beat; CurrentBpm is the tempo of the taps (beats per minute over the taps since the
    /// last pause of more than two seconds).
    /// </summary>
    public partial class BpmCalculator : ImBaseWindow
    {
        private const long ResetAfterMilliseconds = 2000;
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private readonly List<long> _taps = new List<long>();
        private bool _isPlaying;

        public BpmCalculator()
        {
            InitializeComponent();
            Owner = (ContentControl)Application.Current.MainWindow;
        }

        /// <summary>The library id of the track to play while tapping.</summary>
        public int DatabaseId { get; set; }

        public double CurrentBpm { get; private set; }

        private void BpmCalculator_OnLoaded(object sender, RoutedEventArgs e)
        {
            Header = TranslationHelper.GetString("ManualBpm", StringCasing.Normal);
        }

        private void PlayButton_OnClick(object sender, RoutedEventArgs e)
        {
            var track = ServiceLocator.Instance.TrackViewBusiness.GetTrackById(DatabaseId);
            if (track == null)
                return;
            GeneralAppHelpers.PlayFileInMainPlayer(track.FullFilename);
            _isPlaying = true;
        }

        private void StopButton_OnClick(object sender, RoutedEventArgs e)
        {
            GeneralAppHelpers.StopFileInMainPlayer();
            _isPlaying = false;
        }

        /// <summary>
        /// Each tap adds a beat; two taps or more give the tempo: four taps 1.5 seconds apart in all give 120.
        /// </summary>
        private void TapButton_OnClick(object sender, RoutedEventArgs e)
        {
            var now = _clock.ElapsedMilliseconds;
            if (_taps.Count > 0 && now - _taps[_taps.Count - 1] > ResetAfterMilliseconds)
                _taps.Clear();
            _taps.Add(now);
            if (_taps.Count < 2)
                return;
            CurrentBpm = 60000.0 * (_taps.Count - 1) / (_taps[_taps.Count - 1] - _taps[0]);
            BpmTextBlock.Text = CurrentBpm.ToString("0.0", CultureInfo.CurrentCulture);
        }

        private void ResetButton_OnClick(object sender, RoutedEventArgs e)
        {
            _taps.Clear();
            CurrentBpm = 0;
            BpmTextBlock.Text = "0";
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        /// <summary>The track started here stops with the dialog.</summary>
        private void BpmCalculator_OnClosed(object sender, Telerik.Windows.Controls.WindowClosedEventArgs e)
        {
            if (_isPlaying)
                GeneralAppHelpers.StopFileInMainPlayer();
        }
    }
}
