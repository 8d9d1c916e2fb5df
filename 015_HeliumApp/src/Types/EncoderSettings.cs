/*
 * Holds the encoder options that the converter, splitter and joiner share, and stores them as
 * indented JSON. Most integer options are positions in the fixed string lists below. ValueAt turns
 * a position into a number by parsing the entry at that position, and it falls back to the last
 * entry when the position is out of range. LAMEEncoderString and EncoderDisplayText build
 * command-line text and display text from those numbers. LoadSettings copies the settable
 * properties of a freshly deserialized instance onto this one, so the object keeps its identity
 * while its values change.
 */
using System.Collections.Generic;
using System.Text.Json;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Types;

namespace Helium.App.Types
{
    /// <summary>
    /// The encoder settings of the converter, the splitter and the joiner, kept in the encoder settings file
    /// (TalrofenHelpers.EncoderSettingsFile). The option pages store list positions; the *Actual members and the
    /// Remapped* methods turn them into the values the encoders take.
    /// </summary>
    public class EncoderSettings : IEncoderSettings
    {
        public int AACQuality { get; set; } = 4;
        public int FlacCompression { get; set; } = 5;
        public bool FlacUseNormalize { get; set; }
        public int M4AQuality { get; set; } = 4;
        public bool Mp3UseConstantBitrate { get; set; } = true;
        public int Mp3ConstantBitrateQuality { get; set; } = 13;
        /// <summary>
        /// The default position 13 reads Mp3CbrList[13] = "320" and gives 320. A position past the
        /// end, such as 20, also gives 320 because that is the last entry.
        /// </summary>
        public int Mp3ConstantBitrateActual => ValueAt(Mp3CbrList, Mp3ConstantBitrateQuality);
        public int Mp3VbrQuality { get; set; } = 2;
        public bool Mp3UseNormalize { get; set; }
        public bool Mp3TrackNormalization { get; set; }
        public int Mp3StereoMode { get; set; }

        /// <summary>
        /// With the defaults this gives "-b 320". Switching to VBR with the default Mp3VbrQuality
        /// of 2 gives "-V 2", which is the position itself and not an entry of Mp3VbrList.
        /// </summary>
        public string LAMEEncoderString => Mp3UseConstantBitrate
            ? "-b " + Mp3ConstantBitrateActual
            : "-V " + Mp3VbrQuality;

        public int Mp4Quality { get; set; } = 4;
        public bool WaveForce16Bit { get; set; }
        public int OggCompression { get; set; } = 5;
        public bool OggUseNormalize { get; set; }
        public bool OggTrackNormalization { get; set; }
        public bool WavPackHighQuality { get; set; } = true;
        public bool WavPackFastMode { get; set; }
        public bool WavPackUseNormalize { get; set; }
        public bool WavPackTrackNormalization { get; set; }
        public bool WmaUseConstantBitrate { get; set; } = true;
        public int WmaConstantBitrateQuality { get; set; } = 6;
        public int WmaVbrQuality { get; set; } = 3;
        /// <summary>
        /// The default position 6 gives WmaCbrList[6] = 192. WmaVbrActual uses its default of 3 to
        /// give WmaVbrList[3] = 75, and OpusBitrateActual uses its default of 5 to give 160.
        /// </summary>
        public int WmaConstantBitrateActual => ValueAt(WmaCbrList, WmaConstantBitrateQuality);
        public int WmaVbrActual => ValueAt(WmaVbrList, WmaVbrQuality);
        public int OpusMode { get; set; }
        public int OpusBitrateQuality { get; set; } = 5;
        public int OpusBitrateActual => ValueAt(OpusBitrateList, OpusBitrateQuality);

