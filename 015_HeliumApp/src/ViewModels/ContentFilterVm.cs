using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.Models.Types;
using Telerik.Windows.Controls;

namespace Helium.App.ViewModels;

/// <summary>
/// Drives the Genre / Artist / Album columns of the Media Browser.
/// Loads from the given track set, cascades on column selection changes,
/// and raises <see cref="FilterChanged"/> whenever the active filter criteria change.
/// </summary>
public class ContentFilterVm : ViewModelBase
{
    /// <summary>
    /// Raised whenever the active filter criteria change.
    /// The argument is an ordered list of active (non-null) filter criteria,
    /// one per filled column (Genre, Artist, Album).
    /// </summary>
    public event Action<IReadOnlyList<ContentFilterCriterion>>? FilterChanged;

    // ── Per-instance field name state ────────────────────────────────────

    private string _genreFieldName;
    private string _artistFieldName;
    private string _albumFieldName;

    /// <summary>
    /// No columns are built here. They stay empty until SourceTracks is assigned.
    /// </summary>
    public ContentFilterVm()
    {
        // Read persisted values — fall back to defaults if missing or no longer valid
        _genreFieldName  = NormalizeField(HeliumGlobal.Instance.ContentFilterColumn1Field, "Genre");
        _artistFieldName = NormalizeField(HeliumGlobal.Instance.ContentFilterColumn2Field, "Artist");
        _albumFieldName  = NormalizeField(HeliumGlobal.Instance.ContentFilterColumn3Field, "Album");
    }

    /// <summary>
    /// A persisted name that is null, empty, or no longer in AvailableFields falls back to the
    /// column default. Such a value is not written back until the field is changed.
    /// </summary>
    private static string NormalizeField(string persisted, string fallback)
        => !string.IsNullOrEmpty(persisted) && ContentFilterFieldHelper.AvailableFields.Contains(persisted)
            ? persisted
            : fallback;

    /// <summary>Persisted field name for the Genre column.</summary>
    public string GenreFieldName
    {
        get => _genreFieldName;
    }

    /// <summary>Persisted field name for the Artist column.</summary>
    public string ArtistFieldName
    {
        get => _artistFieldName;
    }

    /// <summary>Persisted field name for the Album column.</summary>
    public string AlbumFieldName
    {
        get => _albumFieldName;
    }

    /// <summary>Localised display name for the Genre column.</summary>
    public string GenreFieldDisplayName => ContentFilterFieldHelper.GetDisplayName(_genreFieldName);

    /// <summary>Localised display name for the Artist column.</summary>
    public string ArtistFieldDisplayName => ContentFilterFieldHelper.GetDisplayName(_artistFieldName);

    /// <summary>Localised display name for the Album column.</summary>
    public string AlbumFieldDisplayName => ContentFilterFieldHelper.GetDisplayName(_albumFieldName);

    /// <summary>
    /// Changes the field shown in the Genre column.
    /// Updates the display, persists, and rebuilds genre items.
    /// </summary>
    public void SetGenreField( string fieldName )
    {
        // An unchanged name returns early, skipping persistence and the rebuild. Rebuilding this
        // column also resets every column to its right.
        if ( fieldName == _genreFieldName )
            return;
        _genreFieldName = fieldName;
        OnPropertyChanged(() => GenreFieldName);
        OnPropertyChanged(() => GenreFieldDisplayName);
        HeliumGlobal.Instance.ContentFilterColumn1Field = fieldName;
        RebuildGenreColumn();
    }

    /// <summary>Same as SetGenreField but for the Artist column.</summary>
    public void SetArtistField( string fieldName )
    {
        // Changing the artist field keeps the genre selection and rebuilds only the artist and
        // album columns.
        if ( fieldName == _artistFieldName )
            return;
        _artistFieldName = fieldName;
        OnPropertyChanged(() => ArtistFieldName);
        OnPropertyChanged(() => ArtistFieldDisplayName);
        HeliumGlobal.Instance.ContentFilterColumn2Field = fieldName;
        RebuildArtistColumn();
    }

    /// <summary>Same as SetGenreField but for the Album column.</summary>
    public void SetAlbumField( string fieldName )
    {
        // Changing the album field rebuilds only the album column and raises FilterChanged.
        if ( fieldName == _albumFieldName )
            return;
        _albumFieldName = fieldName;
        OnPropertyChanged(() => AlbumFieldName);
        OnPropertyChanged(() => AlbumFieldDisplayName);
        HeliumGlobal.Instance.ContentFilterColumn3Field = fieldName;
        RebuildAlbumColumn();
    }

