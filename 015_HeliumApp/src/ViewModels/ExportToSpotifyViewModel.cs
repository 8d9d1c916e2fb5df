/*
 * Builds a Spotify playlist from a Helium playlist. Once VerifySpotifyCredentials has obtained an
 * access token, ProcessPlaylist searches Spotify for each local track and fills two collections
 * that line up by index: HeliumTracks holds the local data, and SpotifyMatches holds either the
 * best candidate or an empty no-match entry. SelectTrackCommand lets the user replace one match by
 * its index. ExportPlaylistCommand creates the playlist and adds every match that carries an Id.
 */
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Types;
using Helium.App.Types;
using Phonix;
using SpotifyAPI.Web;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using HeliumNet.App.Helpers;

namespace Helium.App.ViewModels;

public class ExportToSpotifyViewModel : ViewModelBase
{
    /// <summary>
    /// Bearer token used by both the search client and the export client; it stays empty until
    /// credentials are verified.
    /// </summary>
    private string _accessToken = string.Empty;
    private bool _isBusy;
    private ObservableCollection<SpotifyMatch>? _spotifyMatches;
    private ObservableCollection<SpotifyMatch>? _heliumTracks;
    private string? _playlistName;
    private bool _isPublic;

    /// <summary>
    /// Called with (current index, total) before each track is searched, so the values run from 0
    /// to total minus 1.
    /// </summary>
    public Action<int, int> ProgressAction { get; set; } = null!;

    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            _isBusy = value;
            OnPropertyChanged("IsBusy");
        }
    }

    /// <summary>
    /// Candidate Spotify tracks, one per local track, in the same order and with the same Index as
    /// HeliumTracks; export reads only this collection.
    /// </summary>
    public ObservableCollection<SpotifyMatch> SpotifyMatches
    {
        get => _spotifyMatches!;
        set
        {
            _spotifyMatches = value;
            OnPropertyChanged("SpotifyMatches");
        }
    }

    /// <summary>
    /// Local tracks shown beside the matches; Id here holds the local detail id, not a Spotify id,
    /// and is never exported.
    /// </summary>
    public ObservableCollection<SpotifyMatch> HeliumTracks
    {
        get => _heliumTracks!;
        set
        {
            _heliumTracks = value;
            OnPropertyChanged("HeliumTracks");
        }
    }

    public string? PlaylistName
    {
        get => _playlistName;
        set
        {
            _playlistName = value;
            OnPropertyChanged("PlaylistName");
        }
    }

    public bool IsPublic
    {
        get => _isPublic;
        set
        {
            _isPublic = value;
            OnPropertyChanged("IsPublic");
        }
    }

    public Action CloseAction { get; set; } = null!;
    public HeliumPlaylist Playlist { get; set; } = null!;
    
    public RelayCommand SelectTrackCommand { get; }
    public RelayCommand ExportPlaylistCommand { get; }

    public ExportToSpotifyViewModel()
    {
        // The command parameter is the row Index; the search window is seeded with the local track
        // at that index, and a null result leaves the match untouched.
        SelectTrackCommand = new RelayCommand(o =>
        {
            var index = (int)o;
            var track = SpotifySearchWindow.SpotifySearch(HeliumTracks.FirstOrDefault(x => x.Index == index));
            if (track == null)
                return;
            var match = SpotifyMatches.FirstOrDefault(x => x.Index == index);
            if (match == null)
                return;
            // Fields are copied onto the existing match object rather than replacing it, so the
            // collection keeps the same item and HasMatch becomes true even if it was false.
            match.Artist = track.Artist;
            match.Title = track.Title;
            match.Duration = track.Duration;
            match.Album = track.Album;
            match.Id = track.Id;
            match.HasMatch = true;
        });
        // Can execute only while PlaylistName is non-empty.
        ExportPlaylistCommand = new RelayCommand(async _ =>
            {
                await InternalExportPlaylist();
            }, () => !string.IsNullOrEmpty(PlaylistName)
        );
    }

    /// <summary>
    /// Creates the playlist with the chosen name and visibility, then adds the matched tracks in
    /// list order in a single request.
    /// </summary>
    private async Task InternalExportPlaylist()
    {
        var spotify = new SpotifyClient(_accessToken, "Bearer");
        var privateUser = new PlaylistCreateRequest(PlaylistName!)
        {
            Public = IsPublic,
        };

        var playlist = await spotify.Playlists.Create(privateUser);
        if (playlist != null)
        {
            var ids = new List<string>();
            foreach (var track in SpotifyMatches)
            {
                // Entries without a match carry no Id and are skipped, so the Spotify playlist can
                // be shorter than the source.
                if(!string.IsNullOrEmpty(track.Id))
                    ids.Add($"spotify:track:{track.Id}");
            }
            var addRequest = new PlaylistAddItemsRequest(ids);
            await spotify.Playlists.AddPlaylistItems(playlist.Id!, addRequest);
        }
        
        // Runs even when playlist creation returned null.
        CloseAction?.Invoke();
    }

    /// <summary>
    /// The callback copies the token fetched by SpotifyAuth into _accessToken before processing,
    /// because ProcessPlaylist builds its client from that field. Afterwards the returned token
    /// replaces it, and an empty token yields false.
    /// </summary>
    public async Task<bool> VerifySpotifyCredentials()
    {
        var (_, token) = await SpotifyAuth.VerifyAndGetCredentials(async () =>
        {
            _accessToken = SpotifyAuth.FetchedToken;
            await ProcessPlaylist();
        });
        _accessToken = token;
        return !string.IsNullOrEmpty(_accessToken);
    }

    public async Task ProcessPlaylist()
    {
        var sourceResult = new List<SpotifyMatch>();
        var matchResult = new List<SpotifyMatch>();

        var tracks = await ServiceLocator.Instance.PlaylistBusiness.GetTracksForPlaylistAsync(Playlist.PlaylistId, false);
        var spotify = new SpotifyClient(_accessToken, "Bearer");
        var iterator = 0;
        var total = tracks.Count;
        foreach (var trk in tracks)
        {
            ProgressAction?.Invoke(iterator, total);
            // The query joins artist and title with a space, e.g. "Artist Title", and asks for up
            // to 50 track results.
            var search = $"{trk.Artist} {trk.Title}";
            var request = new SearchRequest(
                SearchRequest.Types.Track,
                search)
            {
                Limit = 50
            };
            var matches = await spotify.Search.Item(request);
            // Searches run one after another, so the loop makes one round trip per track.
            var match = FindMatch(trk, matches, iterator);
            matchResult.Add(match);
            
            sourceResult.Add(new SpotifyMatch()
            {
                Album = trk.Album,
                Artist = trk.Artist,
                Id = trk.DetailId.ToString(),
                Title = trk.Title,
                Duration = trk.Songlength,
                Index = iterator,
            });
            iterator++;
        }
        
        // Both collections are assigned only after every track has been searched, so bindings see
        // a single change for each.
        HeliumTracks = new ObservableCollection<SpotifyMatch>(sourceResult);
        SpotifyMatches = new ObservableCollection<SpotifyMatch>(matchResult);
    }

    /// <summary>
    /// Returns the first result that agrees on artist, title and duration, checking the album as
    /// well in the first test but not requiring it in the second. If none agrees, it returns an
    /// unmatched entry that carries the index. A null response or a null item list returns a blank
    /// entry.
    /// </summary>
    private static SpotifyMatch FindMatch(HeliumTrack track, SearchResponse matches, int index)
    {
        if (matches?.Tracks.Items is not { } items)
            return new SpotifyMatch();
        foreach (var result in items)
        {
            var artist = SpotifyHelpers.FlattenArtists(result.Artists);
            var (artistMatches, artistIsPartial) = IsTextMatch(track.Artist, artist);
            var (titleMatches, titleIsPartial) = IsTextMatch(track.Title, result.Name, true);
            var (albumMatches, _) = IsTextMatch(track.Album, result.Album.Name);
            // Spotify gives milliseconds; integer division drops the fraction, e.g. 230500 ms
            // becomes 230 s.
            var durationMatches = DurationMatch(track.Songlength, result.DurationMs / 1000);
            
            if (artistMatches & titleMatches & albumMatches & durationMatches)
            {
                return new SpotifyMatch
                {
                    Album = result.Album.Name,
                    Artist = artist,
                    Title = result.Name,
                    Duration = result.DurationMs / 1000,
                    Id = result.Id,
                    Partial = artistIsPartial || titleIsPartial,
                    Index = index,
                    HasMatch = true,
                };
            }
            // An album mismatch is tolerated here; the result is built the same way as above.
            if (artistMatches & titleMatches & durationMatches)
            {
                return new SpotifyMatch
                {
                    Album = result.Album.Name,
                    Artist = artist,
                    Title = result.Name,
                    Duration = result.DurationMs / 1000,
                    Id = result.Id,
                    Partial = artistIsPartial || titleIsPartial,
                    Index = index,
                    HasMatch = true,
                };
            }
        }
        return new SpotifyMatch { Index = index , HasMatch = false};
    }

    /// <summary>
    /// Tries an exact case-insensitive match first, then, for titles, the part before " - ", then a
    /// Soundex phonetic comparison; only the last step reports Partial as true.
    /// </summary>
    private static (bool Match, bool Partial) IsTextMatch(string source, string? match, bool stripText = false)
    {
        if (source.Equals(match, StringComparison.CurrentCultureIgnoreCase))
            return (true, false);
        if (stripText && match != null)
        {
            //Characters removed may be suffixes
            var artistLength = match?.IndexOf(" - ", StringComparison.Ordinal) ?? -1;
            if (artistLength != -1)
            {
                var stripMatch = match!.Substring(0, artistLength).Trim();
                if (source.Equals(stripMatch, StringComparison.CurrentCultureIgnoreCase))
                    return (true, false);    
            }
            
        }
        // Phonetic fallback: strings that sound alike count as a match but are flagged as partial.
        var rFastMatch = new Soundex();
        var result =  new[] { source, match };
        return (rFastMatch.IsSimilar(result), true);
    }

    /// <summary>
    /// Allows a gap of up to 20 seconds either way, e.g. 215 against 230 passes (15), but 200
    /// against 230 fails (30).
    /// </summary>
    private static bool DurationMatch(int source, int dest)
    {
        return Math.Abs(source - dest) <= 20;
    }
}
