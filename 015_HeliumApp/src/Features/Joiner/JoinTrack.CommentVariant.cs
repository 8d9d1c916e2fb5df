/*
 * Models one track in the joiner list, holding the part of the file to keep as two time-of-day
 * offsets and the tempo settings for the track. Setting either offset recomputes two lengths:
 * SelectedDuration in seconds from TimeToDouble, and TrackLength as the DateTime difference. It
 * then publishes an UpdateJoinerTotalLengthEvent through the shared event aggregator so listeners
 * can refresh the total. Setting NewBpm derives Pitch as a percentage change from Bpm.
 */
using System;
using System.Windows;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Newtonsoft.Json;
using Telerik.Windows.Controls;

namespace Helium.App.Features.Joiner;

public class JoinTrack : ViewModelBase
{
    private DateTime _startOffset;
    private DateTime _endOffset;
    private double _selectedDuration;
    private TimeSpan _trackLength;
    private double _pitch;
    private double _newBpm;

    public int Index { get; set; }
    public string Filename { get; set; }
    public string Artist { get; set; }
    public string Title { get; set; }
    public string Album { get; set; }
    public double FileDuration { get; set; }
    public string Year { get; set; }
    public string Genre { get; set; }
    public int TrackNumber { get; set; }

    /// <summary>
    /// Called by both offset setters after each change, so the total-length event fires once per
    /// offset assignment.
    /// </summary>
    private void UpdateTrackLength()
    {
        TrackLength = EndOffset - StartOffset;
        ServiceLocator.Instance.EventAggregator.Publish(new UpdateJoinerTotalLengthEvent());
    }

    public Action<int, int> ProgressAction { get; set; }

    public DateTime StartOffset
    {
        get => _startOffset;
        set
        {
            _startOffset = value;
            OnPropertyChanged(() => StartOffset);
            // Uses the time-of-day seconds of both offsets, e.g. 00:01:00 to 00:03:30.250 gives
            // 210.25.
            SelectedDuration = TimeToDouble(EndOffset) - TimeToDouble(StartOffset);
            UpdateTrackLength();
        }
    }

    public double StartOffsetAsDouble => TimeToDouble(_startOffset);

    public DateTime EndOffset
    {
        get => _endOffset;
        set
        {
            _endOffset = value;
            OnPropertyChanged(() => EndOffset);
            SelectedDuration = TimeToDouble(EndOffset) - TimeToDouble(StartOffset);
            UpdateTrackLength();
        }
    }

    public double EndOffsetAsDouble => TimeToDouble(_endOffset);

    public double SelectedDuration
    {
        get => _selectedDuration;
        set
        {
            _selectedDuration = value;
            OnPropertyChanged(() => SelectedDuration);
        }
    }

    public TimeSpan TrackLength
    {
        get => _trackLength;
        set
        {
            _trackLength = value;
            OnPropertyChanged(() => TrackLength);
        }
    }

    public double Pitch
    {
        get => _pitch;
        set
        {
            _pitch = value;
            OnPropertyChanged(() => Pitch);
        }
    }

    public double NewBpm
    {
        get => _newBpm;
        set
        {
            // A zero entry falls back to Bpm, so the derived Pitch becomes 0 instead of -100.
            _newBpm = value == 0 ? Bpm : value;
            OnPropertyChanged(() => NewBpm);
            // Pitch is the percent change from Bpm: with Bpm 120 and NewBpm 126, 126/120*100 =
            // 105, so Pitch = 5.
            double result = _newBpm / Bpm * 100;
            Pitch = result - 100;
        }
    }

    /// <summary>
    /// Only the time of day counts and the date part is dropped, e.g. 01:02:03.500 gives 3600 + 120
    /// + 3 + 0.5 = 3723.5 seconds.
    /// </summary>
    public static double TimeToDouble(DateTime dt) =>
        dt.Hour * 3600
        + dt.Minute * 60
        + dt.Second
        + dt.Millisecond / 1000.0;

    public double Bpm { get; set; }

    /// <summary>
    /// Stream, SelectedPoint and Gain are skipped by Newtonsoft.Json serialization.
    /// </summary>
    [JsonIgnore]
    public int Stream { get; set; }

    [JsonIgnore]
    public Point SelectedPoint
    {
        get
        {
            // X holds the start in seconds and Y holds the end.
            double start = TimeToDouble(StartOffset);
            double end = TimeToDouble(EndOffset);
            return new Point(start, end);
        }
    }

    [JsonIgnore]
    public double Gain { get; set; }
}
