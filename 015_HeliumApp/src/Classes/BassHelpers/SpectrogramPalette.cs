namespace Helium.App.Classes.BassHelpers;

/// <summary>
/// Selectable color ramps for the scrolling spectrogram view.
/// </summary>
public enum SpectrogramPalette
{
    /// <summary>The classic audio-analysis ramp: near-black, blue, cyan, green, yellow, red, white.</summary>
    Fire = 0,

    /// <summary>Deep navy through teal into near-white.</summary>
    Ocean = 1,

    /// <summary>Black through forest greens up to pale mint.</summary>
    Forest = 2,

    /// <summary>Dark violet through magenta and orange up to pale gold.</summary>
    Sunset = 3,

    /// <summary>Dark slate through aurora greens and violet into cool whites.</summary>
    Aurora = 4,

    /// <summary>Black through deep violet, hot magenta and saturated pink up to soft blush.</summary>
    Synthwave = 5,

    /// <summary>A sparse forensic ramp: black, deep blue, violet, hot light-red, then white.
    /// Only clearly loud (real-signal) bins reach the red/white end.</summary>
    Heat = 6,

    /// <summary>Black through dark purple, light blue, light green and pale yellow into pure white.</summary>
    Polar = 7,
}
