/*
 * Serves the track views of a music library by keeping an in-memory track cache (TracksCache)
 * filled from the data-access layer and answering most queries from it. Loaders such as GetTracks
 * and GetTracksFromIds first ask the DAL for ordered detail ids, fetch full rows only for ids
 * missing from the cache, then rebuild the genre cache and attach genre and artist names to the
 * cached tracks. Results skip MixMaster tracks and get a running Index, and are sorted by a
 * Dynamic LINQ clause built from the active TrackViewTemplate. Edits such as ratings, favourites,
 * filenames, paths and removals go to the DAL and are mirrored into the cached HeliumTrack objects
 * so views stay current without reloading.
 */
using System;
using Helium.Business.Interfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Text;
using Helium.Models;
using Helium.App.Models;
using System.Linq.Dynamic.Core;
using Helium.Dal;
using Helium.Models.Types;
using NeonScripting;
using System.IO;
using Helium.Business.Caches;
using Helium.Business.Helpers;
using Helium.Dal.Interfaces;
using Helium.App.Interfaces;
using Helium.Abstractions.Interfaces;
using Helium.App.Models.Templates;
using Helium.Abstractions.Types;
using Helium.App.Models.Types;
using TagLib.Image;
using System.Diagnostics;
using System.Data;
using Helium.App.Models.Helpers;

namespace Helium.Business
{
    public partial class TrackViewBusiness : ITrackViewBusiness
    {
        // attributes
        private readonly ITrackViewDal _dal;
        private readonly ILog _log;
        private readonly ISmartPlaylist _smartPlaylist;
        private readonly IGeneralSettings _generalSettings;
        /// <summary>
        /// Filled only by RemoveTracksEx with the DAL's deleted artist names, and exposed through
        /// DeletedArtists until the next RemoveTracksEx call clears it.
        /// </summary>
        private readonly List<string> _deletedArtists = new List<string>();
        /// <summary>
        /// Filled only by RemoveTracksEx with the DAL's affected album ids, and exposed through
        /// ChangedAlbumIds; cleared at the start of each RemoveTracksEx call.
        /// </summary>
        private readonly List<int> _changedAlbumIds = new List<int>();
        /// <summary>
        /// Passed to every DAL track query made here; CacheAllTracksStartup sets it to true only
        /// around its own GetTracks call and then resets it, so all other loads run with false.
        /// </summary>
        private bool _isOptimized = false;
        /// <summary>
        /// Upper bound on how many cached tracks GetSimilarTracks collects before any
        /// caller-supplied limit is applied.
        /// </summary>
        private const int MAX_SIMILAR = 50;

        /// <summary>
        /// Lets GetTracksFromIds pick an ordering other than the template sort when template
        /// sorting is skipped; Album orders the result by album name.
        /// </summary>
        private enum CustomSort
        {
            None,
            Album
        }

        // construction
        public TrackViewBusiness(ITrackViewDal dal, ILog log, ISmartPlaylist smartPlaylist, IGeneralSettings generalSettings)
        {
            _dal = dal;
            _log = log;
            _generalSettings = generalSettings;
            _smartPlaylist = smartPlaylist;

            // configure log
            _log.SetClassName("TrackViewBusiness"); 
        }

        //
        // Methods
        //
        public int GetRatingForTrack(int detailId)
        {
            return _dal.GetRatingForTrack(detailId);
        }

        public HeliumTrack GetTrackById(int id)
        {
            // FirstOrDefault on the dictionary yields a default pair whose Value is null, so an
            // unknown id returns null; this scans every cached entry instead of using the key
            // lookup.
            return TracksCache.Tracks.Where(x => x.Value.DetailId == id).FirstOrDefault().Value;
        }

        public async Task<List<string>> UpdateRatingForTrack(HeliumTrack track, int newRating)
        {
            // Clamps the rating to the 0-255 range before saving, so for example 300 is stored as
            // 255 and -4 as 0.
            if (newRating < 0) newRating = 0;
            if (newRating > 255) newRating = 255;
            _log.Info("TB:NewRating:" + newRating);
            var res = await _dal.UpdateRatingForTrack(track, newRating);

            // must update cache
            HeliumTrack ctrack;
            // Only a track already in the cache is updated; an uncached track gets its new rating
            // when it is next loaded from the DAL.
            TracksCache.Tracks.TryGetValue(track.DetailId, out ctrack);
            if (ctrack != null)
            {
                ctrack.Rating = newRating;
            }
            
            return res;
        }

        public ObservableCollection<TrackGenre> Genres
        {
            // Builds a new collection from the DAL list on every read, so changes made to the
            // returned collection do not affect later reads.
            get { return new ObservableCollection<TrackGenre>(_dal.Genres); }
        }

        /// <summary>
        /// Loads full track rows through the DAL filter in arg and adds to the cache those not
        /// already in it. Nothing is fetched when arg is null or empty or when idList is empty.
        /// Without forceUseInStatement the ids only serve as the empty check and the whole arg
        /// filter is queried, relying on the ContainsKey test to skip tracks that are already
        /// cached.
        /// </summary>
        private void InternalCacheData(IEnumerable<int> idList, string arg, bool forceUseInStatement = false)
        {
            if (string.IsNullOrEmpty(arg)) return;

            // get the list of ids not yet in the cache
            List<int> idsNotCached = idList.ToList();

            if (idsNotCached.Count == 0) return; // nothing to do

            // if parametre forcing it used 
            if (forceUseInStatement)
            {
                // With forceUseInStatement the ids are appended as an IN clause, e.g. ids 4, 9 and
                // arg "(tblRating.User_ID = 1) " give "(tblRating.User_ID = 1)  AND
                // (tblDetail.detail_id IN (4,9)) ".
                string idstring = string.Join(",", idsNotCached);
                if (string.IsNullOrEmpty(arg))
                    arg = " (tblDetail.detail_id IN (" + idstring + ") ";
                else
                {
                    arg += " AND (tblDetail.detail_id IN (" + idstring + ")) ";
                }                
            }
            List<HeliumTrack> trackList = _dal.GetTracks(arg, _isOptimized);

            foreach (HeliumTrack track in trackList)
            {
                // Existing cache entries are kept as they are, so tracks returned again by the
                // query never replace the cached objects that views already hold.
                if (!TracksCache.Tracks.ContainsKey(track.DetailId))
                {
                    TracksCache.Tracks.Add(track.DetailId, track);
                }
            }
        }

        /// <summary>
        /// Evaluates each of the five user column templates against the track through the
        /// tag-to-string helper and stores the results in UserColumn1 to UserColumn5; an empty
        /// template clears its column to an empty string instead of calling the helper.
        /// </summary>
        private void InternalCalcUserFields(string userTemplate1, string userTemplate2, string userTemplate3, string userTemplate4, string userTemplate5, HeliumTrack track, Helium.Abstractions.Interfaces.TagToFilename.ITagToString tagToFilename)
        {
            // user fields
            if (string.IsNullOrEmpty(userTemplate1))
                track.UserColumn1 = string.Empty;
            else
                track.UserColumn1 = tagToFilename.ApplyStringTemplate(track, userTemplate1, false);

            if (string.IsNullOrEmpty(userTemplate2))
                track.UserColumn2 = string.Empty;
            else
                track.UserColumn2 = tagToFilename.ApplyStringTemplate(track, userTemplate2, false);

            if (string.IsNullOrEmpty(userTemplate3))
                track.UserColumn3 = string.Empty;
            else
                track.UserColumn3 = tagToFilename.ApplyStringTemplate(track, userTemplate3, false);

            if (string.IsNullOrEmpty(userTemplate4))
                track.UserColumn4 = string.Empty;
            else
                track.UserColumn4 = tagToFilename.ApplyStringTemplate(track, userTemplate4, false);

            if (string.IsNullOrEmpty(userTemplate5))
                track.UserColumn5 = string.Empty;
            else
                track.UserColumn5 = tagToFilename.ApplyStringTemplate(track, userTemplate5, false);
        }