    // ── State ─────────────────────────────────────────────────────────────

    private ObservableCollection<HeliumTrack>? _sourceTracks;

    /// <summary>
    /// Sets the full source track collection. Call this whenever the track
    /// set changes (e.g. entering or leaving a playlist).
    /// </summary>
    public ObservableCollection<HeliumTrack>? SourceTracks
    {
        get => _sourceTracks;
        set
        {
            // Replacing the track set clears the genre selection and cascades through every
            // column. This ends in one FilterChanged.
            _sourceTracks = value;
            RebuildGenreColumn();
        }
    }

    // ── Column items ────────────────────────────────────────────────────────

    private ObservableCollection<ContentFilterListItem> _genreItems = [ ];

    public ObservableCollection<ContentFilterListItem> GenreItems
    {
        get => _genreItems;
        private set
        {
            _genreItems = value;
            OnPropertyChanged(() => GenreItems);
        }
    }

    private ObservableCollection<ContentFilterListItem> _artistItems = [ ];

    public ObservableCollection<ContentFilterListItem> ArtistItems
    {
        get => _artistItems;
        private set
        {
            _artistItems = value;
            OnPropertyChanged(() => ArtistItems);
        }
    }

    private ObservableCollection<ContentFilterListItem> _albumItems = [ ];

    public ObservableCollection<ContentFilterListItem> AlbumItems
    {
        get => _albumItems;
        private set
        {
            _albumItems = value;
            OnPropertyChanged(() => AlbumItems);
        }
    }

    // ── Selection ───────────────────────────────────────────────────────────

    private ContentFilterListItem? _selectedGenreItem;

    /// <summary>Bound to the Genre column's <c>SelectedItem</c>.</summary>
    public ContentFilterListItem? SelectedGenreItem
    {
        get => _selectedGenreItem;
        set
        {
            // Setting the selection, including to null or the ALL item, rebuilds the artist and
            // album columns. The artist column resets to its ALL item.
            _selectedGenreItem = value;
            OnPropertyChanged(() => SelectedGenreItem);
            RebuildArtistColumn();
        }
    }

    private ContentFilterListItem? _selectedArtistItem;

    /// <summary>Bound to the Artist column's <c>SelectedItem</c>.</summary>
    public ContentFilterListItem? SelectedArtistItem
    {
        get => _selectedArtistItem;
        set
        {
            _selectedArtistItem = value;
            OnPropertyChanged(() => SelectedArtistItem);
            RebuildAlbumColumn();
        }
    }

    private ContentFilterListItem? _selectedAlbumItem;

    /// <summary>Bound to the Album column's <c>SelectedItem</c>.</summary>
    public ContentFilterListItem? SelectedAlbumItem
    {
        get => _selectedAlbumItem;
        set
        {
            _selectedAlbumItem = value;
            OnPropertyChanged(() => SelectedAlbumItem);
            RaiseFilterChanged();
        }
    }

    // ── Helpers ─────────────────────────────────────────────────────────────

    private List<HeliumTrack> AllTracks => _sourceTracks?.ToList() ?? [ ];

    private void RebuildGenreColumn()
    {
        GenreItems = BuildItems(AllTracks, _genreFieldName);

        // Don't auto-select the genre column.
        _selectedGenreItem = null;
        // The field is cleared without the setter so the artist cascade below runs only once.
        OnPropertyChanged(() => SelectedGenreItem);

        // Propagate cascade to artist column
        RebuildArtistColumn();
    }

    private void RebuildArtistColumn()
    {
        // AllTracks copies the source on every call, so each rebuild filters from the complete
        // current set. A null source yields an empty list.
        var filtered = ApplyFilter(AllTracks, _genreFieldName, _selectedGenreItem?.Value);

        // The artist column stays empty until a genre row is selected, so a null genre selection
        // leaves the artist selection null and, in turn, the album column empty.
        ArtistItems = _selectedGenreItem is null
            ? []
            : BuildItems(filtered, _artistFieldName);

        // The backing field is set directly because the setter would rebuild the album column a
        // second time. FirstOrDefault picks the leading ALL item, whose Value is null, or null
        // when the column is empty.
        _selectedArtistItem = ArtistItems.FirstOrDefault();
        OnPropertyChanged(() => SelectedArtistItem);

        RebuildAlbumColumn();
    }

