using System;
using System.Windows;
using Telerik.Windows.Controls;

namespace Helium.Splitter.Models;

/// <summary>
/// One row of the Splitter's track list: a part of the source file between two offsets and the tags
/// its file gets. The offsets are times of day (the date part is not used).
/// </summary>
public class SplitTrackItem : ViewModelBase
{
    private bool _isSelected;
    private string _artist;
    private string _title;
    private string _album;
    private string _subtitle;
    private string _remix;
    private string _genre;
    private string _comment;
    private int _year;
    private DateTime _startOffset;
    private DateTime _endOffset;

    public int Row { get; set; }

    public bool IsSelected { get => _isSelected; set { _isSelected = value; OnPropertyChanged(() => IsSelected); } }

    public string Artist { get => _artist; set { _artist = value; OnPropertyChanged(() => Artist); } }

    public string Title { get => _title; set { _title = value; OnPropertyChanged(() => Title); } }

    public string Album { get => _album; set { _album = value; OnPropertyChanged(() => Album); } }

    public string Subtitle { get => _subtitle; set { _subtitle = value; OnPropertyChanged(() => Subtitle); } }

    public string Remix { get => _remix; set { _remix = value; OnPropertyChanged(() => Remix); } }

    public string Genre { get => _genre; set { _genre = value; OnPropertyChanged(() => Genre); } }

    public string Comment { get => _comment; set { _comment = value; OnPropertyChanged(() => Comment); } }

    public int Year { get => _year; set { _year = value; OnPropertyChanged(() => Year); } }

    public DateTime StartOffset { get => _startOffset; set { _startOffset = value; OnPropertyChanged(() => StartOffset); } }

    public DateTime EndOffset { get => _endOffset; set { _endOffset = value; OnPropertyChanged(() => EndOffset); } }

    /// <summary>
    /// The part as the waveform's selection: X the start, Y the end, in seconds.
    /// </summary>
    public Point SelectedPoint => new Point(TimeToDouble(StartOffset), TimeToDouble(EndOffset));

    public double EndOffsetAsDouble => TimeToDouble(EndOffset);

    /// <summary>
    /// The time of day in seconds: 00:02:05.500 gives 125.5.
    /// </summary>
    public static double TimeToDouble(DateTime time) => time.TimeOfDay.TotalSeconds;
}
