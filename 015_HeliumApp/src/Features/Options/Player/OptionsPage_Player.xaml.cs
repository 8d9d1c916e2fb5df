/*
 * Player options page that loads playback settings into its controls and writes them back. Values
 * come from the HeliumGlobal singleton and from an ICommonSettings resolved through the
 * ServiceLocator. Populate first fills the DirectSound device list from BASS and chooses the
 * selected device, then sets the replay gain, crossfade, smart play, analysis and lyrics controls.
 * SaveSettings reads every control back, turning nullable control values into plain values through
 * SafeGetBool and SafeGetInt. UpdateCrossfade and the crossfade value handler keep the crossfade
 * controls consistent while the user edits them.
 */
namespace Helium.App.Features.Options.Player
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using Helium.App.Infrastructure.Bootstrapper;
    using Helium.App.Infrastructure.Interfaces;
    using Helium.App.Models;
    using Un4seen.Bass;

    public partial class OptionsPlayerPage : Page, IOptionsPage
    {
        public string SearchContents { get; set; }

        /// <summary>
        /// Backing list for the device combo box. A position in this list is the same as the combo
        /// box index, and that index, not the BASS device number, is what gets saved.
        /// </summary>
        private readonly List<DeviceHelper> _dSoundDevices = new();

        public OptionsPlayerPage()
        {
            this.InitializeComponent();
            this.LyricsPanel.Visibility = Visibility.Visible;
        }

        private void PopulateDirectSound()
        {
            var info = new BASS_DEVICEINFO();
            var defaultDevice = -1;

            // The same info object is refilled on each pass. The loop ends at the first index for
            // which BASS_GetDeviceInfo returns false.
            for (var i = 0; Bass.BASS_GetDeviceInfo(i, info); i++)
            {
                // Disabled devices are skipped, so list positions can fall behind BASS device
                // numbers. For example, if device 1 is disabled, BASS device 2 ends up at list
                // position 1.
                if (!info.IsEnabled)
                {
                    continue;
                }

                // Only a default device whose id is null is marked IsDefault. Its list position is
                // kept in defaultDevice, which stays -1 if no such device is found.
                if (info.IsDefault && info.id is null)
                {
                    this._dSoundDevices.Add(new DeviceHelper
                    {
                        DeviceId = i,
                        DeviceName = info.name,
                        IsDefault = true
                    });

                    defaultDevice = this._dSoundDevices.Count - 1;
                    continue;

                }

                this._dSoundDevices.Add(new DeviceHelper
                {
                    DeviceId = i,
                    DeviceName = info.name
                });
            }

            this.DsoundDevicesComboBox.ItemsSource = this._dSoundDevices;

            if (HeliumGlobal.Instance.DirectSoundDeviceSet)
            {
                // A stored -1 means the default entry was chosen, so it maps to that entry's
                // current position. Any other value is used directly as a combo box index.
                this.DsoundDevicesComboBox.SelectedIndex = HeliumGlobal.Instance.DirectSoundDevice == -1 ?
                    defaultDevice :
                    HeliumGlobal.Instance.DirectSoundDevice;
            }
            else
            {
                // With no saved choice the default entry is selected. If there is none, -1 leaves
                // the combo box with no selection.
                this.DsoundDevicesComboBox.SelectedIndex = defaultDevice;
            }

            var driverInfo = new BASS_INFO();
            Bass.BASS_GetInfo(driverInfo);
            // The driver's minimum buffer becomes the lower bound of the buffer control. The upper
            // bound is fixed at 5000.
            this.DSoundBufferUpDown.Minimum = driverInfo.minbuf;
            this.DSoundBufferUpDown.Maximum = 5000;
            this.DSoundBufferUpDown.Value = HeliumGlobal.Instance.DirectSoundBuffer;

            var updateTime = Bass.BASS_GetConfig(BASSConfig.BASS_CONFIG_UPDATEPERIOD);
            // Recommended size is the minimum buffer plus the BASS update period plus 50. For
            // example, minbuf 30 and update period 10 give 90, shown as "90-190 ms".
            var recSize = driverInfo.minbuf + updateTime + 50;

            this.PlayerInfoTb.Text = $"Recommended buffer size is between: {recSize}-{recSize + 100} ms";
        }

        public void Populate()
        {
            this.PopulateDirectSound();

            // A mode outside these three cases leaves all three radio buttons as they were.
            switch (HeliumGlobal.Instance.ReplayGainMode)
            {
                case ReplayGainModes.None:

                    this.RbDoNotUseRg.IsChecked = true;
                    break;

                case ReplayGainModes.AlbumGain:

                    this.RbUseAlbumGain.IsChecked = true;
                    break;

                case ReplayGainModes.TrackGain:

                    this.RbUseTrackGain.IsChecked = true;
                    break;
            }

            this.UseRgWhenEqIsActive.IsChecked = HeliumGlobal.Instance.UseRgWhenEqIsActive;

            this.StopWhenTrackIsFinishedCheckbox.IsChecked = HeliumGlobal.Instance.StopWhenATrackHasEnded;

            this.PlaybackUpdateIntervalUpDown.Value = HeliumGlobal.Instance.PlayCounterUpdateInterval;

            this.CrossfadeCheckbox.IsChecked = HeliumGlobal.Instance.UseCrossfade;
            this.CrossfadeUpDown.Value = HeliumGlobal.Instance.CrossfadeLength;
            this.CrossfadeStartUpDown.Value = HeliumGlobal.Instance.StartCrossfadeWhenXSecondsRemains;

            // Runs after the crossfade checkbox is set, so the enabled state of the related
            // controls matches the loaded value.
            this.UpdateCrossfade();

            this.SmartPlayStartUpDown.Value = HeliumGlobal.Instance.SmartPlayStartOffset;
            this.SmartPlayBreakUpDown.Value = HeliumGlobal.Instance.SmartPlayBreakOffset;
            this.SmartPlayOuttroUpDown.Value = HeliumGlobal.Instance.SmartPlayOuttroOffset;

            var commonSettings = ServiceLocator.Instance.Resolve<ICommonSettings>();

            this.CalcBpmCheckbox.IsChecked = commonSettings.CalcBpmOnPlay;
            this.CalcTemperatureCheckbox.IsChecked = commonSettings.CalcTemperatureOnPlay;
            this.CalcKeyCheckbox.IsChecked = commonSettings.CalcKeyOnPlay;
            this.AutoAudioAnalysisCheckbox.IsChecked = commonSettings.AutoAudioAnalysis;

            this.AutoDownloadLyricsCheckbox.IsChecked = HeliumGlobal.Instance.AutoDownloadLyrics;
            this.AutoSaveLyricsCheckbox.IsChecked = HeliumGlobal.Instance.ApplyDownloadedLyricsToTags;
            this.UseExactMatching.IsChecked = HeliumGlobal.Instance.DownloadLyricsExactMatching;
        }

        private static bool SafeGetBool(bool? data)
        {
            // An unset (null) checkbox state counts as false.
            return data.HasValue && data.Value;
        }

        private static int SafeGetInt(double? data)
        {
            // A null value gives 0. Otherwise the fractional part is dropped, so 12.7 gives 12.
            return data.HasValue ? (int)data.Value : 0;
        }

        public void SaveSettings()
        {
            HeliumGlobal.Instance.AutoDownloadLyrics = SafeGetBool(this.AutoDownloadLyricsCheckbox.IsChecked);
            HeliumGlobal.Instance.ApplyDownloadedLyricsToTags = SafeGetBool(this.AutoSaveLyricsCheckbox.IsChecked);
            HeliumGlobal.Instance.DownloadLyricsExactMatching = SafeGetBool(this.UseExactMatching.IsChecked);
            HeliumGlobal.Instance.DirectSoundBuffer = SafeGetInt(this.DSoundBufferUpDown.Value);

            var selectedDevice = (DeviceHelper)this.DsoundDevicesComboBox.SelectedItem;
            // The default entry is saved as -1, so on the next Populate it follows the default
            // device wherever it appears in the list. Any other choice is saved as its combo
            // index. With nothing selected, SelectedIndex is -1, which also loads back as the
            // default entry.
            HeliumGlobal.Instance.DirectSoundDevice = selectedDevice is not null && selectedDevice.IsDefault ?
                -1 :
                this.DsoundDevicesComboBox.SelectedIndex;

            // Once set, this makes Populate use the stored device instead of always falling back
            // to the default.
            HeliumGlobal.Instance.DirectSoundDeviceSet = true;
            HeliumGlobal.Instance.PlayCounterUpdateInterval = SafeGetInt(this.PlaybackUpdateIntervalUpDown.Value);

            // If no radio button is checked, ReplayGainMode keeps its previous value.
            if (this.RbDoNotUseRg.IsChecked.GetValueOrDefault())
            {
                HeliumGlobal.Instance.ReplayGainMode = ReplayGainModes.None;
            }
            else if (this.RbUseAlbumGain.IsChecked.GetValueOrDefault())
            {
                HeliumGlobal.Instance.ReplayGainMode = ReplayGainModes.AlbumGain;
            }
            else if (this.RbUseTrackGain.IsChecked.GetValueOrDefault())
            {
                HeliumGlobal.Instance.ReplayGainMode = ReplayGainModes.TrackGain;
            }

            HeliumGlobal.Instance.UseRgWhenEqIsActive = this.UseRgWhenEqIsActive.IsChecked.GetValueOrDefault();
            HeliumGlobal.Instance.StopWhenATrackHasEnded = SafeGetBool(this.StopWhenTrackIsFinishedCheckbox.IsChecked);

            HeliumGlobal.Instance.UseCrossfade = SafeGetBool(this.CrossfadeCheckbox.IsChecked);
            HeliumGlobal.Instance.CrossfadeLength = SafeGetInt(this.CrossfadeUpDown.Value);
            HeliumGlobal.Instance.StartCrossfadeWhenXSecondsRemains = SafeGetInt(this.CrossfadeStartUpDown.Value);

            HeliumGlobal.Instance.SmartPlayStartOffset = SafeGetInt(this.SmartPlayStartUpDown.Value);
            HeliumGlobal.Instance.SmartPlayBreakOffset = SafeGetInt(this.SmartPlayBreakUpDown.Value);
            HeliumGlobal.Instance.SmartPlayOuttroOffset = SafeGetInt(this.SmartPlayOuttroUpDown.Value);

            var commonSettings = ServiceLocator.Instance.Resolve<ICommonSettings>();
            // Each analysis flag is written to the common settings and also passed to the matching
            // HeliumGlobal setter.
            commonSettings.CalcBpmOnPlay = SafeGetBool(this.CalcBpmCheckbox.IsChecked);
            HeliumGlobal.Instance.SetAutoCalculateBpmOnPlay(commonSettings.CalcBpmOnPlay);
            commonSettings.CalcTemperatureOnPlay = SafeGetBool(this.CalcTemperatureCheckbox.IsChecked);
            HeliumGlobal.Instance.SetCalculateTemperatureOnPlay(commonSettings.CalcTemperatureOnPlay);
            commonSettings.CalcKeyOnPlay = SafeGetBool(this.CalcKeyCheckbox.IsChecked);
            HeliumGlobal.Instance.SetCalculateKeyOnPlay(commonSettings.CalcKeyOnPlay);
            commonSettings.AutoAudioAnalysis = SafeGetBool(this.AutoAudioAnalysisCheckbox.IsChecked);
            HeliumGlobal.Instance.SetAutoAudioAnalysis(commonSettings.AutoAudioAnalysis);
        }

        private void UpdateCrossfade()
        {
            // All six crossfade controls follow the checkbox, so they are disabled whenever it is
            // unchecked or null.
            this.CrossfadeBlock.IsEnabled = SafeGetBool(this.CrossfadeCheckbox.IsChecked);
            this.CrossfadeLabel.IsEnabled = SafeGetBool(this.CrossfadeCheckbox.IsChecked);
            this.CrossfadeUpDown.IsEnabled = SafeGetBool(this.CrossfadeCheckbox.IsChecked);
            this.CrossfadePosBlock.IsEnabled = SafeGetBool(this.CrossfadeCheckbox.IsChecked);
            this.CrossfadeStartLabel.IsEnabled = SafeGetBool(this.CrossfadeCheckbox.IsChecked);
            this.CrossfadeStartUpDown.IsEnabled = SafeGetBool(this.CrossfadeCheckbox.IsChecked);
        }

        private void CrossfadeCheckbox_OnChecked(object sender, RoutedEventArgs e)
        {
            this.UpdateCrossfade();
        }

        private void CrossfadeUpDown_OnValueChanged(object sender, Telerik.Windows.Controls.RadRangeBaseValueChangedEventArgs e)
        {
            // Guards against the handler running before both named controls are assigned, such as
            // while the page is still being built.
            if (this.CrossfadeStartUpDown is null || this.CrossfadeUpDown is null)
            {
                return;
            }

            // Keeps the crossfade length from going above the start value. For example, start 5
            // and length 8 set the length to 5, while start 8 and length 5 leave it unchanged.
            if (this.CrossfadeStartUpDown.Value < this.CrossfadeUpDown.Value &&
                this.CrossfadeStartUpDown.Value.HasValue && this.CrossfadeUpDown.Value.HasValue)
            {
                this.CrossfadeUpDown.Value = this.CrossfadeStartUpDown.Value;
            }
        }

        private void SpStartUpDown_OnValueChanged(object sender, Telerik.Windows.Controls.RadRangeBaseValueChangedEventArgs e)
        {

        }

        /// <summary>
        /// Item type bound to the device combo box. DeviceId holds the BASS device number and
        /// IsDefault marks the system default entry that SaveSettings stores as -1.
        /// </summary>
        internal class DeviceHelper
        {
            public string DeviceName { get; set; } = null!;

            public int DeviceId { get; set; }

            public bool IsDefault { get; set; }
        }
    }
}
