/*
 * Imports a Spotify playlist into the local library as a new playlist. ReadSpotifyPlaylists
 * fetches every page of the current user's playlists into _rawPlaylists, and RefreshWithFilter
 * publishes the subset whose names contain FilterString. ReadSpotifyTracks pairs each track of a
 * chosen playlist with a library track from the shared TracksCache, filling Matches plus two row
 * collections, DisplaySource and DisplayMatches, whose rows line up by Index. The user can
 * override a row through SelectTrackCommand, and CreatePlaylistCommand saves every matched row
 * under PlaylistName. The Spotify calls use _accessToken, which VerifySpotifyCredentials sets, so
 * it has to run before them.
 */
using System.Collections.ObjectModel;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Models.Types;
using Helium.App.Features.SelectItemWindow;
using Helium.App.Types;
using Phonix;
using SpotifyAPI.Web;
using Telerik.Windows.Controls;
using HeliumNet.App.Helpers;

namespace Helium.App.ViewModels
{
    public class ImportSpotifyViewModel : ViewModelBase
    {
        /// <summary>
        /// Invoked once the playlist has been created; a null value is tolerated.
        /// </summary>
        public Action CloseAction { get; set; }

        public RelayCommand SelectTrackCommand { get; }

        public RelayCommand CreatePlaylistCommand { get; }

        public RelayCommand ReadPlaylistsCommand { get; }

        /// <summary>
        /// Applied by RefreshWithFilter as a case-insensitive substring; the empty default keeps
        /// every playlist. It is a field, so setting it raises no notification and callers must
        /// call RefreshWithFilter themselves.
        /// </summary>
        public string FilterString = string.Empty;

        /// <summary>
        /// Token given to every SpotifyClient this class creates; empty until
        /// VerifySpotifyCredentials or its callback fills it.
        /// </summary>
        string _accessToken = string.Empty;

        public ImportSpotifyViewModel()
        {
            ReadPlaylistsCommand = new RelayCommand(async _ =>
            {
                await ReadSpotifyPlaylists();
            });

            SelectTrackCommand = new RelayCommand(o =>
            {
                List<HeliumTrack> res = SelectItemWindow.SelectTracks();

                // OK with nothing selected returns an empty list, which changes nothing.
                if (res != null && res.Count > 0)
                {
                    // Only the first selected library track is used; any further selections are
                    // ignored.
                    HeliumTrack heliumTrack = res.FirstOrDefault();
                    // The command parameter is the row's Index (unmatched rows all carry Id -1).
                    SpotifyDisplayTrack? selectedSourceTrack = DisplayMatches.FirstOrDefault(x => x.Index == (int)o);

                    if (selectedSourceTrack != null)
                    {
                        // The DisplayMatches row is overwritten in place, while the DisplaySource
                        // row beside it stays as it was. Diff and Score keep their earlier values.
                        selectedSourceTrack.Artist = heliumTrack.Artist;
                        selectedSourceTrack.Title = heliumTrack.Title;
                        selectedSourceTrack.Duration = heliumTrack.Songlength;
                        // DetailId becomes the row's Id, which CreatePlaylistCommand requires to
                        // be positive before it includes the row.
                        selectedSourceTrack.Id = heliumTrack.DetailId;
                        selectedSourceTrack.Match = true;
                    }
                }
            });

            // Can execute only while PlaylistName is non-empty. If no playlist's tracks have been
            // read yet, there are no rows and nothing happens.
            CreatePlaylistCommand = new RelayCommand(async _ =>
            {
                if (_displayMatches == null)
                {
                    return;
                }

                var playlistBusiness = ServiceLocator.Instance.PlaylistBusiness;
                // The playlist is created before any rows are checked, so it exists even when no
                // row qualifies.
                int playlistId = playlistBusiness.CreatePlaylist(_playlistName);
                List<HeliumTrack> tracks = [];

                foreach (var match in _displayMatches)
                {
                    // Unmatched placeholder rows carry Id -1 and are left out; an Id of 0 is left
                    // out too.
                    if (match.Id > 0)
                    {
                        // The track is identified by DetailId alone.
                        tracks.Add(new HeliumTrack { DetailId = match.Id });
                    }
                }

                await playlistBusiness.AddTracksToPlaylistAsync(playlistId, tracks);

                // Listeners learn of the new playlist through the event aggregator, dispatched on
                // the UI thread, before the window closes.
                GeneralAppHelpers.InvokeOnUiThread(() =>
                {
                    ServiceLocator.Instance.EventAggregator.PublishAsync(new PlaylistCreatedEvent());
                });

                CloseAction?.Invoke();
            }, () => !string.IsNullOrEmpty(_playlistName));
        }

