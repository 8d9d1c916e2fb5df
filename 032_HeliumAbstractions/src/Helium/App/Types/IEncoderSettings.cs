/*
 * Contract for per-format encoder options covering AAC, FLAC, M4A, MP3, MP4, Ogg, WavPack and WMA.
 * It pairs settable int and bool options with get-only string lists and get-only derived values.
 * It also declares LoadSettings and SaveSettings calls, index remapping helpers, and a
 * display-text lookup keyed by ConversionModes.
 */
using System.Collections.Generic;

namespace Helium.App.Types
{
  using Abstractions.Types;

  public interface IEncoderSettings
  {
    #region Public Properties

    int AACQuality { get; set; }
    List<string> AACQualities { get; }

    int FlacCompression { get; set; }
    bool FlacUseNormalize { get; set; }
    int M4AQuality { get; set; }

    bool Mp3UseConstantBitrate { get; set; }
    List<string> Mp3CbrList { get; }
    List<string> Mp3VbrList { get; }
    int Mp3ConstantBitrateQuality { get; set; }
    /// <summary>
    /// Get-only, unlike Mp3ConstantBitrateQuality, so callers cannot assign it through this
    /// interface; the same holds for the WMA Actual values.
    /// </summary>
    int Mp3ConstantBitrateActual { get; }
    int Mp3VbrQuality { get; set; }
    bool Mp3UseNormalize { get; set; }
    bool Mp3TrackNormalization { get; set; }
    string LAMEEncoderString { get; }
    int Mp4Quality { get; set; }

    int OggCompression { get; set; }
    List<string> OggCompressionList { get; }
    bool OggUseNormalize { get; set; }
    bool OggTrackNormalization { get; set; }

    bool WavPackHighQuality { get; set; }
    bool WavPackFastMode { get; set; }
    bool WavPackUseNormalize { get; set; }
    bool WavPackTrackNormalization { get; set; }

    bool WmaUseConstantBitrate { get; set; }
    List<string> WmaCbrList { get; }
    List<string> WmaVbrList { get; }
    int WmaConstantBitrateQuality { get; set; }
    int WmaVbrQuality { get; set; }
    int WmaConstantBitrateActual { get; }
    int WmaVbrActual { get; }

    #endregion

    #region Public Methods

    void LoadSettings();
    void SaveSettings();

    /// <summary>
    /// Both remap methods take an int index and return an int; the mapping itself is left to
    /// implementations.
    /// </summary>
    int RemappedAacQuality(int index);
    int RemappedOggQuality(int index);
    /// <summary>
    /// Takes any ConversionModes value, including Wave, Opus and AIFF, which have no option
    /// properties in this interface.
    /// </summary>
    string EncoderDisplayText(ConversionModes mode);

    #endregion
  }
}
