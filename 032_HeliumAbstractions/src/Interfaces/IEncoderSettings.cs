/*
 * Holds the quality and option settings for each output encoder (AAC, FLAC, M4A, MP3, MP4, WAV,
 * Ogg, WavPack, WMA, Opus), and can load them from and save them to a file. Many integer settings
 * come with a list of string choices, such as Mp3CbrList, WmaVbrList or OpusBitrateList. Several
 * have a read-only Actual companion that has no setter of its own. EncoderDisplayText returns text
 * chosen by a ConversionModes value rather than a stored string.
 */
using System.Collections.Generic;
using Helium.Abstractions.Types;

namespace Helium.Abstractions.Interfaces
{
    public interface IEncoderSettings
    {
        #region Properties

        int AACQuality { get; set; }

        int FlacCompression { get; set; }

        bool FlacUseNormalize { get; set; }

        int M4AQuality { get; set; }

        bool Mp3UseConstantBitrate { get; set; }

        int Mp3ConstantBitrateQuality { get; set; }

        int Mp3ConstantBitrateActual { get; }

        int Mp3VbrQuality { get; set; }

        bool Mp3UseNormalize { get; set; }

        bool Mp3TrackNormalization { get; set; }

        int Mp3StereoMode { get; set; }

        string LAMEEncoderString { get; }

        int Mp4Quality { get; set; }

        bool WaveForce16Bit { get; set; }

        int OggCompression { get; set; }

        bool OggUseNormalize { get; set; }

        bool OggTrackNormalization { get; set; }

        bool WavPackHighQuality { get; set; }

        bool WavPackFastMode { get; set; }

        bool WavPackUseNormalize { get; set; }

        bool WavPackTrackNormalization { get; set; }

        bool WmaUseConstantBitrate { get; set; }

        int WmaConstantBitrateQuality { get; set; }

        int WmaVbrQuality { get; set; }

        int WmaConstantBitrateActual { get; }

        int WmaVbrActual { get; }

        int OpusMode { get; set; }

        /// <summary>
        /// The position of the chosen bitrate in OpusBitrateList.
        /// </summary>
        int OpusBitrateQuality { get; set; }

        int OpusBitrateActual { get; }

        List<string> OpusBitrateList { get; }

        List<string> OpusModeList { get; }

        List<string> AACQualities { get; }

        List<string> Mp3CbrList { get; }

        List<string> Mp3VbrList { get; }

        List<string> OggCompressionList { get; }

        List<string> WmaCbrList { get; }

        List<string> WmaVbrList { get; }

        #endregion

        #region Methods

        /// <summary>
        /// The file is passed in on every call; the interface keeps no path of its own, so the same
        /// name must be supplied to read back what was saved.
        /// </summary>
        void LoadSettings(string filename);
        void SaveSettings(string filename);

        /// <summary>
        /// AAC and Ogg each have a remap method that takes an index and returns an int. The mapping
        /// itself belongs to the implementation.
        /// </summary>
        int RemappedAacQuality(int index);

        int RemappedOggQuality(int index);

        string EncoderDisplayText(ConversionModes mode);
        #endregion
    }
}