        /// <summary>
        /// Returns true when a token is held. If the auth helper invokes the callback, it copies
        /// SpotifyAuth.FetchedToken and reloads the playlists with that token.
        /// </summary>
        public async Task<bool> VerifySpotifyCredentials()
        {
            var spotifyCreds = await SpotifyAuth.VerifyAndGetCredentials(async () =>
            {
                _accessToken = SpotifyAuth.FetchedToken;
                await ReadSpotifyPlaylists();
            });

            // Item2 of the result is taken as the current token; an empty value makes the method
            // return false.
            _accessToken = spotifyCreds.Item2;

            return !string.IsNullOrEmpty(_accessToken);
        }

        #region Properties

        private string _playlistName;

        public string PlaylistName
        {
            get => _playlistName;
            set
            {
                _playlistName = value;
                OnPropertyChanged(nameof(PlaylistName));
            }
        }
        
        private ObservableCollection<SpotifyDisplayTrack> _displaySource;

        public ObservableCollection<SpotifyDisplayTrack> DisplaySource
        {
            get => _displaySource;
            set
            {
                _displaySource = value;
                OnPropertyChanged(nameof(DisplaySource));
            }
        }

        private ObservableCollection<SpotifyDisplayTrack> _displayMatches;

        public ObservableCollection<SpotifyDisplayTrack> DisplayMatches
        {
            get => _displayMatches;
            set
            {
                _displayMatches = value;
                OnPropertyChanged(nameof(DisplayMatches));
            }
        }

        private ObservableCollection<MatchItem> _matches;

        public ObservableCollection<MatchItem> Matches
        {
            get => _matches;
            set
            {
                _matches = value;
                OnPropertyChanged(() => Matches);
            }
        }

        private ObservableCollection<SpotifyTrack> _spotifyTracks;

        public ObservableCollection<SpotifyTrack> SpotifyTracks
        {
            get => _spotifyTracks;
            set
            {
                _spotifyTracks = value;
                OnPropertyChanged(() => SpotifyTracks);
            }
        }

        /// <summary>
        /// Unfiltered list from the last ReadSpotifyPlaylists call; RefreshWithFilter reads it and
        /// never changes it.
        /// </summary>
        private List<SpotifyPlaylist> _rawPlaylists;

        private ObservableCollection<SpotifyPlaylist> _spotifyPlaylists;

        /// <summary>
        /// Before any playlists have been read, this does nothing. A new collection is assigned
        /// rather than the old one being edited, so the setter raises a change notification for the
        /// bound view.
        /// </summary>
        public void RefreshWithFilter()
        {
            if (_rawPlaylists == null)
            {
                return;
            }

            List<SpotifyPlaylist> tmpPlaylists = [];

            foreach (var pl in _rawPlaylists)
            {
                // Uses the current culture, ignoring case; a filter of "rock" keeps both "Classic
                // Rock" and "ROCKABILLY".
                if (pl.Name.Contains(FilterString, StringComparison.CurrentCultureIgnoreCase))
                {
                    tmpPlaylists.Add(pl);
                }
            }

            var tmp = new ObservableCollection<SpotifyPlaylist>();
            foreach (var pl in tmpPlaylists)
            {
                tmp.Add(pl);
            }
            SpotifyPlaylists = tmp;
        }

        public ObservableCollection<SpotifyPlaylist> SpotifyPlaylists
        {
            get => _spotifyPlaylists;
            set
            {
                _spotifyPlaylists = value;
                OnPropertyChanged(() => SpotifyPlaylists);
            }
        }

        #endregion

        #region Matching algorithm

        /// <summary>
        /// Collects all pages of the current user's playlists, keeping only name and id, then
        /// applies the current filter. There is no catch here, so a failing Spotify call throws to
        /// the caller.
        /// </summary>
        public async Task ReadSpotifyPlaylists()
        {
            var playlists = new List<SpotifyPlaylist>();

            var spotify = new SpotifyClient(_accessToken);
            var getPlaylistRequest = await spotify.Playlists.CurrentUsers();
            IList<FullPlaylist> allPlaylists = await spotify.PaginateAll(getPlaylistRequest);

            foreach (var pl in allPlaylists)
            {
                playlists.Add(new SpotifyPlaylist(pl.Name, pl.Id));
            }

            _rawPlaylists = playlists.ToList();
            RefreshWithFilter();
        }