        /// <summary>
        /// Recomputes the user columns of every cached track when the global switch is on and at
        /// least one of the five custom column templates is set. It indexes CustomTrackListColumns
        /// 0 to 4, so that list must hold at least five entries.
        /// </summary>
        public void CalculateAllUserTrackFields(Helium.Abstractions.Interfaces.TagToFilename.ITagToString tagToFilename)
        {
            if (HeliumGlobal.Instance.CalculateUserDefinedFields != null && HeliumGlobal.Instance.CalculateUserDefinedFields == true)
            {
                string userTemplate1 = HeliumGlobal.Instance.CustomTrackListColumns[0].Template;
                string userTemplate2 = HeliumGlobal.Instance.CustomTrackListColumns[1].Template;
                string userTemplate3 = HeliumGlobal.Instance.CustomTrackListColumns[2].Template;
                string userTemplate4 = HeliumGlobal.Instance.CustomTrackListColumns[3].Template;
                string userTemplate5 = HeliumGlobal.Instance.CustomTrackListColumns[4].Template;

                // Read as a whole, the condition is true when at least one of the five templates
                // is non-empty.
                if (!(string.IsNullOrEmpty(userTemplate1) && string.IsNullOrEmpty(userTemplate2) && string.IsNullOrEmpty(userTemplate3) && string.IsNullOrEmpty(userTemplate4)) || !string.IsNullOrEmpty(userTemplate5))
                {
                    // The keys are copied to a list first so the loop reads a fixed snapshot of
                    // ids while the tracks themselves are updated.
                    List<int> cachedIds = TracksCache.Tracks.Keys.ToList();
                    foreach (int id in cachedIds)
                    {
                        HeliumTrack track = TracksCache.Tracks[id];
                        InternalCalcUserFields(userTemplate1, userTemplate2, userTemplate3, userTemplate4, userTemplate5, track, tagToFilename);
                    }
                }
            }
        }

