using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;
using Helium.Abstractions.Models;
using Helium.App.Helpers;
using ZalreLia.Abstractions.Types;
using ZalreLia.TagFormats.ID3v2;

namespace Helium.App.Types;

/// <summary>
/// One row of the tag editor grid: the tag fields of one file (or of one track of a CD, a CUE sheet or a
/// subtrack list), by the names the grid columns, the download plug-ins and the library track use.
/// Every change is reported to the grid and to <see cref="ValueUpdatedAction"/>. The rows are also kept as
/// JSON for undo.
/// </summary>
public class TagItem : INotifyPropertyChanged
{
    private readonly Dictionary<string, object> _values = new();
    private MultipleArtists _multipleArtists = new();

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Called after any field changes, e.g. to mark the editor as changed.
    /// </summary>
    [JsonIgnore]
    public Action ValueUpdatedAction { get; set; }

    #region Row

    public int Row { get => Get<int>(); set => Set(value); }
    public bool IsSelected { get => Get<bool>(); set => Set(value); }
    public int DatabaseId { get => Get<int>(); set => Set(value); }

    /// <summary>
    /// The full path of the file the row was read from.
    /// </summary>
    public string Filename
    {
        get => Get<string>();
        set
        {
            Set(value);
            OnPropertyChanged(nameof(FilenameOnly));
        }
    }

    public string FilenameOnly => string.IsNullOrEmpty(Filename) ? string.Empty : Path.GetFileName(Filename);
    public TimeSpan TrackLength { get => Get<TimeSpan>(); set => Set(value); }
    public DateTime StartOffset { get => Get<DateTime>(); set => Set(value); }
    public DateTime EndOffset { get => Get<DateTime>(); set => Set(value); }

    /// <summary>
    /// The file-name-to-tag template last applied to this row, and whether it was matched against the full path.
    /// </summary>
    public string Template { get => Get<string>(); set => Set(value); }
    public bool UseFullPath { get => Get<bool>(); set => Set(value); }

    #endregion

    #region Artist

    public string Artist
    {
        get => Get<string>();
        set
        {
            Set(value);
            OnPropertyChanged(nameof(ArtistString));
        }
    }

    public string ArtistSortOrder { get => Get<string>(); set => Set(value); }

    /// <summary>
    /// The credited artists; the first is the main artist. Kept in the undo JSON as its saved form.
    /// </summary>
    [JsonIgnore]
    public MultipleArtists MultipleArtists
    {
        get => _multipleArtists;
        set
        {
            _multipleArtists = value;
            NotifyArtistUpdated();
        }
    }

    [JsonInclude]
    [JsonPropertyName("MultipleArtists")]
    private string MultipleArtistsSaved
    {
        get => _multipleArtists?.GetContentStringForSave;
        set
        {
            _multipleArtists = new MultipleArtists();
            if (!string.IsNullOrEmpty(value)) _multipleArtists.Populate(Artist ?? string.Empty, ArtistSortOrder ?? string.Empty, value);
        }
    }

    public bool HasMultipleArtists => _multipleArtists?.HasMultipleArtists == true;

    /// <summary>
    /// The artists as one text ("A feat. B"); Artist where the row has one artist.
    /// </summary>
    public string ArtistString => HasMultipleArtists ? _multipleArtists.ContentString(false) : Artist ?? string.Empty;

    /// <summary>
    /// The artist list as read from a tag or typed ("|A|feat.|B|"), from which MultipleArtists is built.
    /// </summary>
    public string MultipleArtistString { get => Get<string>(); set => Set(value); }

    /// <summary>
    /// Tells the grid that the artist list changed in place.
    /// </summary>
    public void NotifyArtistUpdated()
    {
        OnPropertyChanged(nameof(MultipleArtists));
        OnPropertyChanged(nameof(HasMultipleArtists));
        OnPropertyChanged(nameof(ArtistString));
        ValueUpdatedAction?.Invoke();
    }

    #endregion

    #region Text fields

    public string Title { get => Get<string>(); set => Set(value); }
    public string TitleSortOrder { get => Get<string>(); set => Set(value); }
    public string Subtitle { get => Get<string>(); set => Set(value); }
    public string Remix { get => Get<string>(); set => Set(value); }
    public string Album { get => Get<string>(); set => Set(value); }
    public string AlbumSortOrder { get => Get<string>(); set => Set(value); }
    public string AlbumSubtitle { get => Get<string>(); set => Set(value); }
    public string AlbumVersion { get => Get<string>(); set => Set(value); }
    public string AlbumArtist { get => Get<string>(); set => Set(value); }
    public string AlbumArtistSortOrder { get => Get<string>(); set => Set(value); }
    public string Genre { get => Get<string>(); set => Set(value); }
    public string Label { get => Get<string>(); set => Set(value); }
    public string CatalogNumber { get => Get<string>(); set => Set(value); }
    public string Media { get => Get<string>(); set => Set(value); }
    public string Language { get => Get<string>(); set => Set(value); }
    public string Composer { get => Get<string>(); set => Set(value); }
    public string Lyricist { get => Get<string>(); set => Set(value); }
    public string Lyrics { get => Get<string>(); set => Set(value); }
    public string Produced { get => Get<string>(); set => Set(value); }
    public string Publisher { get => Get<string>(); set => Set(value); }
    public string Copyright { get => Get<string>(); set => Set(value); }
    public string EncodedBy { get => Get<string>(); set => Set(value); }
    public string Isrc { get => Get<string>(); set => Set(value); }
    public string Studio { get => Get<string>(); set => Set(value); }
    public string PartOfSeries { get => Get<string>(); set => Set(value); }
    public string Grouping { get => Get<string>(); set => Set(value); }
    public string Mood { get => Get<string>(); set => Set(value); }
    public string Situation { get => Get<string>(); set => Set(value); }
    public string Tempo { get => Get<string>(); set => Set(value); }
    public string Preference { get => Get<string>(); set => Set(value); }
    public string InitialKey { get => Get<string>(); set => Set(value); }
    public string BandOrch { get => Get<string>(); set => Set(value); }
    public string Conductor { get => Get<string>(); set => Set(value); }
    public string OrgArtist { get => Get<string>(); set => Set(value); }
    public string OrgTitle { get => Get<string>(); set => Set(value); }
    public string OrgLyricist { get => Get<string>(); set => Set(value); }