        /// <summary>
        /// Matches every full track of the playlist against the library, then replaces Matches,
        /// DisplaySource (the Spotify side) and DisplayMatches (the library side) together. Row x
        /// of each display collection comes from matches[x]. If the fetched playlist has no item
        /// page, none of them is replaced.
        /// </summary>
        public async Task ReadSpotifyTracks(SpotifyPlaylist playlist)
        {
            var spotify = new SpotifyClient(_accessToken);
            var pls = await spotify.Playlists.Get(playlist.Id);
            var requestToGetPlaylistItems = pls.Items;
            
            if (requestToGetPlaylistItems == null)
            {
                return;
            }

            IList<PlaylistTrack<IPlayableItem>> playlistItems = await spotify.PaginateAll(requestToGetPlaylistItems);

            List<MatchItem> matches = [];
            // Counts only the full tracks that are kept, so it equals each item's position in
            // matches.
            int iterator = 0;

            foreach (PlaylistTrack<IPlayableItem> item in playlistItems)
            {
                // Items that are not full tracks are skipped, and later items are still matched.
                if (item.Track is not FullTrack track)
                {
                    continue;
                }

                List<string> artists = track.Artists.Select(artist => artist.Name).ToList();

                // The source track receives iterator in the argument where CalculateDiff passes
                // DetailId. Durations are whole seconds, truncated: 215999 ms becomes 215.
                MatchItem matchItem = new MatchItem
                {
                    SourceTrack = new SpotifyTrack(
                        SpotifyHelpers.FlattenArtists(track.Artists),
                        track.Name,
                        track.DurationMs / 1000,
                        iterator,
                        artists,
                        0,
                        0
                    )
                };

                var heliumMatch = GetHeliumMatches(matchItem.SourceTrack);
                matchItem.MatchTrack = heliumMatch.Track;

                // A positive score means a library track was found. The 100 or 80 from
                // GetHeliumMatches is then dropped in favour of the duration-based CalculateScore
                // result. The rebuilt track keeps Artist, Title, Duration, Id and Diff, and its
                // artist list is null.
                if (heliumMatch.Score > 0)
                {
                    var res = CalculateScore(matchItem.SourceTrack, matchItem.MatchTrack);
                    int tmp = res.Score;

                    matchItem.MatchTrack = new SpotifyTrack(
                        matchItem.MatchTrack.Artist,
                        matchItem.MatchTrack.Title,
                        matchItem.MatchTrack.Duration,
                        matchItem.MatchTrack.Id,
                        null,
                        matchItem.MatchTrack.Diff,
                        tmp
                    );
                }

                matches.Add(matchItem);
                iterator++;
            }

            ObservableCollection<MatchItem> matchMatches = [];
            foreach (var m in matches)
            {
                matchMatches.Add(m);
            }
            Matches = matchMatches;

            {
                // Row x here and row x in DisplayMatches below share Index x, which is how
                // SelectTrackCommand finds the row to overwrite.
                List<SpotifyDisplayTrack> displaySource = [];
                for (int x = 0; x < matches.Count; x++)
                {
                    MatchItem item = matches[x];
                    displaySource.Add(ToDisplayTrack(item.SourceTrack, x));
                }

                var tmp = new ObservableCollection<SpotifyDisplayTrack>();
                foreach (var d in displaySource)
                {
                    tmp.Add(d);
                }
                DisplaySource = tmp;
            }

            {
                List<SpotifyDisplayTrack> displayMatches = [];
                for (int x = 0; x < matches.Count; x++)
                {
                    MatchItem item = matches[x];
                    // A null MatchTrack becomes a placeholder row with Id -1.
                    displayMatches.Add(ToDisplayTrack(item.MatchTrack, x));
                }

                var tmp = new ObservableCollection<SpotifyDisplayTrack>();
                foreach (var d in displayMatches)
                {
                    tmp.Add(d);
                }
                DisplayMatches = tmp;
            }
        }