    private void RebuildAlbumColumn()
    {
        // Both the genre and artist filters are reapplied to the full track set. A null value
        // leaves that step unfiltered.
        var filtered = ApplyFilter(
            ApplyFilter(AllTracks, _genreFieldName, _selectedGenreItem?.Value),
            _artistFieldName, _selectedArtistItem?.Value);

        // The artist selection is null only when the artist column is empty. In that case the
        // album column stays empty too.
        AlbumItems = _selectedArtistItem is null
            ? []
            : BuildItems(filtered, _albumFieldName);

        // Explicitly select the first item (equivalent to selecting the ALL item).
        // If the collection is empty, SelectedItem becomes null.
        _selectedAlbumItem = AlbumItems.FirstOrDefault();
        // The field is assigned instead of the setter so that the call below raises FilterChanged
        // exactly once per rebuild.
        OnPropertyChanged(() => SelectedAlbumItem);

        // Every rebuild, whichever column starts it, ends here. One selection change therefore
        // produces a single FilterChanged.
        RaiseFilterChanged();
    }

    /// <summary>
    /// Filters a track list by a field value.
    /// If <paramref name="value"/> is null the list is returned unchanged.
    /// </summary>
    private static List<HeliumTrack> ApplyFilter(
        List<HeliumTrack> tracks,
        string fieldName,
        string? value)
        => value is null
            ? tracks
            : tracks.Where(t => string.Equals(ContentFilterFieldHelper.GetValue(t, fieldName), value,
                                              StringComparison.CurrentCultureIgnoreCase))
                    .ToList();

    /// <summary>
    /// Distinct, non-empty, sorted items for the given field.
    /// Grouped by value, ignoring case. Prepends an ALL item.
    /// </summary>
    private static ObservableCollection<ContentFilterListItem> BuildItems(
        List<HeliumTrack> tracks,
        string fieldName)
    {
        // Values are grouped with current-culture ignore-case comparison, so "rock" and "Rock"
        // become one row. The key keeps the spelling of the first track seen. Blank or
        // whitespace-only values are dropped.
        var groups = tracks
            .Select(t => ( Display: ContentFilterFieldHelper.GetValue(t, fieldName),
                           Raw: ContentFilterFieldHelper.GetRawValue(t, fieldName) ))
            .Where(v => !string.IsNullOrWhiteSpace(v.Display))
            .GroupBy(v => v.Display, StringComparer.CurrentCultureIgnoreCase)
            .OrderBy(g => g.Key, StringComparer.CurrentCultureIgnoreCase)
            .ToList();

        var result = new ObservableCollection<ContentFilterListItem>
        {
            new()
            {
                // The count excludes the ALL item itself. With three distinct values the format
                // argument is 3, while the column holds four rows.
                DisplayText = string.Format( TranslationHelper.GetString( "ContentFilterAllItems" ), groups.Count ),
                Value       = null,
                RawValue    = null,
                IsAllItem   = true
            }
        };

        foreach ( var group in groups )
            result.Add( new ContentFilterListItem
                        {
                          DisplayText = group.Key,
                          Value       = group.Key,
                          RawValue    = group.First().Raw
                        } );

        return result;
    }

    // ── Filtered track list ─────────────────────────────────────────────────

    private void RaiseFilterChanged()
    {
        var criteria = new List<ContentFilterCriterion>();

        AddCriterion( criteria, _genreFieldName,  _selectedGenreItem  );
        AddCriterion( criteria, _artistFieldName, _selectedArtistItem );
        AddCriterion( criteria, _albumFieldName,  _selectedAlbumItem  );

        FilterChanged?.Invoke( criteria );
    }

    private static void AddCriterion(
        List<ContentFilterCriterion>  list,
        string                        fieldName,
        ContentFilterListItem?        item )
    {
        // A null item or the ALL item, whose Value is null, adds no criterion. An empty list
        // therefore means no filtering.
        if ( item?.Value is null )
            return;

        // The criterion carries RawValue, taken from the first track of the group, rather than the
        // display key.
        list.Add( new ContentFilterCriterion( fieldName, item.RawValue ) );
    }
}