        /// <summary>
        /// Same calculation as CalculateAllUserTrackFields, but only for the given tracks, and it
        /// writes to the cached instance with the same DetailId rather than to the passed object;
        /// tracks not in the cache are skipped.
        /// </summary>
        public void CalculateUserTrackFields(Helium.Abstractions.Interfaces.TagToFilename.ITagToString tagToFilename, List<HeliumTrack> tracks)
        {
            if (HeliumGlobal.Instance.CalculateUserDefinedFields != null && HeliumGlobal.Instance.CalculateUserDefinedFields == true)
            {
                string userTemplate1 = HeliumGlobal.Instance.CustomTrackListColumns[0].Template;
                string userTemplate2 = HeliumGlobal.Instance.CustomTrackListColumns[1].Template;
                string userTemplate3 = HeliumGlobal.Instance.CustomTrackListColumns[2].Template;
                string userTemplate4 = HeliumGlobal.Instance.CustomTrackListColumns[3].Template;
                string userTemplate5 = HeliumGlobal.Instance.CustomTrackListColumns[4].Template;

                if (!(string.IsNullOrEmpty(userTemplate1) && string.IsNullOrEmpty(userTemplate2) && string.IsNullOrEmpty(userTemplate3) && string.IsNullOrEmpty(userTemplate4)) || !string.IsNullOrEmpty(userTemplate5))
                {
                    foreach (HeliumTrack track in tracks)
                    {
                        HeliumTrack cachedTrack;
                        TracksCache.Tracks.TryGetValue(track.DetailId, out cachedTrack);
                        if (cachedTrack != null)
                        {
                            // A failure on one track is logged and the loop goes on with the next,
                            // so one bad template result does not stop the rest.
                            try
                            {
                                InternalCalcUserFields(userTemplate1, userTemplate2, userTemplate3, userTemplate4, userTemplate5, cachedTrack, tagToFilename);
                            }
                            catch (Exception exx)
                            {
                                _log.Error(string.Format("CalculateUserTrackFields: {0}, st:{1}", exx.Message, exx.StackTrace), false);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the user columns straight onto the passed track objects without looking at the
        /// cache, for tracks that may not be cached; unlike CalculateUserTrackFields an exception
        /// here ends the whole loop.
        /// </summary>
        public void CalculateUserTrackFieldsNoCache(Helium.Abstractions.Interfaces.TagToFilename.ITagToString tagToFilename, List<HeliumTrack> tracks)
        {
            if (HeliumGlobal.Instance.CalculateUserDefinedFields != null && HeliumGlobal.Instance.CalculateUserDefinedFields == true)
            {
                string userTemplate1 = HeliumGlobal.Instance.CustomTrackListColumns[0].Template;
                string userTemplate2 = HeliumGlobal.Instance.CustomTrackListColumns[1].Template;
                string userTemplate3 = HeliumGlobal.Instance.CustomTrackListColumns[2].Template;
                string userTemplate4 = HeliumGlobal.Instance.CustomTrackListColumns[3].Template;
                string userTemplate5 = HeliumGlobal.Instance.CustomTrackListColumns[4].Template;

                if (!(string.IsNullOrEmpty(userTemplate1) && string.IsNullOrEmpty(userTemplate2) && string.IsNullOrEmpty(userTemplate3) && string.IsNullOrEmpty(userTemplate4)) || !string.IsNullOrEmpty(userTemplate5))
                {
                    foreach (HeliumTrack track in tracks)
                    {
                        InternalCalcUserFields(userTemplate1, userTemplate2, userTemplate3, userTemplate4, userTemplate5, track, tagToFilename);
                    }
                }
            }
        }

        /// <summary>
        /// Asks the DAL for the ordered ids matching arg, caches the missing tracks, then builds
        /// the result in DAL order from the cache. The numbered log lines record the elapsed
        /// milliseconds of each stage.
        /// </summary>
        private List<HeliumTrack> GetTracks(string arg)
        {
            Stopwatch st = new Stopwatch();
            st.Start();

            List<int> idList = _dal.GetTrackIds(arg, _isOptimized);
            _log.Info("GetTracks(1): " + st.ElapsedMilliseconds);
            st.Restart();

            // get the list of ids not yet in the cache
            List<int> idsNotCached = new List<int>(idList.Count);
            foreach (int id in idList)
            {
                // Collects only ids missing from the cache, so a fully cached library makes
                // InternalCacheData return without touching the DAL.
                if (!TracksCache.Tracks.ContainsKey(id)) idsNotCached.Add(id);
            }

            _log.Info("GetTracks(2): " + st.ElapsedMilliseconds);
            st.Restart();

            InternalCacheData(idsNotCached, arg);

            _log.Info("GetTracks(3): " + st.ElapsedMilliseconds);
            st.Restart();
            List<HeliumTrack> resultList = new List<HeliumTrack>(idList.Count);

            int index = 0;
            foreach (int id in idList)
            {
                HeliumTrack track;
                TracksCache.Tracks.TryGetValue(id, out track);

                // Ids that could not be loaded and MixMaster tracks are left out, and Index counts
                // only the tracks kept; with ids A, B (MixMaster) and C, A gets 0 and C gets 1.
                if (track != null && !track.MixMaster)
                {
                    track.Index = index;
                    resultList.Add(track);
                    index++;
                }
            }

            _log.Info("GetTracks(4): " + st.ElapsedMilliseconds);
            st.Restart();

            _log.Info("GetTracks(5): " + st.ElapsedMilliseconds);
            st.Restart();
            return resultList;
        }

        /// <summary>
        /// Rebuilds the genre and style caches from the DAL, clearing each one first so genres
        /// removed in the database also disappear here.
        /// </summary>
        private void GetGenres()
        {
            Stopwatch st = new Stopwatch();
            st.Start();
            List<HeliumGenre> genres = _dal.GetGenres();
            GenreCache.GenresCache.Clear();
            foreach (HeliumGenre item in genres.AsReadOnly())
            {
                GenreCache.GenresCache.Add(item.Id, item);
            }
            _log.Info("GetGenres: " + st.ElapsedMilliseconds);

            List<HeliumStyle> styles = _dal.GetStyles();
            GenreStyleCache.GenreStylesCache.Clear();
            // Style id 0 is always present as "[Uncategorized]", so tracks whose style id is 0
            // still resolve to an entry.
            GenreStyleCache.GenreStylesCache.Add(0, new HeliumStyle { Id = 0, Style = "[Uncategorized]" }); // default value
            foreach (HeliumStyle item in styles)
            {
                GenreStyleCache.GenreStylesCache.Add(item.Id, item);
            }            
        }

        /// <summary>
        /// Replaces each cached track's Genres with the genre names the DAL maps to it. It looks
        /// genre ids up in GenreCache, so GetGenres must have filled that cache beforehand; tracks
        /// in the mapping that are not cached are skipped.
        /// </summary>
        private void MapGenresToTracks()
        {
            Stopwatch st = new Stopwatch();
            st.Start();
            // fill the mapping table too
            Dictionary<int, List<int>> genremaps = _dal.GetGenreMappings();
            _log.Info("GetGenreMappings: " + st.ElapsedMilliseconds);
            st.Restart();
            foreach (int trackid in genremaps.Keys)
            {
                List<string> genrelist = new List<string>();
                List<int> genreIds = genremaps[trackid];
                foreach (int genreId in genreIds.AsReadOnly())
                {
                    HeliumGenre genre = GenreCache.GenresCache[genreId];
                    genrelist.Add(genre.Genre);
                }

                // update track
                if (TracksCache.Tracks.ContainsKey(trackid))
                    TracksCache.Tracks[trackid].Genres = genrelist;
            }
            _log.Info("MapGenres: " + st.ElapsedMilliseconds);
            st.Restart();
        }

        /// <summary>
        /// Runs the genre reload, track load and genre mapping on a thread-pool task in that order,
        /// and returns the list that the task stores in the captured res variable.
        /// </summary>
        private async Task<List<HeliumTrack>> GetTracksAsync(string arg)
        {
            List<HeliumTrack> res = new List<HeliumTrack>();
            var ret = Task.Factory.StartNew(() =>
                                                {
                                                    GetGenres();
                                                    res = GetTracks(arg);
                                                    MapGenresToTracks();
                                                });
            await ret;
            return res;
        }

        /// <summary>
        /// Builds the SQL condition for the active user's rating rows, e.g. user 3 gives
        /// "(tblRating.User_ID = 3) "; with includeCustom and a global filter set, that filter is
        /// ANDed on in parentheses.
        /// </summary>
        private string baseFilter(bool includeCustom = false)
        {
            string arg = string.Format("(tblRating.User_ID = {0}) ", HeliumGlobal.Instance.ActiveUserId);
            if (includeCustom && !string.IsNullOrEmpty(HeliumGlobal.Instance.GlobalFilter)) arg = string.Format("{0} AND ({1}) ", arg, HeliumGlobal.Instance.GlobalFilter);

            return arg;
        }

        public async Task<List<HeliumTrack>> GetAllTracks()
        {
            // Uses the filter without the global filter, so every track of the active user is
            // loaded and cached.
            List<HeliumTrack> arg = await GetTracksAsync(baseFilter());

            return arg;
        }

        /// <summary>
        /// Reads only from the cache, with no DAL track query, so it expects CacheAllTracksStartup
        /// or another full load to have filled the cache; it then refreshes genre names from the
        /// current GenreCache.
        /// </summary>
        public List<HeliumTrack> GetAllTracksStartup()
        {
            List<HeliumTrack> resultList = new List<HeliumTrack>();

            int index = 0;
            foreach (int item in TracksCache.Tracks.Keys)
            {
                HeliumTrack track;
                track = TracksCache.Tracks[item];

                if (track != null && !track.MixMaster)
                {
                    track.Index = index;
                    resultList.Add(track);
                    index++;
                }
            }
            MapGenresToTracks();
            return resultList;
        }

        /// <summary>
        /// Gets the ids from the DAL and loads them through GetTracksFromIds, so the result is
        /// sorted by the template sort order.
        /// </summary>
        public List<HeliumTrack> GetArtistAlbumLessTracks(int albumId, int artistId)
        {
            var idList = _dal.GetArtistAlbumLessTracks(albumId, artistId);
            string arg = string.Format("(tblRating.User_ID = {0}) ", HeliumGlobal.Instance.ActiveUserId);
            return GetTracksFromIds(idList, arg);
        }

        public List<HeliumTrack> GetTracksFromArtist(int artistId)
        {
            var idList = _dal.GetTracksFromArtist(artistId);

            string arg = string.Format("(tblRating.User_ID = {0}) ", HeliumGlobal.Instance.ActiveUserId);
            // Skips the template sort and orders the artist's tracks by album name instead.
            return GetTracksFromIds(idList, arg, false, true, CustomSort.Album);
        }

        /// <summary>
        /// Uses only tracks already cached, drops uncached ids without loading them, and orders by
        /// title before renumbering Index from 0.
        /// </summary>
        public List<HeliumTrack> GetTracksFromArtistUsingCache(int artistId)
        {
            var idList = _dal.GetTracksFromArtist(artistId);
            List<HeliumTrack> list = new List<HeliumTrack>();
            foreach (int id in idList)
            {
                if (TracksCache.Tracks.ContainsKey(id))
                {
                    list.Add(TracksCache.Tracks[id]);
                }
            }
            list = list.OrderBy(x => x.Title).ToList();
            for (int n = 0; n < list.Count; n++)
            {
                list[n].Index = n;
            }

            return list;
        }

        /// <summary>
        /// Joins up to three template sort fields into a Dynamic LINQ ordering, e.g. Album
        /// ascending then Title descending gives "Value.Album ASC,Value.Title DESC". The "Value."
        /// prefix fits sequences of cache key/value pairs; replaceValue strips it to give "Album
        /// ASC,Title DESC" for plain HeliumTrack lists. With no sort fields set the result is
        /// empty.
        /// </summary>
        public string GetSortingLinq(bool replaceValue = false)
        {
            TrackViewTemplate template = HeliumGlobal.Instance.TrackViewTemplate;

            // objects for sorting
            List<string> sortOrder = new List<string>();

            string sname1 = GetSortName(template.SortField1, template.DescendingSort1);
            if (!string.IsNullOrEmpty(sname1)) sortOrder.Add(sname1);
            string sname2 = GetSortName(template.SortField2, template.DescendingSort2);
            if (!string.IsNullOrEmpty(sname2)) sortOrder.Add(sname2);
            string sname3 = GetSortName(template.SortField3, template.DescendingSort3);
            if (!string.IsNullOrEmpty(sname3)) sortOrder.Add(sname3);

            string srt = string.Join(",", sortOrder);
            if (replaceValue) srt = srt.Replace("Value.", string.Empty);
            return srt;
        }

        /// <summary>
        /// Filters the cache, or sourceCollection when given, by favourite flag, text, allowed ids,
        /// minimum rating, global filter and genre, then sorts and returns the non-MixMaster tracks
        /// with Index renumbered from 0. A customSort is applied to key/value pairs, so it must use
        /// the "Value." prefix like GetSortingLinq(false).
        /// </summary>
        public ObservableCollection<HeliumTrack> GetTracksFromCache(string filter, bool isFavourite, int rating, string genre, List<HeliumTrack> sourceCollection = null,
            IEnumerable<int> filteredTracks = null, string customSort = "")
        {
            Stopwatch st = new Stopwatch();
            st.Start();
            ObservableCollection<HeliumTrack> resCol = new ObservableCollection<HeliumTrack>();

            // how to search from cache
            StringComparison sc = StringComparison.InvariantCultureIgnoreCase;

            IEnumerable<KeyValuePair<int, HeliumTrack>> kvp;
            // get the subset to enumerate
            if (sourceCollection == null) kvp = TracksCache.Tracks.Select(a => a);
            else
            {
                // Keys the given tracks by DetailId so the same pair-based filters and "Value."
                // sort clause work on them; a later duplicate DetailId overwrites the earlier one.
                Dictionary<int, HeliumTrack> localKvp = new Dictionary<int, HeliumTrack>(sourceCollection.Count);
                foreach (HeliumTrack trk in sourceCollection) localKvp[trk.DetailId] = trk;
                kvp = localKvp;
            }

            if (isFavourite)
                kvp = kvp.Where(x => x.Value.IsFavourite == true);

            // new version can search only in title, artist, year, album
            if (!string.IsNullOrEmpty(filter))
            {
                // A track matches when the text appears, ignoring case, in any of the aggregated
                // title, artist, release year or album; e.g. "love" matches an album "Lovesongs"
                // even when title and artist do not contain it.
                kvp = kvp.Where(x => !(x.Value.AggregatedTitleString.IndexOf(filter, sc) == -1 &&
                                        x.Value.Artist.IndexOf(filter, sc) == -1 &&
                                        x.Value.ReleaseYearString.IndexOf(filter, sc) == -1) ||
                                     !(x.Value.Album.IndexOf(filter, sc) == -1));
                                        
            }

            if (filteredTracks != null)
            {
                // The allowed ids go into a HashSet so each membership test inside the filter is a
                // hash lookup instead of a scan of the input sequence.
                HashSet<int> filteredIds = new HashSet<int>(filteredTracks);
                kvp = kvp.Where(x => filteredIds.Contains(x.Key));
            }

            // Rating is a minimum in stars (0-5), compared upsized as the tracks hold it (0-255); zero or below means no rating filter.
            if (rating > 0)
                kvp = kvp.Where(x => x.Value.Rating >= TalrofenHelpers.UpsizeRating(rating * 2));
            // Relies on GlobalTrackFilter.ActiveTracks having been filled by UpdateGlobalFilter
            // for the current global filter; the check happens per track while the query runs.
            if (!string.IsNullOrEmpty(HeliumGlobal.Instance.GlobalFilter))
                kvp = kvp.Where(x => GlobalTrackFilter.ActiveTracks.Contains(x.Value.DetailId));

            // 20120210 genre filter
            if (!string.IsNullOrEmpty(genre))
            {
                // Genres is a list of names, so the genre must match a name exactly, including
                // case.
                kvp = kvp.Where(x => x.Value.Genres.IndexOf(genre) > -1);
            }

            string sortOrder = string.IsNullOrEmpty(customSort) ? GetSortingLinq(false) : customSort;
            // An empty sort order leaves the tracks in the order of the source sequence.
            if (!string.IsNullOrEmpty(sortOrder)) kvp = kvp.OrderBy(sortOrder);
            _log.Info("GetTracksFromCache(1): " + st.ElapsedMilliseconds);
            st.Restart();

            int index = 0;
            // The filters and ordering are applied as this loop walks the sequence; Index counts
            // only the non-MixMaster tracks that are kept.
            foreach (KeyValuePair<int, HeliumTrack> track in kvp)
            {
                if (!track.Value.MixMaster)
                {
                    track.Value.Index = index++;
                    resCol.Add(track.Value);
                }
            }

            _log.Info("GetTracksFromCache(2): " + st.ElapsedMilliseconds);
            st.Restart();

            return resCol;
        }

        public void SetFavourite(int detailId, bool isFavourite)
        {
            // Saves to the DAL first, then updates the cached track if it is cached.
            _dal.SetFavourite(detailId, isFavourite);
            HeliumTrack track;
            TracksCache.Tracks.TryGetValue(detailId, out track);
            if (track != null) track.IsFavourite = isFavourite;
        }

        /// <summary>
        /// Fills the cache with all tracks of the active user without returning them: genres first,
        /// then tracks, then genre mapping, since MapGenresToTracks needs both caches.
        /// </summary>
        public void CacheAllTracks()
        {
            string arg = string.Format("(tblRating.User_ID = {0}) ", HeliumGlobal.Instance.ActiveUserId);

            GetGenres();
            GetTracks(arg);
            MapGenresToTracks();
        }

        public void CacheAllTracksStartup()
        {
            string arg = string.Format("(tblRating.User_ID = {0}) ", HeliumGlobal.Instance.ActiveUserId);

            GetGenres();
            // The optimized flag is on only for the track load of this startup call and is reset
            // straight afterwards, so later loads use the normal DAL query.
            _isOptimized = true;
            GetTracks(arg);
            _isOptimized = false;
            MapGenresToTracks();
        }

        /// <summary>
        /// Gives the artist mappings to ArtistCache and sets each track's Artists list to the
        /// mapped items whose artist is in ArtistCache.Artists, with the artist name copied in. A
        /// null or empty list maps every track in the mapping; otherwise only the listed ids,
        /// skipping ids with no mapping.
        /// </summary>
        public void MapArtistsToTracks(List<int> detailIds)
        {
            Stopwatch st = new Stopwatch();
            st.Start();
            var artistMap = _dal.GetArtistMappings();
            ArtistCache.Cache.AssignMapper(artistMap);
            // fill the mapping table too
            if (detailIds == null || !detailIds.Any())
            {
                foreach (int trackid in artistMap.Keys)
                {
                    List<HeliumArtistDetailItem> artistlist = new List<HeliumArtistDetailItem>();
                    List<HeliumArtistDetailItem> artistIds = artistMap[trackid];
                    foreach (HeliumArtistDetailItem itm in artistIds.AsReadOnly())
                    {
                        if (ArtistCache.Artists.ContainsKey(itm.ArtistId))
                        {
                            HeliumArtist artist = ArtistCache.Artists[itm.ArtistId];
                            // In this full-map branch only the name is copied onto each item;
                            // SortName is set only in the branch for listed ids.
                            itm.Name = artist.ArtistName;
                            artistlist.Add(itm);
                        }
                    }

                    // update track
                    if (TracksCache.Tracks.ContainsKey(trackid))
                        TracksCache.Tracks[trackid].Artists = artistlist;
                }
            }else
            {
                foreach (int trackid in detailIds)
                {
                    if (!artistMap.ContainsKey(trackid)) continue;
                    List<HeliumArtistDetailItem> artistlist = new List<HeliumArtistDetailItem>();
                    List<HeliumArtistDetailItem> artistIds = artistMap[trackid];
                    foreach (HeliumArtistDetailItem itm in artistIds.AsReadOnly())
                    {
                        if (!ArtistCache.Artists.ContainsKey(itm.ArtistId)) continue;
                        HeliumArtist artist = ArtistCache.Artists[itm.ArtistId];
                        itm.Name = artist.ArtistName;
                        itm.SortName = artist.ArtistSortOrder;
                        artistlist.Add(itm);
                    }

                    // update track
                    if (TracksCache.Tracks.ContainsKey(trackid))
                        TracksCache.Tracks[trackid].Artists = artistlist;
                }
            }
        }

        /// <summary>
        /// These four sets are copied from the DAL after UpdateTagsOnFiles, and all but
        /// AffectedLabels after UpdateArtistTagsOnFiles; RemoveTracksEx also sets AffectedArtists.
        /// They describe the most recent such call.
        /// </summary>
        public List<int> AffectedDetailIds { get; private set; }
        public HashSet<int> AffectedAlbumIds { get; private set; }
        public List<string> AffectedArtists { get; private set; }
        public List<int> AffectedLabels { get; private set; }

        public async Task UpdateTagsOnFiles(IMFileList fileList, Action<string, int> updateAlbumPictureAction)
        {
            // The DAL call must finish before its Affected sets are read, which is why they are
            // copied after the await.
            await _dal.UpdateTagsOnFiles(fileList, updateAlbumPictureAction);
            AffectedDetailIds = _dal.AffectedDetailIds;
            AffectedAlbumIds = _dal.AffectedAlbumIds;
            AffectedArtists = _dal.AffectedArtists;
            AffectedLabels = _dal.AffectedLabels;
        }

        /// <summary>
        /// Returns cached tracks for the given ids in their given order, first loading missing ones
        /// through InternalCacheData. It then reloads genres, maps artists for these ids and remaps
        /// genres for all cached tracks. Unless avoidSorting is set, the template sort applies;
        /// with avoidSorting, CustomSort.Album sorts by album and None keeps the id order. Index is
        /// renumbered from 0 at the end.
        /// </summary>
        private List<HeliumTrack> GetTracksFromIds(List<int> detailIds, string arg, bool forceUseInStatement = false, bool avoidSorting = false, CustomSort customSort = CustomSort.None)
        {
            List<int> newIdList = new List<int>();
            // get the ones we don't have
            foreach (int id in detailIds)
            {
                if (!TracksCache.Tracks.ContainsKey(id)) newIdList.Add(id);
            }

            // cache 
            InternalCacheData(newIdList, arg, forceUseInStatement);

            // put them in the correct order
            List<HeliumTrack> retlist = new List<HeliumTrack>();
            int index = 0;
            foreach (int id in detailIds)
            {
                HeliumTrack track;
                TracksCache.Tracks.TryGetValue(id, out track);

                if (track != null && !track.MixMaster)
                {
                    // This Index is provisional; the final renumbering below replaces it after any
                    // sorting.
                    track.Index = index;
                    retlist.Add(track);
                    index++;
                }
            }

            // mapping
            GetGenres();
            MapArtistsToTracks(detailIds);
            MapGenresToTracks();

            string sortOrder;
            if (!avoidSorting)
            {
                // The list holds HeliumTrack objects rather than cache pairs, so the "Value."
                // prefix is stripped from the sort clause.
                sortOrder = GetSortingLinq(true);
                retlist = retlist.OrderBy(sortOrder).ToList();
            }
            else if (customSort == CustomSort.Album)
                retlist = retlist.OrderBy(x => x.Album).ToList();

            int n = 0;
            for (; n < retlist.Count; n++) retlist[n].Index = n;
            return retlist;
        }

        /// <summary>
        /// Refreshes only the rating and favourite flag of an already cached track from the DAL;
        /// other fields and uncached ids are left untouched.
        /// </summary>
        public void UpdateSingleTrackInCache(int id)
        {
            HeliumTrack track;
            if (TracksCache.Tracks.TryGetValue(id, out track))
            {
                List<HeliumTrack> refreshedTracks = _dal.GetTracks(string.Format("tblDetail.Detail_id={0} AND tblRating.User_id={1}", id, HeliumGlobal.Instance.ActiveUserId), false);
                if (refreshedTracks != null && refreshedTracks.Count > 0)
                {
                    track.Rating = refreshedTracks[0].Rating;
                    track.IsFavourite = refreshedTracks[0].IsFavourite;
                }
            }
        }

        /// <summary>
        /// Drops the ids from the cache and reloads them, so every one of them is fetched again
        /// from the DAL with fresh data. Iterating over a copy of the list keeps the loop
        /// independent of the list object itself.
        /// </summary>
        public void RecacheTracks(List<int> ids, bool forceUseInStatement = false)
        {
            // remove items from cache
            foreach (int id in ids.ToArray())
            {
                TracksCache.Tracks.Remove(id);
            }

            // recache 
            string arg = string.Format("(tblRating.User_ID = {0}) ", HeliumGlobal.Instance.ActiveUserId);
            GetTracksFromIds(ids, arg, forceUseInStatement);
        }

        /// <summary>
        /// Removes tracks from the cache before deleting them in the DAL, then uses the DAL's
        /// result sets to drop deleted artists from ArtistCache by name, recache affected albums
        /// and artists through the given business objects, and delete orphaned genres and labels,
        /// removing those labels from LabelCache.
        /// </summary>
        public async Task RemoveTracks(List<HeliumTrack> tracks, IAlbumViewBusiness albumBusiness, IArtistViewBusiness artistBusiness)
        {
            _log.Info("RemoveTracks(1)");
            foreach (HeliumTrack trk in tracks.AsReadOnly()) TracksCache.Tracks.Remove(trk.DetailId);

            _log.Info("RemoveTracks(2)");
            await _dal.RemoveTracks(tracks);
            _log.Info("RemoveTracks(3)");
            // remove removed artists from cache            
            foreach (string artist in _dal.DeletedArtists.AsReadOnly())
            {
                // Artist names are matched ignoring case, and only the first matching cache entry
                // is removed for each deleted name.
                var artistPairs = ArtistCache.Artists.Where(x => x.Value.ArtistName.Equals(artist, StringComparison.InvariantCultureIgnoreCase));
                var artistKvp = artistPairs.FirstOrDefault();
                if (artistKvp.Value != null) ArtistCache.Artists.Remove(artistKvp.Key);
            }
            _log.Info("RemoveTracks(4)");
            albumBusiness.RecacheAlbums(_dal.AffectedAlbumIds.ToList());
            artistBusiness.RecacheArtists(_dal.AffectedArtists);

            // remove orphaned stuff
            _log.Info("RemoveTracks(5)");
            _dal.RemoveOrphanedGenres();
            List<int> orphanedLabelIds = _dal.RemoveOrphanedLabels();
            foreach (int id in orphanedLabelIds.AsReadOnly())
            {
                LabelCache.Labels.Remove(id);
            }
            _log.Info("RemoveTracks(6)");
        }

        public void RemoveOrphanedGenres()
        {
            _dal.RemoveOrphanedGenres();
        }

        public List<int> RemoveOrphanedLabels()
        {
            return _dal.RemoveOrphanedLabels();
        }

        /// <summary>
        /// Looks up the parent detail id from the cache so the DAL update also knows the parent; an
        /// uncached or null track sends 0.
        /// </summary>
        public void UpdateGainForFile(int detailId, double trackGain, double albumGain)
        {
            int parentId = 0;

            // 20120112 get the parent track from cache
            if (TracksCache.Tracks.ContainsKey(detailId))
            {
                HeliumTrack track = TracksCache.Tracks[detailId];
                parentId = track?.ParentDetailId ?? 0;
            }

            _dal.UpdateGainForFile(detailId, trackGain, albumGain, parentId);
        }

        public int GetDetailIdByFilename(string filename)
        {
            return _dal.GetDetailIdByFilename(filename);
        }

        /// <summary>
        /// Searches the cache by full filename, ignoring case with the current culture, and returns
        /// -1 when no cached track matches.
        /// </summary>
        public int GetDetailIdByFilenameFromCache(string filename)
        {
            var item = TracksCache.Tracks.FirstOrDefault(x => x.Value.FullFilename.Equals(filename, StringComparison.CurrentCultureIgnoreCase));
            if (item.Value != null) return item.Value.DetailId;
            else return -1;
        }

        /// <summary>
        /// Answers from the cache when possible and falls back to the DAL for tracks not cached.
        /// </summary>
        public int GetAlbumIdForDetailItem(int detailId)
        {
            if (TracksCache.Tracks.ContainsKey(detailId))
                return TracksCache.Tracks[detailId].AlbumId;
            else return _dal.GetAlbumIdForDetailItem(detailId);
        }

        public List<DateTime> PlayedDates(int detailId)
        {
            return _dal.PlayedDates(detailId);
        }

        /// <summary>
        /// Returns cached tracks whose artist and title match exactly, with case, but whose remix
        /// differs, i.e. other versions of the same song.
        /// </summary>
        public List<HeliumTrack> GetTrackVersions(string title, string artist, string remix)
        {
            return TracksCache.Tracks.Values.Where(x => x.Artist.Equals(artist) && x.Title.Equals(title) && !x.Remix.Equals(remix)).ToList();
        }

        /// <summary>
        /// Takes the DAL's similar track ids, limited to the active global filter ids, and draws
        /// them at random without repeats until 50 cached tracks are found or the ids run out. Ids
        /// not in the cache are used up without being added. With limit 10 and 120 candidate ids,
        /// up to 50 are collected and then cut to the first 10.
        /// </summary>
        public List<HeliumTrack> GetSimilarTracks(HeliumTrack track, int limit = 0)
        {
            List<int> trackIds = _dal.GetSimilarTracks(track, GlobalTrackFilter.ActiveTracks).ToList();
            List<HeliumTrack> res = new List<HeliumTrack>();

            // Seeding with the tick count gives a different selection on each call.
            Random rnd = new Random(Environment.TickCount);

            // randomize
            while (trackIds.Count > 0 && res.Count < MAX_SIMILAR)
            {
                int pos = rnd.Next(trackIds.Count);
                int detId = trackIds[pos];

                if (TracksCache.Tracks.ContainsKey(detId))
                {
                    HeliumTrack trk = TracksCache.Tracks[detId];
                    res.Add(trk);
                }

                trackIds.RemoveAt(pos);
            }

            // Index is set before the cut to limit, and only trailing items are removed, so the
            // kept items still run 0, 1, 2 and so on.
            for (int i = 0; i < res.Count; i++) res[i].Index = i;

            if (limit > 0 && res.Count > limit)
            {
                while (res.Count > limit) res.RemoveAt(res.Count - 1);
            }

            return res;
        }

        public int PlayCounter(int detailId)
        {
            return _dal.PlayCounter(detailId);
        }

        public DateTime? LastPlayed(int detailId)
        {
            return _dal.LastPlayed(detailId);
        }

        /// <summary>
        /// Gets the ordered ids from the smart playlist engine for the query and sort, then
        /// resolves them to tracks on a thread-pool task through GetTracksFromIds with an empty
        /// filter.
        /// </summary>
        public async Task<List<HeliumTrack>> GetTracksFromQuery(string qry, string customSort = "")
        {
            // get the ids
            List<HeliumTrack> res = new List<HeliumTrack>();
            List<int> idList = _smartPlaylist.GetTracksFromQuery(qry, customSort).ToList();

            var ret = Task.Factory.StartNew(() =>
                {
                    res = GetTracksFromIds(idList, string.Empty);

                    int n = 0;
                    for (; n < res.Count; n++)
                        res[n].Index = n;
                });
            await ret;

            return res;
        }

        public async Task<List<HeliumTrack>> GetTracksFromSearch(string expr)
        {
            List<HeliumTrack> res = new List<HeliumTrack>();
            // The global filter, when set, is ANDed onto the search expression before the DAL runs
            // it, so results respect it without a later in-memory filter.
            if (!string.IsNullOrEmpty(HeliumGlobal.Instance.GlobalFilter)) expr = string.Format("{0} AND ({1}) ", expr, HeliumGlobal.Instance.GlobalFilter);

            List<int> idList = _dal.GetTracksFromSearch(expr);

            var ret = Task.Factory.StartNew(() =>
            {
                res = GetTracksFromIds(idList, string.Empty);
                
                int n = 0;
                for (; n < res.Count; n++)
                    res[n].Index = n;
            });
            await ret;
            return res;
        }

        /// <summary>
        /// Resolves a smart playlist to its ids, then to tracks on a thread-pool task.
        /// </summary>
        public async Task<List<HeliumTrack>> GetSmartPlaylistTracksBySmp(SmartPlaylistContainer smp, IQueryEngine queryEngine)
        {
            List<HeliumTrack> res = new List<HeliumTrack>();
            IEnumerable<int> list = await _smartPlaylist.GetTracksForSmartPlaylist(smp, queryEngine);
            // This cast needs the engine to return an actual List<int>; any other sequence type
            // throws InvalidCastException here.
            var idList = (List<int>)list;

            var ret = Task.Factory.StartNew(() =>
            {
                res = GetTracksFromIds(idList, string.Empty);
                int n = 0;
                for (; n < res.Count; n++)
                    res[n].Index = n;
            }); 
            await ret;
            return res;
        }

        /// <summary>
        /// Turns the DAL's per-track counts for an album into rows whose Width scales the count
        /// against the highest count up to 256, with a floor of 32. With a highest count of 40, a
        /// count of 10 gives 64 and a count of 4 gives 25.6, which is raised to 32. An empty list
        /// returns an empty collection before the maximum is taken.
        /// </summary>
        public ObservableCollection<TrackStatisticsItem> GetTrackStatisticsForAlbum(HeliumAlbum album)
        {
            List<StatisticsKeyValue> list = _dal.GetTrackStatisticsForAlbum(album);
            ObservableCollection<TrackStatisticsItem> res = new ObservableCollection<TrackStatisticsItem>();
            if (list.Count == 0) return res;
            int maxCount = list.Max(x => x.Count);
            int index = 1;
            foreach (StatisticsKeyValue x in list)
            {
                double pct = (double)x.Count / (double)maxCount;
                pct *= 256;
                if (pct < 32) pct = 32;
                if (TracksCache.Tracks.ContainsKey(x.DetailId))
                {
                    HeliumTrack trk = TracksCache.Tracks[x.DetailId];
                    res.Add(new TrackStatisticsItem { Track = trk, Count = x.Count, Width = (int)pct, Order = index });
                }
                // Order is advanced for every row, including uncached tracks that get no item, so
                // Order values can skip numbers.
                index++;
            }
            return res;
        }

        /// <summary>
        /// Loads the genre's tracks through GetTracksFromIds on a thread-pool task. When a global
        /// filter is set, the active ids are refreshed and the result is narrowed to them and
        /// sorted again by the template order.
        /// </summary>
        public async Task<List<HeliumTrack>> GetTracksForGenre(int genreId)
        {
            List<HeliumTrack> res = new List<HeliumTrack>();
            List<int> idList = _dal.GetTracksForGenre(genreId);

            var ret = Task.Factory.StartNew(() =>
            {
                res = GetTracksFromIds(idList, string.Empty);
                
                // renumber thems
                int n = 0;
                for (; n < res.Count; n++)
                    res[n].Index = n;                
            });
            await ret;
            if (!string.IsNullOrEmpty(HeliumGlobal.Instance.GlobalFilter))
            {
                UpdateGlobalFilter();
                var sortOrder = GetSortingLinq(true);
                var linq = res.Where(x => GlobalTrackFilter.ActiveTracks.Contains(x.DetailId)).AsQueryable().OrderBy(sortOrder).ToList();
                return new List<HeliumTrack>(linq);
            }
            return res;
        }

        /// <summary>
        /// Same flow as GetTracksForGenre, but for a genre style id.
        /// </summary>
        public async Task<List<HeliumTrack>> GetTracksForGenreStyle(int styleId)
        {
            List<HeliumTrack> res = new List<HeliumTrack>();
            List<int> idList = _dal.GetTracksForGenreStyle(styleId);

            var ret = Task.Factory.StartNew(() =>
            {
                res = GetTracksFromIds(idList, string.Empty);
                
                // renumber thems
                int n = 0;
                for (; n < res.Count; n++)
                    res[n].Index = n;
                
            });
            await ret;
            if (!string.IsNullOrEmpty(HeliumGlobal.Instance.GlobalFilter))
            {
                UpdateGlobalFilter();
                var sortOrder = GetSortingLinq(true);
                var linq = res.Where(x => GlobalTrackFilter.ActiveTracks.Contains(x.DetailId)).AsQueryable().OrderBy(sortOrder).ToList();
                return new List<HeliumTrack>(linq);
            }
            return res;
        }

        /// <summary>
        /// Same flow as GetTracksForGenre, but for a release year; here the active filter ids are
        /// refreshed inside the task on every call, whether or not a global filter is set.
        /// </summary>
        public async Task<List<HeliumTrack>> GetTracksForYear(int year)
        {
            List<HeliumTrack> res = new List<HeliumTrack>();
            List<int> idList = _dal.GetTracksForReleaseYear(year);

            var ret = Task.Factory.StartNew(() =>
            {
                res = GetTracksFromIds(idList, string.Empty);
                
                // renumber thems
                int n = 0;
                for (; n < res.Count; n++)
                    res[n].Index = n;
                UpdateGlobalFilter();
            }); 
            await ret;
            // 20120813 filter if we have a global filter
            if (!string.IsNullOrEmpty(HeliumGlobal.Instance.GlobalFilter))
            {
                var sortOrder = GetSortingLinq(true);
                var linq = res.Where(x => GlobalTrackFilter.ActiveTracks.Contains(x.DetailId)).AsQueryable().OrderBy(sortOrder).ToList();
                return new List<HeliumTrack>(linq);
            }
            return res;
        }

        /// <summary>
        /// Resolves the file to its detail id through the DAL, then returns the DAL's subtrack ids
        /// for it.
        /// </summary>
        public List<int> SubtracksForFile(string filename)
        {
            int id = _dal.GetDetailIdByFilename(filename);
            return _dal.GetSubtrackIdsById(id);
        }

        /// <summary>
        /// Only removes cache entries; the database rows are untouched, and ids not in the cache
        /// are ignored.
        /// </summary>
        public void RemoveTracksFromCache(List<int> ids)
        {
            foreach (int id in ids)
            {
                TracksCache.Tracks.Remove(id);
            }
        }

        public List<HeliumTrack> GetDirtyItems
        {
            get
            {
                return _dal.GetDirtyItems;
            }
        }

        public void ClearDirtyItems()
        {
            _dal.ClearDirtyItems();
        }

        public void HousekeepAddFolders(IEnumerable<string> newFolders = null)
        {
            _dal.HousekeepAddFolders(newFolders);
        }

        /// <summary>
        /// Points the cached track at the new file. When the track has a parent, every cached track
        /// sharing that parent id gets the same path and filename, since they come from one file.
        /// Only the cache changes; nothing is written to the DAL.
        /// </summary>
        public void UpdateFilenameInCache(int detailId, string newFilename)
        {
            HeliumTrack track;
            TracksCache.Tracks.TryGetValue(detailId, out track);

            if (track != null)
            {
                // update the filename
                track.Path = Path.GetDirectoryName(newFilename);
                track.Filename = Path.GetFileName(newFilename);

                // 20120112 are there any subtracks to update?
                if (track.ParentDetailId > 0)
                {
                    // select first, because we update the subtracks
                    var subtracks = TracksCache.Tracks.Where(x => x.Value.ParentDetailId == track.ParentDetailId).Select(x => x.Value);
                    foreach (HeliumTrack subtrack in subtracks)
                    {
                        subtrack.Path = Path.GetDirectoryName(newFilename);
                        subtrack.Filename = Path.GetFileName(newFilename);
                    }
                }
            }
        }

        /// <summary>
        /// Empties the whole track cache; the next loads refetch every track from the DAL.
        /// </summary>
        public void ClearTrackCache()
        {
            TracksCache.Tracks.Clear();
        }

        /// <summary>
        /// Refills the set of ids that pass the user filter combined with the global filter;
        /// GetTracksFromCache and the genre, style and year loaders read this set.
        /// </summary>
        public void UpdateGlobalFilter()
        {
            GlobalTrackFilter.ActiveTracks.Clear();
            GlobalTrackFilter.ActiveTracks = _dal.GetFilteredTrackIds(baseFilter(true));
        }

        public int GetPlayCount(int id)
        {
            return _dal.PlayCounter(id);
        }

        /// <summary>
        /// Splits the full name into folder and file name, updates the cached track if present, and
        /// then saves both parts through the DAL.
        /// </summary>
        public void UpdateFilenameById(int id, string newFilename)
        {
            string path = Path.GetDirectoryName(newFilename);
            string filename = Path.GetFileName(newFilename);
            // update cache
            HeliumTrack track;
            if (TracksCache.Tracks.TryGetValue(id, out track))
            {
                track.Path = path;
                track.Filename = filename;
            }
            // save to db
            _dal.UpdateFilenameById(id, path, filename);
        }

        public HeliumTrack GetTrackByFilename(string filename)
        {
            // Case-insensitive search over every cached track; returns null when none matches.
            var res = TracksCache.Tracks.FirstOrDefault(x => x.Value.FullFilename.Equals(filename, StringComparison.InvariantCultureIgnoreCase));
            return res.Value;
        }

        public List<TrackHolder> GetAllFilesInPath(string rootPath)
        {
            return _dal.GetAllFilesInPath(rootPath);
        }

        public void UpdatePath(int detailId, string newPath)
        {
            _dal.UpdatePath(detailId, newPath);
            if (TracksCache.Tracks.ContainsKey(detailId))
            {
                var track = TracksCache.Tracks[detailId];
                track.Path = newPath;
            }
        }

        /// <summary>
        /// Keeps the order of the given ids and silently skips ids not in the cache; Index values
        /// are left as they are.
        /// </summary>
        public List<HeliumTrack> GetTracksFromIdList(List<int> ids)
        {
            List<HeliumTrack> res = new List<HeliumTrack>();
            foreach (int id in ids)
            {
                if (TracksCache.Tracks.ContainsKey(id)) res.Add(TracksCache.Tracks[id]);
            }
            return res;
        }

        public void UpdateFilenameAndTypeById(int detailId, string filename, byte itemType, int bitrate, int sampleRate, int vbrCbr, bool hasSubtracks, long duration)
        {
            _dal.UpdateFilenameAndTypeById(detailId, filename, itemType, bitrate, sampleRate, vbrCbr, hasSubtracks, duration);

            // The changed type and file data are reloaded into the cache by dropping and
            // refetching this one track.
            RecacheTracks(new List<int> { detailId }, false);
        }

        public List<TrackHolder> GetFilesFromArtist(int artistId)
        {
            return _dal.GetFilesFromArtist(artistId);
        }

        public List<TrackHolder> GetFilesFromAlbum(int albumId)
        {
            return _dal.GetFilesFromAlbum(albumId);
        }

        /// <summary>
        /// Maps a template sort field to a Dynamic LINQ clause on the cache pair, e.g. Title with
        /// sort order names on and descending gives "Value.TitleSortOrder DESC"; None gives an
        /// empty string. Album, album artist, title and artist switch to their sort-order
        /// properties when UseSortOrder is set. CurrentTrack maps to ParentCurrentTrack, and any
        /// other field uses its enum name, which must therefore match a HeliumTrack property.
        /// </summary>
        private string GetSortName(TrackSortFields sortField, bool descending)
        {
            if (sortField == TrackSortFields.None)
                return string.Empty;

            StringBuilder sb = new StringBuilder();
            if (sortField == TrackSortFields.Album)
            {
                if (_generalSettings.UseSortOrder)
                    sb.Append("Value.AlbumSortOrder");
                else
                    sb.Append("Value.Album");
            }
            else if (sortField == TrackSortFields.AlbumArtist)
            {
                if (_generalSettings.UseSortOrder)
                    sb.Append("Value.AlbumArtistSortOrder");
                else
                    sb.Append("Value.AlbumArtist");
            }
            else if (sortField == TrackSortFields.Title)
            {
                if (_generalSettings.UseSortOrder)
                    sb.Append("Value.TitleSortOrder");
                else
                    sb.Append("Value.Title");
            }
            else if (sortField == TrackSortFields.Artist)
            {
                if (_generalSettings.UseSortOrder)
                    sb.Append("Value.ArtistSortOrder");
                else
                    sb.Append("Value.Artist");
            }
            else if (sortField == TrackSortFields.CurrentTrack)
            {
                sb.Append("Value.");
                sb.Append("ParentCurrentTrack");
            }
            else
            {
                sb.Append("Value.");
                sb.Append(sortField);
            }

            if (descending) sb.Append(" DESC");
            else sb.Append(" ASC");

            return sb.ToString();
        }

        /// <summary>
        /// Sorts a plain track list by the template order, using the clause without the "Value."
        /// prefix; Index is not renumbered.
        /// </summary>
        public List<HeliumTrack> SortTracks(List<HeliumTrack> tracks)
        {
            string sortOrder = GetSortingLinq(true);
            return tracks.OrderBy(sortOrder).ToList();          
        }

        /// <summary>
        /// Unlike UpdateTagsOnFiles, this DAL call is synchronous and AffectedLabels is not
        /// refreshed.
        /// </summary>
        public void UpdateArtistTagsOnFiles(IMFileList fileList)
        {
            _dal.UpdateArtistTagsOnFiles(fileList);

            AffectedDetailIds = _dal.AffectedDetailIds;
            AffectedAlbumIds = _dal.AffectedAlbumIds;
            AffectedArtists = _dal.AffectedArtists;
        }

        /// <summary>
        /// The target album must be in AlbumCache, as its id, name and album artist are read before
        /// the DAL call and then copied onto each cached track that was moved.
        /// </summary>
        public void MoveTracksToAlbum(List<HeliumTrack> tracks, int albumId)
        {
            HeliumAlbum album = AlbumCache.Albums[albumId];

            _dal.MoveTracksToAlbum(tracks, album);
            foreach (HeliumTrack track in tracks)
            {
                if (TracksCache.Tracks.ContainsKey(track.DetailId))
                {
                    TracksCache.Tracks[track.DetailId].AlbumId = album.AlbumId;
                    TracksCache.Tracks[track.DetailId].Album = album.AlbumName;
                    TracksCache.Tracks[track.DetailId].AlbumArtist = album.AlbumArtist;
                }
            }
        }

        public int TrackCount
        {
            get { return TracksCache.Tracks.Count; }
        }

        public List<string> DeletedArtists
        {
            get { return _deletedArtists; }
        }

        public List<int> ChangedAlbumIds
        {
            get { return _changedAlbumIds; }
        }

        /// <summary>
        /// Deletes the tracks in the DAL, then clears them from the cache and records the DAL's
        /// deleted artists, affected albums and affected artists on this object for callers to
        /// read, before removing orphaned genres and labels. Unlike RemoveTracks it leaves album
        /// and artist recaching to the caller.
        /// </summary>
        public async Task RemoveTracksEx(List<HeliumTrack> tracks)
        {
            _deletedArtists.Clear();
            _changedAlbumIds.Clear();
            _log.Info("RemoveTracksEx(1)");

            // A DAL failure is logged and not rethrown, so the tracks are still removed from the
            // cache and the remaining steps still run.
            try
            {
                await _dal.RemoveTracks(tracks);
            }
            catch (Exception exx)
            {
                _log.Error("RemoveTracksEx(1): " + exx.Message + " st: " + exx.StackTrace, false);
            }

            _log.Info("RemoveTracksEx(2)");
            foreach (HeliumTrack trk in tracks.AsReadOnly()) TracksCache.Tracks.Remove(trk.DetailId);

            _log.Info("RemoveTracksEx(3)");
            _deletedArtists.AddRange(_dal.DeletedArtists);
            _changedAlbumIds.AddRange(_dal.AffectedAlbumIds);
            // AffectedArtists gets a copy, so later changes to the DAL's list do not show through
            // this property.
            List<string> tmp = new List<string>();
            tmp.AddRange(_dal.AffectedArtists);
            AffectedArtists = tmp;

            _log.Info("RemoveTracksEx(4)");
            _dal.RemoveOrphanedGenres();
            _log.Info("RemoveTracksEx(5)");
            List<int> orphanedLabelIds = _dal.RemoveOrphanedLabels();
            _log.Info("RemoveTracksEx(6)");
            foreach (int id in orphanedLabelIds)
            {
                LabelCache.Labels.Remove(id);
            }
            _log.Info("RemoveTracksEx(7)");
        }


        /// <summary>
        /// Returns all cached favourites whose artist matches the name, ignoring case, in cache
        /// enumeration order.
        /// </summary>
        public ObservableCollection<HeliumTrack> GetFavouriteTracksFromArtist(string artist, int limit = 0)
        {
            IEnumerable<KeyValuePair<int, HeliumTrack>> favouriteEntries = TracksCache.Tracks.Where(x=> x.Value.IsFavourite && x.Value.Artist.Equals(artist, StringComparison.InvariantCultureIgnoreCase)).Select(x => x);
            return favouriteEntries.Select(x => x.Value).ToObservableCollection();
        }

        public HeliumTrack FromCacheById(int id)
        {
            if (TracksCache.Tracks.ContainsKey(id))
                return TracksCache.Tracks[id];
                else return null;
            }

        /// <summary>
        /// Same case-insensitive full filename search as GetTrackByFilename; null when not cached.
        /// </summary>
        public HeliumTrack FromCacheByFilename(string filename)
        {
            var item = TracksCache.Tracks.FirstOrDefault(x => x.Value.FullFilename.Equals(filename, StringComparison.InvariantCultureIgnoreCase));
            if (item.Value != null) return item.Value;
            else return null;
        }

        /// <summary>
        /// For a subtrack returns its parent detail id, otherwise its own id, and 0 when the
        /// filename is not cached.
        /// </summary>
        public int GetAbsoluteDetailId(string filename)
        {
            HeliumTrack track = GetTrackByFilename(filename);
            if (track != null)
            {
                if (track.ParentDetailId > 0) return track.ParentDetailId;
                else return track.DetailId;
            }
            else return 0;
        }

        public List<HeliumTrack> AllTracksForLabel(int labelId)
        {
            var idList = _dal.AllTracksForLabel(labelId);

            string arg = string.Format("(tblRating.User_ID = {0}) ", HeliumGlobal.Instance.ActiveUserId);
            // Like GetTracksFromArtist, skips the template sort and orders the label's tracks by
            // album name.
            return GetTracksFromIds(idList, arg, false, true, CustomSort.Album);
        }
    }
}