        /// <summary>
        /// Grades a match by how far its duration strays from the Spotify track's, as a percentage:
        /// Diff / source Duration * 100. Each band costs more points. For example, 3 s off a 200 s
        /// track is 1.5%, which misses the &lt; 1.5 band and lands in &lt; 2, giving 80. The caller
        /// uses only Score.
        /// </summary>
        private static (int Score, double Divergence) CalculateScore(SpotifyTrack sourceTrack, SpotifyTrack matchTrack)
        {
            double divergence = (double)matchTrack.Diff / sourceTrack.Duration;
            divergence *= 100;
            int score = 100;

            // Identical durations give the full 100.
            if (divergence <= 0)
            {
                return (score, divergence);
            }

            if (divergence < 0.5)
            {
                score -= 5;
            }
            else if (divergence < 1)
            {
                score -= 10;
            }
            else if (divergence < 1.5)
            {
                score -= 15;
            }
            else if (divergence < 2)
            {
                score -= 20;
            }
            else if (divergence < 2.5)
            {
                score -= 30;
            }
            else if (divergence < 3)
            {
                score -= 40;
            }
            else if (divergence < 4.5)
            {
                score -= 50;
            }
            else if (divergence < 8)
            {
                score -= 60;
            }
            else if (divergence < 15)
            {
                score -= 70;
            }
            else if (divergence < 215)
            {
                score -= 80;
            }

            return (score, divergence);
        }

        /// <summary>
        /// Turns a track into the display row at position iterator. A null track, meaning no
        /// library match, gives a row with Id -1 and Match false, which CreatePlaylistCommand
        /// skips.
        /// </summary>
        private static SpotifyDisplayTrack ToDisplayTrack(SpotifyTrack? source, int iterator)
        {
            if (source == null)
            {
                return new SpotifyDisplayTrack { Index = iterator, Id = -1, Match = false };
            }

            return new SpotifyDisplayTrack
            {
                Artist = source.Artist,
                Title = source.Title,
                Duration = source.Duration,
                Id = source.Id,
                Diff = source.Diff,
                Index = iterator,
                Score = source.Score,
                Match = true
            };
        }

        /// <summary>
        /// Finds library tracks by artist and stops at the first rule that yields anything. The
        /// first rule is case-insensitive equality with the track's Artist string. When several
        /// artists are credited, each name is then tried as a substring in credit order, and the
        /// first name with hits wins. Last, every cached track is compared by Soundex against the
        /// first credited artist. The result can be empty.
        /// </summary>
        private static List<HeliumTrack> GetArtistMatches(SpotifyTrack source)
        {
            var tracksCache = ServiceLocator.Instance.TracksCache;
            var artists = tracksCache.GetManyByExpression(x =>
                x.Value.Artist.Equals(source.Artist, StringComparison.CurrentCultureIgnoreCase)
            ).ToList();

            if (artists.Count == 0 && source.Artists.Count > 1)
            {
                foreach (var term in source.Artists)
                {
                    artists = tracksCache.GetManyByExpression(x =>
                        x.Value.Artist.Contains(term, StringComparison.CurrentCultureIgnoreCase)
                    ).ToList();

                    if (artists.Count != 0)
                    {
                        break;
                    }
                }
            }

            if (artists.Count == 0)
            {
                List<HeliumTrack> tmp = [];
                Soundex phoneticSearch = new Soundex();

                foreach (var value in tracksCache.Data.Values)
                {
                    if (phoneticSearch.IsSimilar(value.Artist, source.Artists.First()))
                    {
                        tmp.Add(value);
                    }
                }

                return tmp;
            }

            return artists.Select(x => x.Value).ToList();
        }

        /// <summary>
        /// Wraps each library track as a SpotifyTrack carrying its absolute duration gap to the
        /// source in seconds. For example, 240 against 236 gives Diff 4. Score stays 0.
        /// </summary>
        private static List<SpotifyTrack> CalculateDiff(SpotifyTrack source, IEnumerable<HeliumTrack> matches)
        {
            var tmp = new List<SpotifyTrack>();
            foreach (var match in matches)
            {
                int diff = Math.Abs(source.Duration - match.Songlength);
                tmp.Add(new SpotifyTrack(match.Artist, match.Title, match.Songlength, match.DetailId, null, diff, 0));
            }

            return tmp;
        }

