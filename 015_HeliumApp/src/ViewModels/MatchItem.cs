using System.Collections.Generic;

namespace Helium.App.ViewModels;

/// <summary>A playlist of the Spotify account, as the import lists it.</summary>
public record SpotifyPlaylist(string Name, string Id);

/// <summary>
/// A track on either side of the Spotify import: the Spotify track (Id is its position in the playlist, Artists its
/// credited artists) or a library track that matches it (Id is the library's detail id, Diff the length difference
/// in seconds, Score the match score).
/// </summary>
public record SpotifyTrack(string Artist, string Title, int Duration, int Id, List<string> Artists, int Diff, int Score);

/// <summary>One Spotify track of the import and the library track matched to it (null: none).</summary>
public class MatchItem
{
    public SpotifyTrack SourceTrack { get; set; }
    public SpotifyTrack MatchTrack { get; set; }
}

/// <summary>One row of the import's source or match list (Id -1 and Match false: no match).</summary>
public class SpotifyDisplayTrack : Telerik.Windows.Controls.ViewModelBase
{
    private string _artist;
    private string _title;

    public string Artist { get => _artist; set { _artist = value; OnPropertyChanged(nameof(Artist)); } }
    public string Title { get => _title; set { _title = value; OnPropertyChanged(nameof(Title)); } }
    public int Duration { get; set; }
    public int Id { get; set; }
    public int Diff { get; set; }
    public int Index { get; set; }
    public int Score { get; set; }
    public bool Match { get; set; }
}

/// <summary>
/// One row of the Spotify export: a library track (Id its detail id) or the Spotify track found for it (Id the
/// Spotify id); rows of both lists share Index. A match the user corrects updates its row in place.
/// </summary>
public class SpotifyMatch : Telerik.Windows.Controls.ViewModelBase
{
    private string _artist;
    private string _title;
    private int _duration;
    private string _album;
    private string _id;
    private bool _hasMatch;

    public string Artist { get => _artist; set { _artist = value; OnPropertyChanged(nameof(Artist)); } }
    public string Title { get => _title; set { _title = value; OnPropertyChanged(nameof(Title)); } }
    public int Duration { get => _duration; set { _duration = value; OnPropertyChanged(nameof(Duration)); } }
    public string Album { get => _album; set { _album = value; OnPropertyChanged(nameof(Album)); } }
    public string Id { get => _id; set { _id = value; OnPropertyChanged(nameof(Id)); } }
    public bool HasMatch { get => _hasMatch; set { _hasMatch = value; OnPropertyChanged(nameof(HasMatch)); } }
    public bool Partial { get; set; }
    public int Index { get; set; }
}

/// <summary>One track the manual Spotify search found.</summary>
public class SpotifySearchMatch
{
    public string Id { get; set; }
    public string Artist { get; set; }
    public string Title { get; set; }
    public int Duration { get; set; }
    public string Album { get; set; }
}
