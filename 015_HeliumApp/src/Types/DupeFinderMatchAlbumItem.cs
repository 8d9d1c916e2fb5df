using Telerik.Windows.Controls;

namespace Helium.App.Types;

/// <summary>
/// An album row of the duplicate finder's grid: Group names the row's group, Index is the row's
/// place in it, Match the match rating (0-100). Only IsSelected raises change notification.
/// </summary>
public class DupeFinderMatchAlbumItem : ViewModelBase
{
    private bool _isSelected;

    public int AlbumId { get; set; }
    public string Title { get; set; } = string.Empty;
    public string AlbumArtist { get; set; } = string.Empty;
    public int ReleaseYear { get; set; }
    public int AlbumItems { get; set; }
    public int AlbumNumberOfDiscs { get; set; }
    public int AlbumLength { get; set; }
    public int Bitrate { get; set; }
    public string AlbumPath { get; set; } = string.Empty;
    public string ThumbnailUrl { get; set; } = string.Empty;
    public int Match { get; set; }
    public string Group { get; set; } = string.Empty;
    public int Index { get; set; }

    public bool IsSelected
    {
        get => _isSelected;
        set { _isSelected = value; OnPropertyChanged(() => IsSelected); }
    }
}
