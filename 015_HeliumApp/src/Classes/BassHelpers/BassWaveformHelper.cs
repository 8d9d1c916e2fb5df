/*
 * Builds a stereo waveform of an audio file with the BASS WaveForm class and reports completion
 * through a registered draw callback. AssignCallback must run before CalculateWaveForm, which
 * throws otherwise. GetWaveForm replaces any previous WaveForm, sets IsRenderingWaveForm and
 * starts rendering. When the render callback reports finished, the flag clears and the draw
 * callback runs.
 */
using System;
using Helium.App.Models.Types;
using Un4seen.Bass;
using Un4seen.Bass.Misc;
using WaveForm = Un4seen.Bass.Misc.WaveForm;

namespace Helium.App.Classes.BassHelpers;

public class BassWaveformHelper : IBassWaveformHelper
{
    private WaveForm? _waveForm;

    /// <summary>
    /// True as soon as a WaveForm object exists, even while rendering is still underway, so callers
    /// also need IsRenderingWaveForm.
    /// </summary>
    public bool WaveFormReady => _waveForm is not null;
    public WaveForm.WaveBuffer? WaveBuffer => _waveForm?.Wave;
    public bool IsRenderingWaveForm { get; set; }
    public bool MouseOverWaveform { get; set; }
    public string MouseOverWaveformPosition { get; set; }

    private Action? PerformDrawWaveFormCallback { get; set; }

    public void AssignCallback(Action performDrawWaveFormCallback)
    {
        PerformDrawWaveFormCallback = performDrawWaveFormCallback;
    }

    public void CalculateWaveForm(HeliumTrack currentTrack)
    {
        if (PerformDrawWaveFormCallback == null)
            throw new Exception("PerformDrawWaveFormCallback not set");

        // The callback check comes first, so a missing callback throws even when the track is
        // null.
        if (currentTrack == null)
            return;

        GetWaveForm(currentTrack.FullFilename);
    }

    private void RenderWaveFormCallback(int framesDone, int framesTotal, TimeSpan elapsedTime, bool finished)
    {
        // Progress calls are ignored; only the final one clears the flag and triggers drawing.
        if (finished)
        {
            IsRenderingWaveForm = false;
            PerformDrawWaveFormCallback?.Invoke();
        }
    }

    public void GetWaveForm(string filename)
    {
        IsRenderingWaveForm = true;
        _waveForm = new WaveForm(filename, RenderWaveFormCallback, null)
        {
            FrameResolution = 0.001f,
            CallbackFrequency = 2000,
            DrawWaveForm = WaveForm.WAVEFORMDRAWTYPE.Stereo,
            DrawMarker = WaveForm.MARKERDRAWTYPE.Line | WaveForm.MARKERDRAWTYPE.Name,
            MarkerLength = 0.75F,
            UseSimpleScan = false,
            DetectBeats = false,
        };
        _waveForm.RenderStart(true, BASSFlag.BASS_DEFAULT);
    }
}
