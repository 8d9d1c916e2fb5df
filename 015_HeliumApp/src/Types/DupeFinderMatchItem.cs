using Telerik.Windows.Controls;

namespace Helium.App.Types;

/// <summary>
/// A track row of the duplicate finder's grid: Group names the row's group, Index is the row's
/// place in it, Match the match rating (0-100). Only IsSelected raises change notification.
/// </summary>
public class DupeFinderMatchItem : ViewModelBase
{
    private bool _isSelected;

    public int DetailId { get; set; }
    public string Artist { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string Album { get; set; } = string.Empty;
    public short Year { get; set; }
    public string Genre { get; set; } = string.Empty;
    public int Match { get; set; }
    public int SongLength { get; set; }
    public short Bitrate { get; set; }
    public byte Rating { get; set; }
    public string Path { get; set; } = string.Empty;
    public string Filename { get; set; } = string.Empty;
    public string LibraryName { get; set; } = string.Empty;
    public string Group { get; set; } = string.Empty;
    public int Index { get; set; }

    public bool IsSelected
    {
        get => _isSelected;
        set { _isSelected = value; OnPropertyChanged(() => IsSelected); }
    }
}
