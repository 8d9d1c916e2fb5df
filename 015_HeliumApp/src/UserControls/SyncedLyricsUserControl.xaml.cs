using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Media;

namespace Helium.App.UserControls;

/// <summary>
/// Shows time-coded (LRC) lyrics, one line a row, and marks the line that the playback position
/// (seconds, from <see cref="Update"/>) has reached.
/// </summary>
public partial class SyncedLyricsUserControl : UserControl
{
    private static readonly Regex TimecodeRegex = new(@"\[(\d{1,2}):(\d{2})(?:[.:](\d{1,3}))?\]", RegexOptions.Compiled);

    private List<SyncedLyricsLine> _lines = new();
    private Brush _activeBrush = Brushes.Orange;
    private int _activeIndex = -1;

    public SyncedLyricsUserControl()
    {
        InitializeComponent();
    }

    public void InitFromFilename(string filename)
    {
        InitFromString(File.Exists(filename) ? File.ReadAllText(filename) : string.Empty);
    }

    /// <summary>
    /// Reads each "[mm:ss.xx]text" line (a line may carry several time codes); lines without a
    /// time code (tags such as [ar:...]) are skipped.
    /// </summary>
    public void InitFromString(string lyrics)
    {
        var lines = new List<SyncedLyricsLine>();
        foreach (var line in (lyrics ?? string.Empty).Split('\n'))
        {
            var matches = TimecodeRegex.Matches(line);
            if (matches.Count == 0) continue;

            var text = TimecodeRegex.Replace(line, string.Empty).Trim();
            foreach (Match match in matches)
            {
                var fraction = match.Groups[3].Success ? match.Groups[3].Value : "0";
                var seconds = int.Parse(match.Groups[1].Value) * 60 + int.Parse(match.Groups[2].Value)
                              + double.Parse("0." + fraction, CultureInfo.InvariantCulture);
                lines.Add(new SyncedLyricsLine { Time = seconds, Text = text });
            }
        }

        _lines = lines.OrderBy(x => x.Time).ToList();
        _activeIndex = -1;
        LinesListBox.ItemsSource = _lines;
    }

    /// <summary>
    /// Selects the last line whose time code is not after the position and scrolls it into view.
    /// </summary>
    public void Update(double time)
    {
        var index = _lines.FindLastIndex(x => x.Time <= time);
        if (index == _activeIndex) return;

        _activeIndex = index;
        LinesListBox.SelectedIndex = index;
        if (index >= 0)
        {
            LinesListBox.ScrollIntoView(_lines[index]);
            if (LinesListBox.ItemContainerGenerator.ContainerFromIndex(index) is ListBoxItem item)
            {
                item.Foreground = _activeBrush;
            }
        }
    }

    public void SetActiveLyricColor(Brush activeBrush)
    {
        _activeBrush = activeBrush;
    }

    public void RemoveOpacityMask()
    {
        OpacityMask = null;
        LinesListBox.OpacityMask = null;
    }
}

public class SyncedLyricsLine
{
    public double Time { get; init; }

    public string Text { get; init; }
}
