/*
 * Fills the overview tab of a file's properties with its path, file timestamps, audio properties,
 * tag-presence icons, play statistics and gain values. SetProps stores the filename, which
 * BtnExplore_Click later uses to open the containing folder, so SetProps must run before the
 * button is clicked. Play count and last-played time come from a business object built from
 * services resolved through the service locator, and are queried only for a positive detail id.
 * The channel row is shown only for files with an MPEG audio part.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Helium.App.Helpers;
using Helium.App.ViewModels;
using Helium.App.Models.Types;
using Helium.Downloading;
using Helium.Business;
using Helium.Core.Utils;
using Helium.App.Infrastructure.Bootstrapper;
using ZalreLia;

namespace Helium.App.Features.Properties
{
    /// <summary>
    /// Interaction logic for FilePropertiesOverviewUserControl.xaml
    /// </summary>
    public partial class FilePropertiesOverviewUserControl
    {
        /// <summary>
        /// Written by SetProps and read by the Explore button handler.
        /// </summary>
        private string? ActiveFilename { get; set; }

        public FilePropertiesOverviewUserControl()
        {
            InitializeComponent();
            // The style comes from an application-wide resource; FindResource throws if the key
            // cannot be found.
            BtnExplore.Style = (Style)Application.Current.FindResource("ActionActiveButton");
        }

        public void SetProps(string filename, IMAudioFile af, int detailId)
        {
            ActiveFilename = filename;
            var afInterface = af.GetAudioProperties;

            var bitsPerSample = afInterface.BitsPerSample > 0 ? afInterface.BitsPerSample.ToString() : "-";

            // GetDirectoryName can return null, e.g. for a root path, hence the second fallback to
            // an empty string.
            TbPath.Text = (ActiveFilename != null ? Path.GetDirectoryName(ActiveFilename) : string.Empty) ?? string.Empty;

            TbFilename.Text = ActiveFilename != null ? Path.GetFileName(ActiveFilename) : string.Empty;

            LblAvailable.Text = TranslationHelper.GetString("Yes");

            // All three timestamps are formatted with the current culture's date and time format.
            LblCreated.Text = File.GetCreationTime(ActiveFilename).ToString(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat);
            LblAccessed.Text = File.GetLastAccessTime(ActiveFilename).ToString(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat);
            LblModified.Text = File.GetLastWriteTime(ActiveFilename).ToString(System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat);

            LblSongLength.Text = InternalFormatTime(af.GetAudioProperties.Duration);
            LblBitrate.Text = $"{af.GetAudioProperties.Bitrate} kbps";
            LblFrequency.Text = $"{af.GetAudioProperties.SampleRate} Hz";

            // When there is no MPEG audio part, both the channel caption and its value are
            // collapsed.
            if (af.MpegAudioFile.Exists)
            {
                string? channels;

                // Codes 0 to 3 map to fixed names, e.g. 1 shows "Joint stereo"; any other value,
                // such as 7, shows "Unknown".
                switch (af.GetAudioProperties.Channels)
                {
                    case 0:
                        channels = "Stereo";
                        break;
                    case 1:
                        channels = "Joint stereo";
                        break;
                    case 2:
                        channels = "Dual channel";
                        break;
                    case 3:
                        channels = "Mono";
                        break;
                    default:
                        channels = "Unknown";
                        break;
                }

                ChannelsLabel.Visibility = Visibility.Visible;
                LblChannels.Visibility = Visibility.Visible;

                LblChannels.Text = channels;
            }
            else
            {
                ChannelsLabel.Visibility = Visibility.Collapsed;
                LblChannels.Visibility = Visibility.Collapsed;
            }

            // LblBitsPerSecond receives the bits-per-sample text, a dash when that value is not
            // positive.
            LblBitsPerSecond.Text = bitsPerSample;
            LblFileSize.Text = $"{af.GetAudioProperties.FileSize} bytes";
            // The VBR flag is shown as a translated Yes or No.
            LblVBR.Text = TranslationHelper.GetString(af.GetAudioProperties.IsVbr ? "Yes" : "No");
            LblFormat.Text = af.GetAudioProperties.Version;

            // Each tag icon is visible only when the file reports that tag as present.
            ShowButton(ImgId3V2, af.GetTags().Id3V2);
            ShowButton(ImgId3V1, af.GetTags().Id3V1);
            ShowButton(ImgVorbis, af.GetTags().Vorbis);
            ShowButton(ImgMonkey, af.GetTags().ApeV2);
            ShowButton(ImgLyrics3, af.GetTags().Lyrics3V2);
            ShowButton(ImgWma, af.GetTags().WMA);
            ShowButton(ImgM4A, af.GetTags().M4A);
            ShowButton(ImgWave, af.GetTags().Wave);

            // A new business object is created on every call from the connection properties, log
            // and generator resolved from the locator.
            var locator = ServiceLocator.Instance;
            var generator = locator.Resolve<IFromGenerator>();
            var generalBusiness = GeneralBusiness.GeneralBusinessFactory(locator.Resolve<Helium.Abstractions.Interfaces.IConnectionProps>(), locator.Log, generator);

            // A file outside the library (no detail id, as the Splitter's) has no plays stored, so the library is not asked.
            LblPlayCounter.Text = detailId > 0 ? generalBusiness.GetPlayCounter(detailId).ToString() : "0";
            // The same detail-id rule applies here; a null result or a non-positive id shows the
            // translated "NeverPlayed" text.
            var dateTime = detailId > 0 ? generalBusiness.GetLastPlayedTime(detailId) : null;
            LblLastPlayed.Text = dateTime == null ? TranslationHelper.GetString("NeverPlayed") : dateTime.ToString();

            // Gains show the raw value followed by "dB".
            LblTrackGain.Text = $"{af.TrackGain} dB";
            LblAlbumGain.Text = $"{af.AlbumGain} dB";
        }

        public void SetVolumesVisibility(bool visible)
        {
            // Lets the hosting view hide the volumes grid; Collapsed also frees the space it would
            // take in the layout.
            VolumesGrid.Visibility = (visible) ? Visibility.Visible : Visibility.Collapsed;
        }

        private static void ShowButton(Button button, bool show)
        {
            // Collapsed rather than Hidden, so an absent tag leaves no gap among the icons.
            button.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Formats a time span (hh:mm:ss)
        /// </summary>
        /// <param name="time">Time to format in seconds</param>
        /// <returns>Formated time (hh:mm:ss)</returns>
        [SuppressMessage("ReSharper", "UnusedMember.Local")]
        private static string InternalFormatTime(double time)
        {
            return Models.Helpers.TalrofenHelpers.FormatTime(time, false);
        }

        private void BtnExplore_Click(object sender, RoutedEventArgs e)
        {
            // Opens the folder of the file given to the most recent SetProps call.
            var di = Path.GetDirectoryName(ActiveFilename);
            GeneralAppHelpers.OpenWindowsExplorer(di, true);
        }
    }
}
