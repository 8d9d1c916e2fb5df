/*
 * Represents one track in a joiner list, holding its tag details, a selected start and end range,
 * and tempo values that a view can bind to. Setting StartOffset or EndOffset recomputes
 * SelectedDuration in seconds and TrackLength. It then publishes an UpdateJoinerTotalLengthEvent
 * through the service locator's event aggregator so listeners can recompute a total. Setting
 * NewBpm derives Pitch as a percentage change from Bpm. Stream, SelectedPoint and Gain are marked
 * JsonIgnore, so Newtonsoft leaves them out of serialized output.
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
    /// <summary>
    /// Only the time-of-day parts of these DateTimes feed TimeToDouble, while TrackLength subtracts
    /// the full DateTime values.
    /// </summary>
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

    private void UpdateTrackLength()
    {
        // If EndOffset is earlier than StartOffset, this produces a negative TimeSpan.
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
            // For example, a start of 00:01:30.500 and an end of 00:04:00 give 240 - 90.5 = 149.5
            // seconds.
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
            // Zero means keep the track's own Bpm. With Bpm 120 and NewBpm 126, the ratio is 105
            // and Pitch becomes 5, while NewBpm 0 gives Pitch 0.
            _newBpm = value == 0 ? Bpm : value;
            OnPropertyChanged(() => NewBpm);
            double ratio = _newBpm / Bpm * 100;
            Pitch = ratio - 100;
        }
    }

    /// <summary>
    /// Drops the date and any ticks below a millisecond, so 01:02:03.250 becomes 3723.25 seconds.
    /// </summary>
    public static double TimeToDouble(DateTime dt)
    {
        return dt.Hour * 3600 + dt.Minute * 60 + dt.Second + dt.Millisecond / 1000.0;
    }

    public double Bpm { get; set; }
    [JsonIgnore] public int Stream { get; set; }
    /// <summary>
    /// Packs the start and end positions in seconds into X and Y.
    /// </summary>
    [JsonIgnore]
    public Point SelectedPoint
    {
        get
        {
            var x = TimeToDouble(StartOffset);
            var y = TimeToDouble(EndOffset);

            return new Point(x, y);
        }
    }

    [JsonIgnore] public double Gain { get; set; }
}
