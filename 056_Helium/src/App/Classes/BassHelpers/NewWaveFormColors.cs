/*
 * Colour choices for waveform drawing, with one frequency-based mode.
 */
namespace Helium.App.Classes.BassHelpers;

public enum NewWaveFormColors
{
    FrequencyColored,
    Blue,
    DarkBlue,
    Purple,
    Pink,
    Apricot,
    Orange,
    Cyan,
    Lime,
    LemonCurd,
    Bright
}