        /// <summary>
        /// These fixed choice lists are indexed by the position properties. They have no setter, so
        /// LoadSettings skips them and a saved file cannot change them.
        /// </summary>
        public List<string> AACQualities { get; } = new() { "10", "25", "50", "75", "100", "150", "200", "300", "400", "500" };
        public List<string> Mp3CbrList { get; } = new() { "32", "40", "48", "56", "64", "80", "96", "112", "128", "160", "192", "224", "256", "320" };
        public List<string> Mp3VbrList { get; } = new() { "V0", "V1", "V2", "V3", "V4", "V5", "V6", "V7", "V8", "V9" };
        public List<string> OggCompressionList { get; } = new() { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10" };
        public List<string> WmaCbrList { get; } = new() { "48", "64", "80", "96", "128", "160", "192", "256", "320" };
        public List<string> WmaVbrList { get; } = new() { "10", "25", "50", "75", "90", "98", "100" };
        public List<string> OpusBitrateList { get; } = new() { "32", "48", "64", "96", "128", "160", "192", "256" };
        public List<string> OpusModeList { get; } = new() { "VBR", "Constrained VBR", "Hard CBR" };

        /// <summary>
        /// A missing file keeps the current values.
        /// </summary>
        public void LoadSettings(string filename)
        {
            if (!File.Exists(filename))
            {
                return;
            }
            // Properties missing from the file keep the defaults of the new instance built here,
            // and those defaults are then copied over. A partial file therefore resets its missing
            // options to the defaults rather than keeping the current values.
            var stored = JsonSerializer.Deserialize<EncoderSettings>(File.ReadAllText(filename));
            // A file that holds JSON null deserializes to null and leaves every value unchanged.
            if (stored == null)
            {
                return;
            }
            foreach (var property in typeof(EncoderSettings).GetProperties())
            {
                // Only settable properties are copied. The computed *Actual values,
                // LAMEEncoderString and the get-only lists are written by SaveSettings but skipped
                // here.
                if (property.CanWrite)
                {
                    property.SetValue(this, property.GetValue(stored));
                }
            }
        }

        public void SaveSettings(string filename)
        {
            // GetFullPath makes a bare file name resolve against the current directory, so
            // GetDirectoryName yields a real folder. CreateDirectory does nothing when the folder
            // already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filename)));
            File.WriteAllText(filename, JsonSerializer.Serialize(this, new JsonSerializerOptions { WriteIndented = true }));
        }

        /// <summary>
        /// The default AACQuality of 4 gives AACQualities[4] = 100. Ogg positions map to the same
        /// number, because OggCompressionList holds "0" to "10" in order.
        /// </summary>
        public int RemappedAacQuality(int index) => ValueAt(AACQualities, index);

        public int RemappedOggQuality(int index) => ValueAt(OggCompressionList, index);

        /// <summary>
        /// The MP3 VBR branch indexes Mp3VbrList directly and the Opus branch indexes OpusModeList
        /// directly, so those two positions must lie within their lists. With the defaults the MP3
        /// text is "MP3: 320 kbps CBR" and the Opus text is "Opus: 160 kbps VBR". Modes not listed
        /// fall back to the enum name.
        /// </summary>
        public string EncoderDisplayText(ConversionModes mode) => mode switch
        {
            ConversionModes.MP3 => Mp3UseConstantBitrate
                ? $"MP3: {Mp3ConstantBitrateActual} kbps CBR"
                : $"MP3: VBR {Mp3VbrList[Mp3VbrQuality]}",
            ConversionModes.WMA => WmaUseConstantBitrate
                ? $"WMA: {WmaConstantBitrateActual} kbps CBR"
                : $"WMA: VBR quality {WmaVbrActual}",
            ConversionModes.FLAC => $"FLAC: compression {FlacCompression}",
            ConversionModes.Ogg => $"Ogg Vorbis: quality {RemappedOggQuality(OggCompression)}",
            ConversionModes.WavPack => WavPackHighQuality ? "WavPack: high quality" : WavPackFastMode ? "WavPack: fast" : "WavPack: normal",
            ConversionModes.AAC => $"AAC: quality {RemappedAacQuality(AACQuality)}",
            ConversionModes.M4A => $"M4A: quality {RemappedAacQuality(M4AQuality)}",
            ConversionModes.MP4 => $"MP4: quality {RemappedAacQuality(Mp4Quality)}",
            ConversionModes.Opus => $"Opus: {OpusBitrateActual} kbps {OpusModeList[OpusMode]}",
            ConversionModes.Wave => WaveForce16Bit ? "Wave: 16 bit" : "Wave",
            _ => mode.ToString()
        };

        /// <summary>
        /// The number at a list position; a position outside the list gives its last entry.
        /// </summary>
        private static int ValueAt(List<string> list, int index)
        {
            // Negative and too-large positions both select Count - 1. int.Parse then reads the
            // chosen entry, and every entry is plain digits.
            return int.Parse(list[index >= 0 && index < list.Count ? index : list.Count - 1]);
        }
    }
}
