/*
 * Eleven waveform colors; FrequencyColored is value 0, so it is the default.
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
