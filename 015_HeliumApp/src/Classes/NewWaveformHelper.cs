/*
 * Holds the waveform's mouse-over flag and the hovered position as text.
 */
using Helium.App.Classes.BassHelpers;

namespace Helium.App.Classes;

public class NewWaveformHelper : INewWaveformHelper
{
    public bool MouseOverWaveForm { get; set; }
    public string MouseOverWaveformPosition { get; set; }
}
