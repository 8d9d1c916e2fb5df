/*
 * Contract for a waveform helper: register a draw callback, start rendering for a track or file,
 * then read the buffer and the hover state.
 */
using System;
using Helium.App.Models.Types;
using Un4seen.Bass.Misc;

namespace Helium.App.Classes.BassHelpers;

public interface IBassWaveformHelper
{
    WaveForm.WaveBuffer? WaveBuffer { get; }
    bool WaveFormReady { get; }
    void AssignCallback(Action performDrawWaveFormCallback);
    void GetWaveForm(string filename);
    void CalculateWaveForm(HeliumTrack currentTrack);
    bool MouseOverWaveform { get; set; }
    string MouseOverWaveformPosition { get; set; }
}
