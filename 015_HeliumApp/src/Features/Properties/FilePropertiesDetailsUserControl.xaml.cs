/*
 * Builds a flat list of name/value rows describing an audio file and binds it to a list box.
 * SetProps first adds a block of audio properties, then a header row followed by that tag's frames
 * for each tag format the file reports as present. The formats are checked in a fixed order:
 * ID3v2, ID3v1, Vorbis, APEv2, Lyrics3v2, WMA, WAVE, M4A. Header rows carry an empty value and the
 * header flag, which the copy menu handler uses to skip them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalreLia;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Models;
using Telerik.Windows;
using Helium.App.Helpers;

namespace Helium.App.Features.Properties
{
    /// <summary>
    /// Interaction logic for FilePropertiesDetailsUserControl.xaml
    /// </summary>
    public partial class FilePropertiesDetailsUserControl
    {
        public FilePropertiesDetailsUserControl()
        {
            InitializeComponent();
        }

        public void SetProps(IMAudioFile af)
        {
            var afInterface = af.GetAudioProperties;

            // A bit depth of zero or less shows as a dash rather than a number, e.g. 16 shows "16"
            // and 0 shows "-".
            string bitsPerSample = afInterface.BitsPerSample > 0 ? afInterface.BitsPerSample.ToString() : "-";

            // The third constructor argument marks the row as a header (true) or a data row
            // (false); the first row heads the audio properties block.
            var frames = new List<PlainTagFrame>
            {
                new(TranslationHelper.GetString("AudioProperties"), string.Empty, true),
                new(TranslationHelper.GetString("FileType"), afInterface.Filetype, false),
                new(TranslationHelper.GetString("Profile"), afInterface.ProfileName, false),
                new(TranslationHelper.GetString("Version"), afInterface.Version, false),
                new(TranslationHelper.GetString("Bitrate"), $"{afInterface.Bitrate} kbps", false),
                new(TranslationHelper.GetString("BitsPerSample"), bitsPerSample, false),
                new(TranslationHelper.GetString("SongLength"), InternalFormatTime(afInterface.Duration), false),
                new(TranslationHelper.GetString("FileSize"), $"{afInterface.FileSize} bytes", false),
                new(TranslationHelper.GetString("FileTime"), DateTime.FromFileTime(afInterface.Filetime).ToString(System.Globalization.CultureInfo.CurrentCulture), false),
                new(TranslationHelper.GetString("VBR"), afInterface.IsVbr.ToString(), false),
                new(TranslationHelper.GetString("SampleRate"), $"{afInterface.SampleRate} Hz", false)
            };

            // Each format adds rows only when its flag is set, so a file with no tags shows just
            // the audio properties block.
            if (af.GetTags().Id3V2)
            {
                frames.Add(new PlainTagFrame("ID3 v2." + af.Id3V2Tag.Version, string.Empty, true));
                var idc = af.Id3V2Tag;
                frames.AddRange(idc.Frames);
            }

            if (af.GetTags().Id3V1)
            {
                frames.Add(new PlainTagFrame("ID3 v" + af.Id3V1Tag.Version, string.Empty, true));
                frames.AddRange(af.Id3V1Tag.Frames);
            }

            if (af.GetTags().Vorbis)
            {
                frames.Add(new PlainTagFrame("Vorbis", string.Empty, true));
                // When the Vorbis tag does not exist, the Ogg tag's frames are listed under the
                // same "Vorbis" header instead.
                ITagDictionary ov = af.VorbisTag.Exists ? af.VorbisTag : af.OggTag;
                frames.AddRange(ov.Frames);
            }

            if (af.GetTags().ApeV2)
            {
                frames.Add(new PlainTagFrame("Ape v2", string.Empty, true));
                frames.AddRange(af.APEv2Tag.Frames);
            }

            if (af.GetTags().Lyrics3V2)
            {
                frames.Add(new PlainTagFrame("Lyrics 3v2", string.Empty, true));
                frames.AddRange(af.Lyrics3Tag.Frames);
            }

            if (af.GetTags().WMA)
            {
                frames.Add(new PlainTagFrame("WMA", string.Empty, true));
                frames.AddRange(af.WmaTag.Frames);
            }

            if (af.GetTags().Wave)
            {
                frames.Add(new PlainTagFrame("WAVE", string.Empty, true));
                // WAVE frames drop the tag's own header rows and any frame keyed "data", compared
                // case-insensitively, so only the header added above appears for this block.
                var list = af.WaveTag.Frames.Where(x => !x.IsHeader && !x.Key.Equals("data", StringComparison.CurrentCultureIgnoreCase)).ToList();
                frames.AddRange(list);
            }

            if (af.GetTags().M4A)
            {
                frames.Add(new PlainTagFrame("M4A", string.Empty, true));
                frames.AddRange(af.M4ATag.Frames);
            }

            // Assigning a new list replaces all rows from any earlier call.
            AttributesListBox.ItemsSource = frames;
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

        private void RadMenuItem_OnClick(object? sender, RadRoutedEventArgs e)
        {
            var item = (PlainTagFrame?)AttributesListBox.SelectedItem;
            // Nothing is copied when no row is selected or when the selected row is a header.
            if (item == null || item.IsHeader) return;

            // The copied text joins key and value, e.g. a Bitrate row with "320 kbps" becomes
            // "Bitrate, 320 kbps".
            var data = item.Key + ", " + item.Value;

            // WPF clipboard access requires an STA thread, so the copy runs on a new thread set to
            // STA before it starts.
            var thread = new System.Threading.Thread(() =>
            {
                System.Windows.Clipboard.SetText(data);
            });

            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.Start();
            // Join makes the handler wait until the text has been placed on the clipboard.
            thread.Join();
        }
    }
}
