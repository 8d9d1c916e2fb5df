/*
 * Matches the tracks of a local playlist against Spotify search results and then creates a Spotify
 * playlist from the matches. VerifySpotifyCredentials gets a token and passes a callback that runs
 * ProcessPlaylist. ProcessPlaylist runs one search per track and fills HeliumTracks and
 * SpotifyMatches, whose entries line up by Index. SelectTrackCommand lets the user replace the
 * match at one index. ExportPlaylistCommand creates the playlist, adds every match that has an Id,
 * and then calls CloseAction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Types;
using SpotifyAPI.Web;
using Telerik.Windows.Controls;
using Helium17.App.Classes;

namespace HeliumNet.App.ViewModels
{
    public class ExportToSpotifyViewModel : ViewModelBase
    {
        private bool _isBusy;
        /// <summary>
        /// Both ProcessPlaylist and InternalExportPlaylist build their Spotify client from this
        /// token. It is written by the auth callback and again by the verification result.
        /// </summary>
        private string accessToken = string.Empty;
        private ObservableCollection<SpotifyMatch> _spotifyMatches;
        private ObservableCollection<SpotifyMatch> _heliumTracks;
        private string _playlistName;
        private bool _isPublic;

        /// <summary>
        /// Called with (current index, total) before each track is searched. For three tracks the
        /// calls are (0,3), (1,3) and (2,3); no call is made with (3,3).
        /// </summary>
        public Action<int, int> ProgressAction { get; set; }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged(nameof(IsBusy));
            }
        }
        public ObservableCollection<SpotifyMatch> SpotifyMatches { get { return _spotifyMatches; } set { _spotifyMatches = value; OnPropertyChanged(nameof(SpotifyMatches)); } }
        public ObservableCollection<SpotifyMatch> HeliumTracks { get { return _heliumTracks; } set { _heliumTracks = value; OnPropertyChanged(nameof(HeliumTracks)); } }
        public string PlaylistName { get { return _playlistName; } set { _playlistName = value; OnPropertyChanged(nameof(PlaylistName)); } }
        public bool IsPublic { get { return _isPublic; } set { _isPublic = value; OnPropertyChanged(nameof(IsPublic)); } }
        public Action CloseAction { get; set; }
        public HeliumPlaylist Playlist { get; set; }

        public RelayCommand SelectTrackCommand { get; }
        public RelayCommand ExportPlaylistCommand { get; }

        public ExportToSpotifyViewModel()
        {
            // The parameter must be a boxed int index, or the cast throws. The search window is
            // seeded with the local track at that index. A non-null result overwrites the match
            // with the same Index in place and marks it HasMatch. A null result leaves the match
            // unchanged.
            SelectTrackCommand = new RelayCommand(o =>
            {
                var idx = (int)o;
                var oldTrack = HeliumTracks.FirstOrDefault(x => x.Index == idx);
                var newTrack = SpotifySearchWindow.SpotifySearch(oldTrack);
                if (newTrack != null)
                {
                    var spotifyMatch = SpotifyMatches.FirstOrDefault(x => x.Index == idx);
                    spotifyMatch.Artist = newTrack.Artist;
                    spotifyMatch.Title = newTrack.Title;
                    spotifyMatch.Duration = newTrack.Duration;
                    spotifyMatch.Album = newTrack.Album;
                    spotifyMatch.Id = newTrack.Id;
                    spotifyMatch.HasMatch = true;

                }

            });


            // The command can execute only while PlaylistName is non-empty.
            ExportPlaylistCommand = new RelayCommand(async o =>
            {
                await InternalExportPlaylist();
            }, () => !string.IsNullOrEmpty(PlaylistName));
        }

        /// <summary>
        /// Creates the playlist under the current user's id with the chosen visibility. Matches
        /// with an empty Id are skipped. The rest become "spotify:track:&lt;id&gt;" URIs and are
        /// added in a single request. CloseAction runs even when the created playlist is null.
        /// </summary>
        private async Task InternalExportPlaylist()
        {
            var spotify = new SpotifyClient(accessToken, "Bearer");

            var me = await spotify.UserProfile.Current();
            var create = new PlaylistCreateRequest(this.PlaylistName) { Public = IsPublic };
            var playlist = await spotify.Playlists.Create(me.Id, create);

            if (playlist != null)
            {
                var tracks = new List<string>();
                foreach (var song in SpotifyMatches)
                {
                    if (!string.IsNullOrEmpty(song.Id))
                        tracks.Add("spotify:track:" + song.Id);
                }
                var addRequest = new PlaylistAddItemsRequest(tracks);
                await spotify.Playlists.AddItems(playlist.Id, addRequest);
                
            }

            CloseAction?.Invoke();
        }

        public async Task<bool> VerifySpotifyCredentials()
        {
            // The callback copies SpotifyAuth.FetchedToken into accessToken before processing, so
            // the searches use that token.
            var result = (await SpotifyAuth.VerifyAndGetCredentials(async () =>
            {

                accessToken = SpotifyAuth.FetchedToken;
                await ProcessPlaylist();
            }));
            // After the await, the token returned in the result replaces whatever the callback
            // stored.
            accessToken = result.Item2;

            return !string.IsNullOrEmpty(accessToken);
        }

        public async Task ProcessPlaylist()
        {
            var sourceResult = new List<SpotifyMatch>();
            var matchResult = new List<SpotifyMatch>();

            // Playlist must be set before this runs, because its PlaylistId selects the tracks.
            var tracks = await ServiceLocator.Instance.PlaylistBusiness.GetTracksForPlaylistAsync(Playlist.PlaylistId);
            var spotify = new SpotifyClient(accessToken, "Bearer");
            
            var iterator = 0;
            var total = tracks.Count;
            foreach (var trk in tracks)
            {
                ProgressAction?.Invoke(iterator, total);

                // The query is the artist and title joined by a space, and up to 50 results are
                // requested.
                var query = trk.Artist + " " + trk.Title;
                var request = new SearchRequest(SearchRequest.Types.Track, query) { Limit = 50 };

                var match = await spotify.Search.Item(request);
                var matchedTrack = FindMatch(trk, match, iterator);
                matchResult.Add(matchedTrack);
                // The source entry stores the local DetailId as its Id. It shares Index with the
                // match at the same position, which is how SelectTrackCommand pairs them.
                sourceResult.Add(new SpotifyMatch
                {
                    Album = trk.Album,
                    Artist = trk.Artist,
                    Id = $"{trk.DetailId}",
                    Title = trk.Title,
                    Duration = trk.Songlength,
                    Index = iterator,
                    
                });

                iterator++;
            }

            // Both collections are replaced only after the loop, so bindings see the finished
            // lists rather than partial ones.
            HeliumTracks = new ObservableCollection<SpotifyMatch>(sourceResult);
            SpotifyMatches = new ObservableCollection<SpotifyMatch>(matchResult);
        }

        /// <summary>
        /// Walks the results in the order Spotify returns them and takes the first that passes.
        /// Both branches require artist, title and duration, and build the same object, so album
        /// agreement changes nothing. Partial reflects only the artist and title checks. With no
        /// pass, only Index is set and HasMatch is false.
        /// </summary>
        private SpotifyMatch FindMatch(HeliumTrack track, SearchResponse matches, int index)
        {
             
            foreach (var match in matches.Tracks.Items)
            {
                // All of the result's artists are flattened into one string and compared as a
                // whole with the local Artist.
                var str = Helpers.SpotifyHelpers.FlattenArtists(match.Artists);
                (bool artistMatches, bool partialArtist) = IsTextMatch(track.Artist, str, false);
                (bool titleMatch, bool partialTitle) = IsTextMatch(track.Title, match.Name, true); 
                (bool albumMatch, bool partialAlbum) = IsTextMatch(track.Album, match.Album.Name);
                // Integer division truncates milliseconds, for example 215999 ms becomes 215 s.
                var durationMatches = DurationMatch(track.Songlength, match.DurationMs / 1_000);
                if (artistMatches && titleMatch && albumMatch && durationMatches)
                {
                    var trk = new SpotifyMatch()
                    {
                        Album = match.Album.Name,
                        Artist = str,
                        Title = match.Name,
                        Duration = match.DurationMs / 1_000,
                        Id = match.Id,
                        Partial = partialArtist || partialTitle,
                        Index = index,
                        HasMatch = true
                    };
                    return trk;
                }
                else if (artistMatches && titleMatch && durationMatches)
                {
                    var trk = new SpotifyMatch()
                    {
                        Album = match.Album.Name,
                        Artist = str,
                        Title = match.Name,
                        Duration = match.DurationMs / 1_000,
                        Id = match.Id,
                        Partial = partialArtist || partialTitle,
                        Index = index,
                        HasMatch = true
                    };
                    return trk;
                }
                
                

            }

            return new SpotifyMatch { Index = index, HasMatch = false };
        }

        /// <summary>
        /// First tries a case-insensitive comparison under the current culture, which gives
        /// (true,false). With stripText, the text before the first " - " is trimmed and compared,
        /// so "Song - Remastered" matches "Song". Otherwise the Soundex similarity decides
        /// exactMatch, and partialMatch is true even when the strings are not similar.
        /// </summary>
        private (bool exactMatch, bool partialMatch) IsTextMatch(string source, string match, bool stripText = false)
        {
            if (source.Equals(match, StringComparison.CurrentCultureIgnoreCase))
                return (true, false);
            
            if (stripText)
            {
                var dashIdx = match.IndexOf(" - ");
                if (dashIdx != -1)
                {
                    var trimmed = match.Substring(0, dashIdx).Trim();
                    if (source.Equals(trimmed, StringComparison.CurrentCultureIgnoreCase))
                        return (true, false);
                }
            }
            
            var soundex = new Phonix.Soundex();
            var arr = new string[] { source, match };
            return (soundex.IsSimilar(arr), true);
        }

        /// <summary>
        /// The tolerance is inclusive: 200 s against 220 s matches, while 200 s against 221 s does
        /// not.
        /// </summary>
        private bool DurationMatch(int source, int dest) => Math.Abs(source - dest) <= 20;

    }
}
