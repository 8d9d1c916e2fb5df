/*
 * Reads the signed-in user's Spotify playlists, filters them by name, and for a chosen playlist
 * pairs each Spotify track with a candidate from the local tracks cache. VerifySpotifyCredentials
 * stores the access token that ReadSpotifyPlaylists and ReadSpotifyTracks both use, so it has to
 * succeed before either one can reach Spotify. ReadSpotifyTracks looks up each track by artist,
 * then by title, then by duration difference. It publishes three collections that line up row for
 * row. The user can replace a row's match through SelectTrackCommand. CreatePlaylistCommand then
 * builds a local playlist from every row that has a positive Id, broadcasts PlaylistCreated and
 * closes the window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Helium.App.Features.SelectItemWindow;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.Business.Interfaces;
using Helium17.App.Classes;
using HeliumNet.App.Helpers;
using Newtonsoft.Json;
using Phonix;
using SpotifyAPI.Web;
using Telerik.Windows.Controls;

namespace HeliumNet.App.ViewModels
{
    /// <summary>
    /// View model behind the Spotify import window, holding the playlist list and the source/match
    /// grids.
    /// </summary>
    public class ImportSpotifyViewModel : ViewModelBase
    {
        #region Private members

        /// <summary>
        /// Name given to the created playlist; CreatePlaylistCommand can only execute while this is
        /// non-empty.
        /// </summary>
        private string _playlistName;
        /// <summary>
        /// Row i here and row i in _displayMatches come from the same kept Spotify track and share
        /// Index i.
        /// </summary>
        private ObservableCollection<SpotifyDisplayTrack> _displaySource;
        private ObservableCollection<SpotifyDisplayTrack> _displayMatches;
        private ObservableCollection<MatchItem> _matches;

        private ObservableCollection<SpotifyTrack> _spotifyTracks;

        /// <summary>
        /// Unfiltered playlists from the last read; stays null until the first read, and
        /// RefreshWithFilter treats that as nothing to show.
        /// </summary>
        List<SpotifyPlaylist> _rawPlaylists;

        /// <summary>
        /// Filtered view of _rawPlaylists, rebuilt by RefreshWithFilter.
        /// </summary>
        private ObservableCollection<SpotifyPlaylist> _spotifyPlaylists;

        #endregion Private members

        #region Public properties

        public string PlaylistName { get => _playlistName; set { _playlistName = value; OnPropertyChanged(nameof(PlaylistName)); } }

        public ObservableCollection<SpotifyDisplayTrack> DisplaySource { get => _displaySource; set { _displaySource = value; OnPropertyChanged(nameof(DisplaySource)); } }

        public ObservableCollection<SpotifyDisplayTrack> DisplayMatches { get => _displayMatches; set { _displayMatches = value; OnPropertyChanged(nameof(DisplayMatches)); } }

        public ObservableCollection<MatchItem> Matches { get => _matches; set { _matches = value; OnPropertyChanged(()=>Matches); } }

        public ObservableCollection<SpotifyTrack> SpotifyTracks { get => _spotifyTracks; set { _spotifyTracks = value; OnPropertyChanged(() => SpotifyTracks); } }

        public ObservableCollection<SpotifyPlaylist> SpotifyPlaylists { get => _spotifyPlaylists; set { _spotifyPlaylists = value; OnPropertyChanged(() => SpotifyPlaylists); } }

        #endregion Public properties

        #region Commands

        public Action CloseAction { get; set; }
        public RelayCommand SelectTrackCommand { get; }
        public RelayCommand CreatePlaylistCommand { get; }
        public RelayCommand ReadPlaylistsCommand { get; }

        #endregion Commands

        #region Public methods

        public ImportSpotifyViewModel()
        {
            // Reloads playlists with whatever token is currently stored in accessToken.
            ReadPlaylistsCommand = new RelayCommand(async (o) =>
            {
                await ReadSpotifyPlaylists();
            });

            SelectTrackCommand = new RelayCommand((o) =>
            {
                // Only the first selected track is used even if several are returned.
                var result = SelectItemWindow.SelectTracks();

                if (result != null && result.Count > 0)
                {
                    var newTrack = result.FirstOrDefault();

                    // The command parameter is the row's Index (unmatched rows all carry Id -1).
                    var original = DisplayMatches.FirstOrDefault(x => x.Index == (int)o);

                    // Overwrites the placeholder or previous match in place; a positive DetailId
                    // makes CreatePlaylistCommand include this row.
                    original.Artist = newTrack.Artist;
                    original.Title = newTrack.Title;
                    original.Duration = newTrack.Songlength;
                    original.Id = newTrack.DetailId;
                    original.Match = true;
                }
            });

            CreatePlaylistCommand = new RelayCommand(async (o) =>
            {
                var playlistBusiness = ServiceLocator.Instance.PlaylistBusiness;

                // The playlist is created before any tracks are collected, and the returned id
                // then receives them.
                var newPlaylistId = playlistBusiness.CreatePlaylist(_playlistName, -1, false);

                var toAdd = new List<HeliumTrack>();

                // Unmatched rows carry Id -1 and are skipped; kept tracks follow the display
                // order.
                foreach (var track in _displayMatches)
                {
                    if (track.Id > 0)
                    {
                        toAdd.Add(new HeliumTrack() { DetailId = track.Id});
                    }
                }

                await playlistBusiness.AddTracksToPlaylistAsync(newPlaylistId, toAdd);

                // The broadcast runs through the UI dispatcher, and Invoke waits for it before the
                // window is closed.
                GeneralAppHelpers.CurrentDispatcher.Invoke(() =>
                {
                    Helium.App.Classes.EventBroadcaster.Instance.BroadcastEvent(Helium.App.Types.EventTypes.PlaylistCreated);

                });

                CloseAction?.Invoke();

            }, () => !string.IsNullOrEmpty(_playlistName));
        }

        /// <summary>
        /// Matched case-insensitively with Contains; an empty string matches every playlist name.
        /// </summary>
        public string FilterString = string.Empty;
        private string accessToken = string.Empty;

        public async Task<bool> VerifySpotifyCredentials()
        {
            // The callback stores the freshly fetched token and reloads playlists; after the
            // await, the token is overwritten with the second item of the returned credentials.
            var credentials = await SpotifyAuth.VerifyAndGetCredentials(async () =>
            {
                accessToken = SpotifyAuth.FetchedToken;

                await ReadSpotifyPlaylists();

            });

            accessToken = credentials.Item2;

            // A non-empty token counts as verified.
            return !string.IsNullOrEmpty(accessToken);
        }

        public void RefreshWithFilter()
        {
            if (_rawPlaylists == null)
            {
                return;
            }

            var filtered = new List<SpotifyPlaylist>();

            foreach (var playlist in _rawPlaylists)
            {
                // Current-culture, case-insensitive substring test, so the filter "rock" matches
                // "Classic Rock".
                if(playlist.name.Contains(FilterString, StringComparison.CurrentCultureIgnoreCase))
                {
                    filtered.Add(playlist);
                }
            }

            // Replacing the collection rather than mutating it raises the property change that the
            // binding listens to.
            SpotifyPlaylists = new ObservableCollection<SpotifyPlaylist>(filtered);
        }

        public async Task ReadSpotifyPlaylists()
        {
            // A new client is built for each read, using the stored token.
            var spotify = new SpotifyClient(accessToken);

            var playlists = await spotify.Playlists.CurrentUsers();

            // PaginateAll fetches every page, not just the first page returned by CurrentUsers.
            var listResult = await spotify.PaginateAll(playlists);

            var listPlist = new List<SpotifyPlaylist>();

            foreach (var playlist in listResult)
            {
                listPlist.Add(new SpotifyPlaylist ( playlist.Name , playlist.Id ));
            }

            // Keeps a copy of the unfiltered list, then reapplies the current filter to the new
            // data.
            _rawPlaylists = new List<SpotifyPlaylist>(listPlist);

            RefreshWithFilter();
        }

        public async Task ReadSpotifyTracks(SpotifyPlaylist playlist)
        {
            var spotify = new SpotifyClient(accessToken);

            // The full playlist is fetched, and its Tracks page is then paginated to get every
            // item.
            var fullPlaylist = await spotify.Playlists.Get(playlist.id);

            var tracks = fullPlaylist.Tracks;

            var listResult = await spotify.PaginateAll(tracks);

            var lstSpotifyTracks = new List<MatchItem>();
            
            // Counts only kept tracks, so it matches the row index used in the display lists.
            var iterator = 0;

            foreach (var track in listResult)
            {
                FullTrack playlistTrack = track.Track as FullTrack;

                // Items that are not full tracks, such as episodes, are skipped without advancing
                // iterator.
                if (playlistTrack == null)
                {
                    continue;
                }

                var artistNames = playlistTrack.Artists
                .Select(artist => artist.Name)
                .ToList();

                // Duration is stored in whole seconds through integer division, so 215999 ms
                // becomes 215.
                var matchItem = new MatchItem()
                {
                    SourceTrack = new SpotifyTrack(SpotifyHelpers.FlattenArtists(playlistTrack.Artists), playlistTrack.Name, playlistTrack.DurationMs / 1000, iterator, artistNames)
                };

                (matchItem.MatchTrack, var result) = GetHeliumMatches(matchItem.SourceTrack);

                // The strategy score only acts as a gate here: a found match is copied with the
                // duration score from CalculateScore, and its artists list becomes null.
                if (result > 0)
                {
                    (var newResult, double diffRatio) = CalculateScore(matchItem.SourceTrack, matchItem.MatchTrack);

                    matchItem.MatchTrack = new SpotifyTrack(matchItem.MatchTrack.artist, matchItem.MatchTrack.title, matchItem.MatchTrack.duration, matchItem.MatchTrack.id, null, matchItem.MatchTrack.diff, newResult);
                }

                lstSpotifyTracks.Add(matchItem);

                iterator++;
            }

            // Both display lists below are built from this same list with the same index, and a
            // missing match becomes a placeholder row.
            this.Matches = new ObservableCollection<MatchItem>(lstSpotifyTracks);

            var ldisplaySource = new List<SpotifyDisplayTrack>();

            for (int i = 0; i < lstSpotifyTracks.Count; i++)
            {
                var source = lstSpotifyTracks[i];
                ldisplaySource.Add(ToDisplayTrack(source.SourceTrack, i));
            }

            this.DisplaySource = new ObservableCollection<SpotifyDisplayTrack>(ldisplaySource);

            ldisplaySource = new List<SpotifyDisplayTrack>();

            for (int i = 0; i < lstSpotifyTracks.Count; i++)
            {
                var match = lstSpotifyTracks[i];
                ldisplaySource.Add(ToDisplayTrack(match.MatchTrack, i));
            }

            this.DisplayMatches = new ObservableCollection<SpotifyDisplayTrack>(ldisplaySource);

        }

        #endregion Public methods

        #region Private methods

        /// <summary>
        /// Scores a match by its duration difference as a percentage of the source length. A diff
        /// of 0 returns 100 at once; otherwise at most one band subtracts from 100. Example: diff 3
        /// s on a 200 s source gives 3/200*100 = 1.5, which falls in [1.5, 2) and scores 80. A diff
        /// of 1 s on the same source gives 0.5 and scores 90.
        /// </summary>
        private (int,double) CalculateScore(SpotifyTrack sourceTrack, SpotifyTrack matchTrack)
        {
            var diff = matchTrack.diff;
            // The cast keeps the fraction; integer division would drop it to 0 for any diff
            // shorter than the track.
            double result = (double)diff / sourceTrack.duration;
            result *= 100;

            int resultScore;

            if (result == 0)
            {
                resultScore = 100;
                return (resultScore, result);
            }

            resultScore = 100;

            if (result >= 0 && result < 0.5)
            {
                resultScore -= 5;
            }

            if (result >= 0.5 && result < 1)
            {
                resultScore -= 10;
            }
            if (result >= 1 && result < 1.5)
            {
                resultScore -= 15;
            }
            if (result >= 1.5 && result < 2)
            {
                resultScore -= 20;
            }
            if (result >= 2 && result < 2.5)
            {
                resultScore -= 30;
            }
            if (result >= 2.5 && result < 3)
            {
                resultScore -= 40;
            }
            if (result >= 3 && result < 4.5)
            {
                resultScore -= 50;
            }
            if (result >= 4.5 && result < 8)
            {
                resultScore -= 60;
            }
            if (result >= 8 && result < 15)
            {
                resultScore -= 70;
            }
            if (result >= 15 && result < 215)
            {
                resultScore -= 80;
            }

            return (resultScore, result);
        }

        /// <summary>
        /// A null match becomes an unmatched row with Id -1 and Match false but keeps its Index, so
        /// SelectTrackCommand can still find it.
        /// </summary>
        private SpotifyDisplayTrack ToDisplayTrack(SpotifyTrack source, int iterator)
        {
            if (source == null)
            {
                return new SpotifyDisplayTrack() { Index = iterator, Id = -1, Match = false };
            }

            return new SpotifyDisplayTrack() { Artist = source.artist, Title = source.title, Duration = source.duration, Id = source.id, Diff = source.diff, Index = iterator, Score = source.score, Match = true };
        }

        /// <summary>
        /// Finds cached tracks by artist in up to three tiers, each tried only if the previous one
        /// found nothing. First, the flattened artist string is matched exactly, ignoring case.
        /// Next, for multi-artist tracks, each artist is tested in turn as a substring of the
        /// cached artist, stopping at the first that hits. Last, the whole cache is scanned for
        /// artists that sound similar to the first Spotify artist by Soundex.
        /// </summary>
        private List<HeliumTrack> GetArtistMatches(SpotifyTrack source)
        {
            var tracksCache = ServiceLocator.Instance.TracksCache;

            var artistTracks = tracksCache.GetManyByExpression(x => x.Value.Artist.Equals(source.artist, StringComparison.CurrentCultureIgnoreCase));

            if (!artistTracks.Any() && source.artists.Count > 1)
            {
                foreach (var artist in source.artists)
                {
                    artistTracks = tracksCache.GetManyByExpression(x => x.Value.Artist.Contains(artist, StringComparison.CurrentCultureIgnoreCase));

                    if (artistTracks.Any())
                    {
                        break;
                    }
                }
            }


            if (!artistTracks.Any())
            {
                var newArtists = new List<HeliumTrack>();

                var soundEx = new Soundex();

                foreach (var cachedTrack in tracksCache.Data.Values)
                {
                    if (soundEx.IsSimilar(cachedTrack.Artist, source.artists.First()))
                    {
                        newArtists.Add(cachedTrack);
                    }

                }

                return newArtists;
            }

            return artistTracks.Select(x => x.Value).ToList();
        }

        /// <summary>
        /// Turns candidates into SpotifyTrack records carrying the absolute difference in seconds,
        /// e.g. a source of 215 and a cached 212 give diff 3; score is left at 0.
        /// </summary>
        private List<SpotifyTrack> CalculateDiff(SpotifyTrack source, IEnumerable<HeliumTrack> matches)
        {
            var newList = new List<SpotifyTrack>();

            foreach (var match in matches)
            {
                var diff = Math.Abs(source.duration - match.Songlength);
                newList.Add(new SpotifyTrack(match.Artist, match.Title, match.Songlength, match.DetailId, null, diff,0));
            }

            return newList;
        }

        /// <summary>
        /// Picks the smallest duration difference; OrderBy is stable, so ties go to the earliest
        /// candidate, and an empty list yields null.
        /// </summary>
        private SpotifyTrack BestMatch(List<SpotifyTrack> source)
        {
            if (source.Any())
            {
                return source.OrderBy(x => x.diff).First();
            }
            return null;
        }

        #region Strategies

        /// <summary>
        /// Title must equal the Spotify title, ignoring case; of those, the closest duration wins.
        /// </summary>
        private SpotifyTrack GetExactTitleMatch(SpotifyTrack source, List<HeliumTrack> artistTracks)
        {
            var matches = artistTracks.Where(x => x.Title.Equals(source.title, StringComparison.CurrentCultureIgnoreCase));
            var exacts = CalculateDiff(source, matches);

            return BestMatch(exacts);
        }
        
        /// <summary>
        /// Returns a candidate with score 100 when it matches on a title fragment, 80 when it
        /// matches by Soundex, or (null, 0). Titles containing " - " are cut to the text before the
        /// separator and tried by equality, containment both ways, and then Soundex. Other titles
        /// go straight to Soundex against the cached Title or its AggregatedTitleString.
        /// </summary>
        private (SpotifyTrack,int) GetInexactMatches(SpotifyTrack source, List<HeliumTrack> artistTracks)
        {
            var soundEx = new Soundex();

            if (source.title.IndexOf(" - ") > -1)
            {
                // For example, "Song Name - Live" becomes "Song Name".
                var subTitle = source.title.Substring(0, source.title.IndexOf(" - ")).Trim();

                var matches = artistTracks.Where(x => x.Title.Equals(subTitle, StringComparison.CurrentCultureIgnoreCase));

                if (!matches.Any())
                {
                    matches = artistTracks.Where(x => x.Title.Contains(subTitle, StringComparison.CurrentCultureIgnoreCase));

                    if (!matches.Any())
                    {
                        // Reverse containment catches cached titles shorter than the fragment,
                        // such as "Song" inside "Song Name".
                        matches = artistTracks.Where(x => subTitle.Contains(x.Title, StringComparison.CurrentCultureIgnoreCase));
                    }

                    if (!matches.Any())
                    {
                        var newMatches = new List<HeliumTrack>();

                        foreach (var cachedTrack in artistTracks)
                        {
                            if (soundEx.IsSimilar(cachedTrack.Title, subTitle))
                            {
                                newMatches.Add(cachedTrack);
                            }
                        }

                        if (!newMatches.Any())
                        {
                            return (null,0);
                        }

                        var inexacts = CalculateDiff(source, newMatches);

                        return (BestMatch(inexacts), 80);
                    }
                }

                if (!matches.Any())
                {
                    return (null,0);
                }

                var exacts = CalculateDiff(source, matches);

                return (BestMatch(exacts),100);
            }
            else
            {
                var newMatches = new List<HeliumTrack>();

                foreach (var cachedTrack in artistTracks)
                {
                    if (soundEx.IsSimilar(cachedTrack.Title, source.title))
                    {
                        newMatches.Add(cachedTrack);
                    }
                    else if (soundEx.IsSimilar(cachedTrack.AggregatedTitleString, source.title))
                    {
                        newMatches.Add(cachedTrack);
                    }
                }

                if (!newMatches.Any())
                {
                    return (null, 0);
                }

                var inexacts = CalculateDiff(source, newMatches);

                return (BestMatch(inexacts), 80);

            }
        }
        #endregion Strategies

        /// <summary>
        /// Tries the strategies in order: artist candidates, then exact title (100), then inexact
        /// title (100 or 80). The first non-null candidate wins, and (null, 0) means no match.
        /// </summary>
        private (SpotifyTrack,int) GetHeliumMatches(SpotifyTrack source)
        {
            var artistMatches = GetArtistMatches(source);

            if (!artistMatches.Any())
            {
                return (null, 0);
            }

            var exacts = this.GetExactTitleMatch(source, artistMatches);

            if (exacts != null)
            {
                return (exacts,100);
            }

            (var inexacts, int score) = this.GetInexactMatches(source, artistMatches);

            if (inexacts != null)
            {
                return (inexacts, score);
            }

            return (null, 0);

        }
        #endregion Private methods

    }
}
