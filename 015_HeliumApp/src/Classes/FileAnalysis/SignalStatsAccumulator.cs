/*
 * Scans interleaved float buffers frame by frame and keeps running figures: peak level, sample sum
 * for dc offset, first and last audible frame, per-channel runs of clipped samples and runs of
 * all-zero frames. Process can be called any number of times; _frames holds the absolute frame
 * index, so positions stay continuous across buffers and open runs carry over. The properties
 * derive their values from this state whenever they are read. Clip and dropout positions are
 * reported only up to MaxReportedItems, while their counters keep counting.
 */
namespace Helium.App.Classes.FileAnalysis;

using System;
using System.Collections.Generic;

/// <summary>
/// accumulates clipping / silence / dc offset over a stream of decoded sample buffers.
/// </summary>
public sealed class SignalStatsAccumulator
{
    #region -- field --

    /// <summary>
    /// A run of exact-zero frames must last at least this long to count as a dropout, e.g. 22050
    /// frames at 44100 Hz.
    /// </summary>
    public const double MinDropoutSeconds = 0.5;
    /// <summary>
    /// Caps _clipPositions and _dropouts; ClipEvents and DropoutCount keep counting past it.
    /// </summary>
    public const int MaxReportedItems = 50;

    /// <summary>
    /// A sample counts as clipped at or above this level, but an event needs MinClipRun consecutive
    /// clipped frames on the same channel.
    /// </summary>
    private const float ClipThreshold = 0.9999f;
    private const int MinClipRun = 3;
    /// <summary>
    /// A frame is audible when at least one channel reaches this level; it sets leading and
    /// trailing silence.
    /// </summary>
    private const float SilenceThreshold = 0.0001f; // about -80 dBFS

    private readonly int _sampleRate;
    private readonly int _channels;
    /// <summary>
    /// Per-channel count of consecutive clipped frames, kept across Process calls.
    /// </summary>
    private readonly int[] _clipRuns;

    private readonly List<AudioGap> _dropouts = new();
    private readonly List<double> _clipPositions = new();

    private long _frames;
    private float _peak;
    private double _sum;

    /// <summary>
    /// Both stay -1 until a frame is audible.
    /// </summary>
    private long _firstAudibleFrame = -1;
    private long _lastAudibleFrame = -1;

    /// <summary>
    /// -1 means no zero run is open. _hasNonZeroFrame is set by the first frame that is not all
    /// zero, so a zero run at the very start is never counted as a dropout.
    /// </summary>
    private long _zeroRunStart = -1;
    private bool _hasNonZeroFrame;

    #endregion

    #region -- constructor --

    public SignalStatsAccumulator(int sampleRate, int channels)
    {
        if (sampleRate <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(sampleRate));
        }

        if (channels <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(channels));
        }

        _sampleRate = sampleRate;
        _channels = channels;
        _clipRuns = new int[channels];
    }

    #endregion

    #region -- property --

    public long TotalFrames => _frames;

    public double DurationSeconds => (double)_frames / _sampleRate;

    /// <summary>
    /// A peak of 0.5 gives about -6.02 dB; an all-zero signal gives negative infinity.
    /// </summary>
    public double PeakDb => _peak <= 0 ? double.NegativeInfinity : 20 * Math.Log10(_peak);

    /// <summary>
    /// Mean of every sample on every channel: the sum divided by frames times channels.
    /// </summary>
    public double DcOffset => _frames <= 0 ? 0 : _sum / (_frames * (double)_channels);

    public int ClipEvents { get; private set; }

    public IReadOnlyList<double> ClipPositions => _clipPositions;

    public int DropoutCount { get; private set; }

    public IReadOnlyList<AudioGap> Dropouts => _dropouts;

    /// <summary>
    /// With no audible frame, the whole duration counts as leading silence.
    /// </summary>
    public double LeadingSilenceSeconds => (_firstAudibleFrame < 0 ? _frames : _firstAudibleFrame) / (double)_sampleRate;

    /// <summary>
    /// With 100 frames and the last audible frame at index 89, this gives 100 - 89 - 1 = 10 frames.
    /// </summary>
    public double TrailingSilenceSeconds => (_lastAudibleFrame < 0 ? _frames : _frames - _lastAudibleFrame - 1) / (double)_sampleRate;

    #endregion

    #region -- methods --

    /// <summary>
    /// feeds interleaved float samples (count counts floats, not frames).
    /// </summary>
    public void Process(float[] buffer, int count)
    {
        // Integer division drops a partial last frame; those floats are ignored, not kept for the
        // next call.
        int frames = count / _channels;

        for (int f = 0; f < frames; f++)
        {
            long frame = _frames + f;
            bool allZero = true;
            bool anyAudible = false;

            for (int c = 0; c < _channels; c++)
            {
                float sample = buffer[f * _channels + c];
                _sum += sample;

                float abs = Math.Abs(sample);
                if (abs > _peak)
                {
                    _peak = abs;
                }

                // allZero needs exact zeros, which is stricter than the silence threshold, so
                // dropouts come only from digital silence.
                if (sample != 0)
                {
                    allZero = false;
                }

                if (abs >= SilenceThreshold)
                {
                    anyAudible = true;
                }

                TrackClipping(c, abs, frame);
            }

            if (anyAudible)
            {
                if (_firstAudibleFrame < 0)
                {
                    _firstAudibleFrame = frame;
                }

                _lastAudibleFrame = frame;
            }

            TrackZeroRun(allZero, frame);
        }

        // _frames is advanced only after the loop, so _frames + f is each frame's absolute index
        // while the loop runs.
        _frames += frames;
    }

    private void TrackClipping(int channel, float abs, long frame)
    {
        if (abs >= ClipThreshold)
        {
            _clipRuns[channel]++;

            // Equality means a run raises one event when it reaches three frames, however long it
            // then lasts.
            if (_clipRuns[channel] == MinClipRun)
            {
                ClipEvents++;
                if (_clipPositions.Count < MaxReportedItems)
                {
                    // Reports where the run started: a run reaching 3 at frame 102 gives (102 - 3
                    // + 1) / 44100 seconds, i.e. frame 100.
                    _clipPositions.Add((frame - MinClipRun + 1) / (double)_sampleRate);
                }
            }
        }
        else
        {
            _clipRuns[channel] = 0;
        }
    }

    private void TrackZeroRun(bool isZero, long frame)
    {
        if (isZero)
        {
            if (_zeroRunStart < 0)
            {
                _zeroRunStart = frame;
            }

            return;
        }

        // A run is closed only by a non-zero frame, so zeros still running at the end of the
        // stream never count as a dropout. Zeros at frames 1000 to 23049, closed at 23050 at 44100
        // Hz, give 22050 / 44100 = 0.5 s, which counts.
        if (_zeroRunStart >= 0 && _hasNonZeroFrame)
        {
            double length = (frame - _zeroRunStart) / (double)_sampleRate;
            if (length >= MinDropoutSeconds)
            {
                DropoutCount++;
                if (_dropouts.Count < MaxReportedItems)
                {
                    _dropouts.Add(new AudioGap(_zeroRunStart / (double)_sampleRate, length));
                }
            }
        }

        _zeroRunStart = -1;
        _hasNonZeroFrame = true;
    }

    #endregion
}