        /// <summary>
        /// Picks the candidate with the smallest Diff; ties keep input order because OrderBy is
        /// stable. Null or empty input gives null.
        /// </summary>
        private static SpotifyTrack? BestMatch(List<SpotifyTrack>? source)
        {
            if (source?.Count > 0)
            {
                return source.OrderBy(x => x.Diff).First();
            }

            return null;
        }

        /// <summary>
        /// Among the artist's tracks, keeps those whose title equals the Spotify title ignoring
        /// case; the one closest in duration wins, or null when none match.
        /// </summary>
        private static SpotifyTrack? GetExactTitleMatch(SpotifyTrack source, List<HeliumTrack> artistTracks)
        {
            var travelTitle = artistTracks.Where(x =>
                x.Title.Equals(source.Title, StringComparison.CurrentCultureIgnoreCase)
            );
            return BestMatch(CalculateDiff(source, travelTitle));
        }

        /// <summary>
        /// Looser title matching, used once the exact pass has failed. Text matches on the part
        /// before " - " score 100 and phonetic matches score 80; (null, 0) means nothing was found.
        /// </summary>
        private static (SpotifyTrack Track, int Score) GetInexactMatches(SpotifyTrack source, List<HeliumTrack> artistTracks)
        {
            Soundex phoneticSearch = new Soundex();

            // A title such as "Song - Live" is cut to "Song". That term is tried as an equal
            // title, then as a substring of a library title, then as containing a library title,
            // and finally by Soundex, stopping at the first step that finds candidates.
            if (source.Title.IndexOf(" - ", StringComparison.Ordinal) > -1)
            {
                var term = source.Title.Substring(0, source.Title.IndexOf(" - ", StringComparison.Ordinal)).Trim();
                var titles = artistTracks.Where(x =>
                    x.Title.Equals(term, StringComparison.CurrentCultureIgnoreCase)
                ).ToList();

                if (titles.Count == 0)
                {
                    titles = artistTracks.Where(x =>
                        x.Title.Contains(term, StringComparison.CurrentCultureIgnoreCase)
                    ).ToList();
                    
                    if(titles.Count == 0)
                    {
                        titles = artistTracks.Where(x => term.Contains(x.Title, StringComparison.CurrentCultureIgnoreCase)).ToList();
                    }               

                    if (titles.Count == 0)
                    {
                        var tmp = new List<HeliumTrack>();
                        foreach (var track in artistTracks)
                        {
                            if (phoneticSearch.IsSimilar(track.Title, term))
                            {
                                tmp.Add(track);
                            }
                        }

                        if (tmp.Count > 0)
                        {
                            return (BestMatch(CalculateDiff(source, tmp)), 80);
                        }

                        return (null, 0);
                    }
                }

                if (titles.Count == 0)
                {
                    return (null, 0);
                }

                return (BestMatch(CalculateDiff(source, titles)), 100);
            }
            else
            {
                // Without the separator only Soundex is used, against the library title first and
                // then its AggregatedTitleString, so each track is added at most once.
                var tmp = new List<HeliumTrack>();
                
                foreach (var track in artistTracks)
                {
                    if (phoneticSearch.IsSimilar(track.Title, source.Title))
                    {
                        tmp.Add(track);
                    }
                    else if (phoneticSearch.IsSimilar(track.AggregatedTitleString, source.Title))
                    {
                        tmp.Add(track);
                    }
                }
                
                if (tmp.Count == 0)
                {
                    return (null, 0);
                }
                else
                {
                    return (BestMatch(CalculateDiff(source, tmp)), 80);
                }
            }
        }

        /// <summary>
        /// Picks one library track for a Spotify track: artist candidates first, then an exact
        /// title match scored 100, then the inexact rules. A null track with score 0 means no
        /// match, which becomes an unmatched row.
        /// </summary>
        private static (SpotifyTrack? Track, int Score) GetHeliumMatches(SpotifyTrack source)
        {
            var artistTracks = GetArtistMatches(source);

            if (artistTracks.Count == 0)
            {
                return (null, 0);
            }

            var tmp = GetExactTitleMatch(source, artistTracks);

            if (tmp != null)
            {
                return (tmp, 100);
            }

            var (track, score) = GetInexactMatches(source, artistTracks);

            if (track != null)
            {
                return (track, score);
            }

            return (null, 0);
        }

        #endregion
    }
}
