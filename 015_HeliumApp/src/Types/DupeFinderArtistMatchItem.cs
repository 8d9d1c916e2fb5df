/*
 * Holds one artist row for a duplicate-finder list. Only IsSelected and IsTarget raise change
 * notifications through ViewModelBase, so a bound view picks up changes to them but not later
 * changes to the other properties.
 */
using Telerik.Windows.Controls;

namespace Helium.App.Types;

public class DupeFinderArtistMatchItem : ViewModelBase
{
    private bool _isSelected;
    private bool _isTarget;

    public int ArtistId { get; set; }
    public string ArtistName { get; set; } = string.Empty;
    public string Country { get; set; } = string.Empty;
    public string Group { get; set; } = string.Empty;
    public int MatchRating { get; set; }
    public int TotalItems { get; set; }
    public byte Rating { get; set; }
    public string ThumbnailUrl { get; set; } = string.Empty;
    public int Index { get; set; }

    public bool IsSelected
    {
        get => _isSelected;
        // The event fires on every assignment, even when the value is unchanged, because there is
        // no equality check.
        set { _isSelected = value; OnPropertyChanged(() => IsSelected); }
    }

    public bool IsTarget
    {
        get => _isTarget;
        // Like IsSelected, this notifies on every set.
        set { _isTarget = value; OnPropertyChanged(() => IsTarget); }
    }
}