    /// <summary>
    /// Involved people (IPLS/TIPL) and musician credits (TMCL): role and name on alternate lines.
    /// </summary>
    public string InvolvedPeoples { get => Get<string>(); set => Set(value); }
    public string Mcl { get => Get<string>(); set => Set(value); }

    public string Custom1 { get => Get<string>(); set => Set(value); }
    public string Custom2 { get => Get<string>(); set => Set(value); }
    public string Custom3 { get => Get<string>(); set => Set(value); }
    public string Custom4 { get => Get<string>(); set => Set(value); }
    public string Custom5 { get => Get<string>(); set => Set(value); }
    public string Custom6 { get => Get<string>(); set => Set(value); }
    public string Custom7 { get => Get<string>(); set => Set(value); }
    public string Custom8 { get => Get<string>(); set => Set(value); }
    public string Custom9 { get => Get<string>(); set => Set(value); }
    public string Custom10 { get => Get<string>(); set => Set(value); }

    #endregion

    #region Numbers and dates

    public int CurrentTrack { get => Get<int>(); set => Set(value); }
    public int TotalTracks { get => Get<int>(); set => Set(value); }
    public int CurrentCd { get => Get<int>(); set => Set(value); }
    public int TotalCds { get => Get<int>(); set => Set(value); }
    public int ReleaseYear { get => Get<int>(); set => Set(value); }
    public int RelDateMonth { get => Get<int>(); set => Set(value); }
    public int RelDateDay { get => Get<int>(); set => Set(value); }
    public int RecordingYear { get => Get<int>(); set => Set(value); }
    public int RecDateMonth { get => Get<int>(); set => Set(value); }
    public int RecDateDay { get => Get<int>(); set => Set(value); }
    public int OrgYear { get => Get<int>(); set => Set(value); }
    public int OrgDateMonth { get => Get<int>(); set => Set(value); }
    public int OrgDateDay { get => Get<int>(); set => Set(value); }

    /// <summary>
    /// Rating and popularity (obscure) on the editor's 0-5 scale.
    /// </summary>
    public int Rating { get => Get<int>(); set => Set(value); }
    public int Popularity { get => Get<int>(); set => Set(value); }
    public float Bpm { get => Get<float>(); set => Set(value); }
    public float Temperature { get => Get<float>(); set => Set(value); }
    public double AlbumGain { get => Get<double>(); set => Set(value); }
    public double TrackGain { get => Get<double>(); set => Set(value); }
    public ReleaseTypes ReleaseType { get => Get<ReleaseTypes>(); set => Set(value); }
    public TrackQuality Quality { get => Get<TrackQuality>(); set => Set(value); }

    #endregion

    #region Frames

    public List<ImPictureFrame> Pictures { get => Get<List<ImPictureFrame>>(); set => Set(value); }
    public List<Id3V2COMMFrame> Comments
    {
        get => Get<List<Id3V2COMMFrame>>();
        set
        {
            Set(value);
            OnPropertyChanged(nameof(Comment));
        }
    }

    /// <summary>
    /// The first comment's text; setting it makes it the only comment (language "ENG", no description).
    /// </summary>
    [JsonIgnore]
    public string Comment
    {
        get => Comments is { Count: > 0 } ? Comments[0].Content : string.Empty;
        set => Comments = new List<Id3V2COMMFrame>
        {
            new("COMM") { Language = "ENG", Description = string.Empty, Content = value ?? string.Empty }
        };
    }

    public List<Id3V2TXXXWXXXFrame> Txxx { get => Get<List<Id3V2TXXXWXXXFrame>>(); set => Set(value); }

    /// <summary>
    /// Tells the grid that the picture list changed in place.
    /// </summary>
    public void PicturesChanges()
    {
        OnPropertyChanged(nameof(Pictures));
        ValueUpdatedAction?.Invoke();
    }

    #endregion

    /// <summary>
    /// The value of the field of that name (a grid column's name); null for a name the row lacks.
    /// </summary>
    public object GetPropValue(string name) => ObjectHelpers.GetPropValue(this, name);

    /// <summary>
    /// Sets the field of that name where the value fits its type.
    /// </summary>
    public void SetPropValue(string name, object value) => ObjectHelpers.SetPropValue(this, name, value);

    private T Get<T>([CallerMemberName] string name = null)
    {
        return _values.TryGetValue(name, out var value) && value is T typed ? typed : default;
    }

    private void Set<T>(T value, [CallerMemberName] string name = null)
    {
        if (_values.TryGetValue(name, out var old) && Equals(old, value)) return;
        _values[name] = value;
        OnPropertyChanged(name);
        ValueUpdatedAction?.Invoke();
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
