/*
 * Finds groups of likely duplicate tracks, albums and artists across one or more libraries. The
 * track and album searches load each library's rows and black lists through the repository, filter
 * tracks by file extension, and hand the first black list to the shared CacheManager, from which
 * the static SoundexBlackList property reads it back during matching. The rows are then sorted so
 * that candidates sit next to each other, and a single pass opens a new group whenever an item
 * stops sounding like the one before it. Each closed group goes to DuplicateFinderUtils for
 * scoring, and the result is reshaped for multi-library runs. The async members run the same work
 * on the thread pool, and the artist search reuses whatever black list the cache holds at that
 * moment.
 */
using System;
using Helium.Business.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Helium.App.Models.Types;
using Helium.App.Models.Types.DuplicateFinder;
using Helium.App.Interfaces;
using Helium.App.Models;
using Helium.App.Dal.Interfaces;
using Helium.Business.Helpers.DuplicateFinder;
using Helium.Business.Helpers;

namespace Helium.Business
{
    /// <summary>
    /// Holds no cache of its own. The black list lives in CacheManager.Instance, which every
    /// instance shares, while the file-type choice is an instance field that each track or album
    /// search overwrites.
    /// </summary>
    public class DuplicateFinderBusiness : IDuplicateFinderBusiness
    {
        /// <summary>
        /// The repository passed to the constructor. Each instance keeps its own.
        /// </summary>
        private IDuplicateFinderDal _dupRepository;
        /// <summary>
        /// Set from the fileTypes argument at the start of each search. The extension switch in
        /// FindDuplicateTracksInLibraries reads it while loading details.
        /// </summary>
        private DuplicateFileTypes _duplicateFileTypes;

        /// <summary>
        /// Every DAL read made by the track and album searches goes through this repository.
        /// </summary>
        public DuplicateFinderBusiness(IDuplicateFinderDal dupRepository)
        {
            _dupRepository = dupRepository;
        }

        #region Track DupFinder
        /// <summary>
        /// Builds one list of Detail rows from all libraries, caches a black list, sorts the rows,
        /// and groups them either by artist and title or by title only. thresholdValue and folder
        /// are passed on unchanged to DuplicateFinderUtils.ProcessGroup, which decides what each
        /// group becomes.
        /// </summary>
        public List<MatchGroup> FindDuplicateTracksInLibraries(
            DuplicateFinderMode mode,
            List<LibraryConnection> libraries, 
            int? userId = null, 
            int thresholdValue = 5, 
            string folder = "",
            bool useSoundexBlackList = true,
            DuplicateFileTypes fileTypes = DuplicateFileTypes.All)

        {
            _duplicateFileTypes = fileTypes;
            var referenceCollection = new List<HeliumReferenceCollection>();

            var idLists = libraries.Select(l => l.LibraryId);
            // Both values depend only on the library list. They travel into the grouping and into
            // the final reshape, so the two steps agree on which library is the source.
            var sourceLibraryId = DuplicateFinderUtils.GetSourceLibraryId(libraries);
            var mode2 = DuplicateFinderUtils.GetProcessMode(libraries);

            var slbs = new List<SoundexBlackList>();
            var details = new List<Detail>();
            foreach (var l in libraries)
            {
                referenceCollection.Add(_dupRepository.GetIdList(l, true));
                // The black lists gathered in slbs reach the matching through the cache, which the
                // SoundexBlackList property reads.
                if (useSoundexBlackList)
                {
                    var slb = _dupRepository.GetSoundexBlackList(l);
                    // Only non-null lists are kept, so slbs holds at most one list per library, in
                    // library order.
                    if (slb != null) slbs.Add(_dupRepository.GetSoundexBlackList(l));
                }

                // Each case loads the library's details, through the per-user query when userId
                // has a value, and keeps only rows whose Filename ends with one of the listed
                // extensions, ignoring case. For example, Flac keeps both "x.FLAC" and "y.fla". A
                // DuplicateFileTypes value with no case here adds no details for that library.
                switch (_duplicateFileTypes)
                {
                    case DuplicateFileTypes.All:
                        // All applies no extension filter.
                        details.AddRange(userId.HasValue ?
                            _dupRepository.GetDetailsForUser(userId.Value, mode, l)
                            : _dupRepository.GetDetails(mode, l));
                        break;
                    case DuplicateFileTypes.Aac:
                        details.AddRange(userId.HasValue ?
                            _dupRepository.GetDetailsForUser(userId.Value, mode, l).Where(x => x.Filename.EndsWith(".aac", StringComparison.InvariantCultureIgnoreCase))
                            : _dupRepository.GetDetails(mode, l).Where(x => x.Filename.EndsWith(".aac", StringComparison.InvariantCultureIgnoreCase)));
                        break;
                    case DuplicateFileTypes.Flac:
                        details.AddRange(userId.HasValue ?
                            _dupRepository.GetDetailsForUser(userId.Value, mode, l).Where(x => x.Filename.EndsWith(".fla", StringComparison.InvariantCultureIgnoreCase) || x.Filename.EndsWith(".flac", StringComparison.InvariantCultureIgnoreCase))
                            : _dupRepository.GetDetails(mode, l).Where(x => x.Filename.EndsWith(".fla", StringComparison.InvariantCultureIgnoreCase) || x.Filename.EndsWith(".flac", StringComparison.InvariantCultureIgnoreCase)));
                        break;
                    case DuplicateFileTypes.M4A:
                        details.AddRange(userId.HasValue ?
                            _dupRepository.GetDetailsForUser(userId.Value, mode, l).Where(x => x.Filename.EndsWith(".m4a", StringComparison.InvariantCultureIgnoreCase) || x.Filename.EndsWith(".m4b", StringComparison.InvariantCultureIgnoreCase) || x.Filename.EndsWith(".m4p", StringComparison.InvariantCultureIgnoreCase))
                            : _dupRepository.GetDetails(mode, l).Where(x => x.Filename.EndsWith(".m4a", StringComparison.InvariantCultureIgnoreCase) || x.Filename.EndsWith(".m4b", StringComparison.InvariantCultureIgnoreCase) || x.Filename.EndsWith(".m4p", StringComparison.InvariantCultureIgnoreCase)));
                        break;
                    case DuplicateFileTypes.Monkey:
                        details.AddRange(userId.HasValue ?
                            _dupRepository.GetDetailsForUser(userId.Value, mode, l).Where(x => x.Filename.EndsWith(".ape", StringComparison.InvariantCultureIgnoreCase))
                            : _dupRepository.GetDetails(mode, l).Where(x => x.Filename.EndsWith(".ape", StringComparison.InvariantCultureIgnoreCase)));
                        break;
                    case DuplicateFileTypes.Mpc:
                        details.AddRange(userId.HasValue ?
                            _dupRepository.GetDetailsForUser(userId.Value, mode, l).Where(x => x.Filename.EndsWith(".mpc", StringComparison.InvariantCultureIgnoreCase) || x.Filename.EndsWith(".mp+", StringComparison.InvariantCultureIgnoreCase))
                            : _dupRepository.GetDetails(mode, l).Where(x => x.Filename.EndsWith(".mpc", StringComparison.InvariantCultureIgnoreCase) || x.Filename.EndsWith(".mp+", StringComparison.InvariantCultureIgnoreCase)));
                        break;
                    case DuplicateFileTypes.Mpeg:
                        details.AddRange(userId.HasValue ?
                            _dupRepository.GetDetailsForUser(userId.Value, mode, l).Where(x => x.Filename.EndsWith(".mp3", StringComparison.InvariantCultureIgnoreCase))
                            : _dupRepository.GetDetails(mode, l).Where(x => x.Filename.EndsWith(".mp3", StringComparison.InvariantCultureIgnoreCase)));
                        break;
                    case DuplicateFileTypes.Ogg:
                        details.AddRange(userId.HasValue ?
                            _dupRepository.GetDetailsForUser(userId.Value, mode, l).Where(x => x.Filename.EndsWith(".ogg", StringComparison.InvariantCultureIgnoreCase))
                            : _dupRepository.GetDetails(mode, l).Where(x => x.Filename.EndsWith(".ogg", StringComparison.InvariantCultureIgnoreCase)));
                        break;
                    case DuplicateFileTypes.Wave:
                        details.AddRange(userId.HasValue ?
                            _dupRepository.GetDetailsForUser(userId.Value, mode, l).Where(x => x.Filename.EndsWith(".wav", StringComparison.InvariantCultureIgnoreCase) || x.Filename.EndsWith(".wave", StringComparison.InvariantCultureIgnoreCase))
                            : _dupRepository.GetDetails(mode, l).Where(x => x.Filename.EndsWith(".wav", StringComparison.InvariantCultureIgnoreCase) || x.Filename.EndsWith(".wave", StringComparison.InvariantCultureIgnoreCase)));
                        break;
                    case DuplicateFileTypes.WavPack:
                        details.AddRange(userId.HasValue ?
                            _dupRepository.GetDetailsForUser(userId.Value, mode, l).Where(x => x.Filename.EndsWith(".wv", StringComparison.InvariantCultureIgnoreCase))
                            : _dupRepository.GetDetails(mode, l).Where(x => x.Filename.EndsWith(".wv", StringComparison.InvariantCultureIgnoreCase)));
                        break;
                    case DuplicateFileTypes.Wma:
                        details.AddRange(userId.HasValue ?
                            _dupRepository.GetDetailsForUser(userId.Value, mode, l).Where(x => x.Filename.EndsWith(".wma", StringComparison.InvariantCultureIgnoreCase))
                            : _dupRepository.GetDetails(mode, l).Where(x => x.Filename.EndsWith(".wma", StringComparison.InvariantCultureIgnoreCase)));
                        break;
                }

            }

            // Only the first collected list is handed to the cache. With several libraries, the
            // list of the earliest library that has one is the list the grouping sees, and lists
            // from later libraries are not stored here.
            CacheManager.Instance.Set(slbs.FirstOrDefault());

            // The grouping compares each row only with the row before it, so duplicates must be
            // adjacent. For example, after sorting, (Beatles, Help, 140) and (Beatles, Help, 142)
            // sit together ahead of (Beatles, Yesterday, 125), and the third row closes the first
            // group.
            var matchGroups = mode == DuplicateFinderMode.ArtistTitleMode
                ? GetDuplicatesByArtistTitle(
                    details.OrderBy(t => t.Artist).ThenBy(t => t.Title).ThenBy(t => t.Songlength),
                    thresholdValue,
                    folder,
                    mode2,
                    sourceLibraryId)
                : GetDuplicatesByTitle(
                    details.OrderBy(t => t.Title).ThenBy(t => t.Songlength),
                    thresholdValue,
                    folder,
                    mode2,
                    sourceLibraryId);

            // ProcessMode.Single keeps the groups as found. Every other mode is reshaped relative
            // to sourceLibraryId after grouping, so this call has to come after the grouping step.
            matchGroups = mode2 == ProcessMode.Single
                ? matchGroups
                : DuplicateFinderUtils.PreProcesMultipleLibraries(matchGroups, sourceLibraryId, mode2);

            return matchGroups;
        }

        /// <summary>
        /// Walks the sorted rows once. A row joins the open group when both its Title and Artist
        /// compare as equal to the previous row's, not to the group's first row. A chain of
        /// pairwise-close neighbours can therefore form one group even when its ends differ.
        /// </summary>
        private List<MatchGroup> GetDuplicatesByArtistTitle(IEnumerable<Detail> data, int thresholdValue, string folderToSearch, ProcessMode mode, int sourceLibraryId)
        {
            var matchGroups = new List<MatchGroup>();
            var lastTitle = string.Empty;
            var lastArtist = string.Empty;
            var lastCombinedName = string.Empty;
            var group = new MatchGroup();
            var first = true;
            foreach (var t in data)
            {
                var artist = t.Artist;
                var title = t.Title;
                // Used as the item's SourceTitle and, through lastCombinedName, to tell whether a
                // usable previous row exists.
                var combinedName = DuplicateFinderUtils.GetArtitsTitleString(t.Artist, t.Title, t.Subtitle, t.Remix);
                var addItem = false;
                bool similar;

                // The first row is always treated as similar, so it seeds the initial group.
                if (first) { similar = true; first = false; }
                else
                {
                    // The raw Title and Artist are compared, not combinedName, so subtitle and
                    // remix never split or join a group.
                    var titleMatch = DuplicateFinderUtils.IsEqualString(title, lastTitle, SoundexBlackList);
                    var artistMatch = DuplicateFinderUtils.IsEqualString(artist, lastArtist, SoundexBlackList);
                    similar = titleMatch && artistMatch;
                }

                if (!similar)
                {
                    // When the previous row's combined name was empty, a dissimilar row neither
                    // closes the group nor is added to one. addItem stays false, so the row is
                    // dropped and the open group stays open.
                    if (lastCombinedName != string.Empty)
                    {
                        // A run of one row has nothing to match, so it is discarded when the group
                        // is replaced.
                        if (group.Items.Count > 1)
                        {
                            DuplicateFinderUtils.ProcessGroup(matchGroups, group, thresholdValue, folderToSearch, mode, sourceLibraryId, SoundexBlackList);
                        }

                        group = new MatchGroup();
                        addItem = true;
                    }
                }
                else
                {
                    addItem = true;
                }
                
                // These are updated even for a dropped row, so the next row is compared against
                // that dropped row.
                lastCombinedName = combinedName;
                lastTitle = title;
                lastArtist = artist;

                var id = t.Id;

                if (addItem == false) continue;

                var item = CreateMatchItem(id, combinedName, t);

                group.Items.Add(item);
            }

            // The trailing group is handed over without the more-than-one check. It may hold one
            // row, or none when data was empty.
            DuplicateFinderUtils.ProcessGroup(matchGroups, group, thresholdValue, folderToSearch, mode, sourceLibraryId, SoundexBlackList);
            return matchGroups;
        }

        /// <summary>
        /// Same single-pass run grouping as GetDuplicatesByArtistTitle, comparing raw titles only.
        /// Here every dissimilar row always starts a new group and is added to it, and the item's
        /// SourceTitle is the raw Title rather than a combined name.
        /// </summary>
        private static List<MatchGroup> GetDuplicatesByTitle(IEnumerable<Detail> data, int thresholdValue, string folderToSearch, ProcessMode mode, int sourceLibraryId)
        {
            var matchGroups = new List<MatchGroup>();

            var lastTitle = string.Empty;

            var group = new MatchGroup();
            var first = true;
            foreach (var t in data)
            {
                var combinedName = DuplicateFinderUtils.GetTitleString(t.Title, t.Subtitle, t.Remix);
                var addItem = false;
                bool similar;

                if (first)
                {
                    first = false;
                    similar = true;
                }
                else
                {
                    similar = DuplicateFinderUtils.IsEqualString(t.Title, lastTitle, SoundexBlackList);
                }

                if (!similar)
                {
                    // The first item sets first = false and so never reaches this check. After it,
                    // lastTitle is only empty when a previous title string was empty. In that case
                    // the run before a dissimilar item is not processed, but the item still starts
                    // a new group.
                    if (lastTitle != string.Empty && group.Items.Count > 1)
                    {
                        DuplicateFinderUtils.ProcessGroup(matchGroups, group, thresholdValue, folderToSearch, mode, sourceLibraryId, SoundexBlackList);
                    }

                    // The dissimilar row becomes the first member of the new group.
                    group = new MatchGroup();
                    addItem = true;
                }
                else
                {
                    addItem = true;
                }

                // lastTitle is set to the raw Title, matching the raw t.Title used by the next
                // comparison at IsEqualString.
                lastTitle = t.Title;

                var id = t.Id;

                if (addItem == false) continue;

                // SourceTitle receives the raw title here, while CreateMatchItem builds the item's
                // Title from title, subtitle and remix.
                var item = CreateMatchItem(id, t.Title, t);

                group.Items.Add(item);
            }

            // As in the artist-title pass, the last group is processed whatever its size.
            DuplicateFinderUtils.ProcessGroup(matchGroups, group, thresholdValue, folderToSearch, mode, sourceLibraryId, SoundexBlackList);
            return matchGroups;
        }

        /// <summary>
        /// Copies the Detail fields onto a MatchItem. Year comes from RelYear, and Title is the
        /// combined title string, so SourceTitle, which the caller supplies, may differ from it.
        /// </summary>
        private static MatchItem CreateMatchItem(int id, string sourceTitle, Detail data)
        {
            var item = new MatchItem()
            {
                DetailId = id,
                SourceTitle = sourceTitle,
                Title = DuplicateFinderUtils.GetTitleString(data.Title, data.Subtitle, data.Remix),
                Artist = data.Artist,
                SongLength = data.Songlength,
                Bitrate = data.Bitrate,
                Path = data.Path,
                Filename = data.Filename,
                Album = data.Album,
                Year = data.RelYear,
                Genre = data.Genre,
                Rating = data.Rating,
                LibraryId = data.LibraryId,
                LibraryName = data.LibraryName
            };

            return item;
        }
        #endregion

        #region Album DupFinder
        /// <summary>
        /// Follows the same steps as the track search, with Album rows loaded per library and no
        /// extension filtering. It sorts by AlbumArtist, Title and AlbumLength, or by Title and
        /// AlbumLength, before the one-pass grouping.
        /// </summary>
        public List<MatchGroup> FindDuplicateAlumbsInLibraries(
            DuplicateFinderMode mode,
            List<LibraryConnection> libraries,
            int? userId = null,
            int thresholdValue = 5,
            string folder = "",
            bool useSoundexBlackList = true,
            DuplicateFileTypes fileTypes = DuplicateFileTypes.All)
        {
            _duplicateFileTypes = fileTypes;
            var referenceCollection = new List<HeliumReferenceCollection>();

            var idLists = libraries.Select(l => l.LibraryId);
            var sourceLibraryId = DuplicateFinderUtils.GetSourceLibraryId(libraries);
            var mode2 = DuplicateFinderUtils.GetProcessMode(libraries);

            var slbs = new List<SoundexBlackList>();
            var albums = new List<Album>();
            foreach (var l in libraries)
            {
                referenceCollection.Add(_dupRepository.GetIdList(l, true));

                if (useSoundexBlackList)
                {
                    var slb = _dupRepository.GetSoundexBlackList(l);
                    if(slb != null) slbs.Add(_dupRepository.GetSoundexBlackList(l));
                }

                // Albums from all libraries go into one list, so groups can mix libraries before
                // the multi-library reshape.
                albums.AddRange(_dupRepository.GetAlbums(mode, l));
            }

            CacheManager.Instance.Set(slbs.FirstOrDefault());

            // As with tracks, sorting puts candidate albums next to each other, because each album
            // is compared only with its predecessor.
            var matchGroups = mode == DuplicateFinderMode.ArtistTitleMode
                ?
                    GetAlbumDuplicatesByArtistTitle(albums.OrderBy(a => a.AlbumArtist).ThenBy(a => a.Title).ThenBy(a => a.AlbumLength), thresholdValue, folder, mode2, sourceLibraryId)
                :
                    GetAlbumDuplicatesByTitle(
                    albums.OrderBy(a => a.Title).ThenBy(a => a.AlbumLength),
                    thresholdValue,
                    folder,
                    mode2,
                    sourceLibraryId);

            // Non-single modes are reshaped around sourceLibraryId after grouping, exactly as in
            // the track search.
            matchGroups = mode2 == ProcessMode.Single
                ? matchGroups
                : DuplicateFinderUtils.PreProcesMultipleLibraries(matchGroups, sourceLibraryId, mode2);

            return matchGroups;
        }

        /// <summary>
        /// Compares album titles with Soundex.CompareAlbumStrings, which takes no black list. Album
        /// artists go through IsEqualString with the cached black list, and both must match for an
        /// album to join the open group.
        /// </summary>
        private static List<MatchGroup> GetAlbumDuplicatesByArtistTitle(IEnumerable<Album> albums, int thresholdValue, string folder, ProcessMode mode, int sourceLibraryId)
        {
            var matchGroups = new List<MatchGroup>();

            var lastTitle = string.Empty;
            var lastArtist = string.Empty;
            var lastCombinedName = string.Empty;

            var group = new MatchGroup();
            // A null sequence yields an empty list without calling ProcessAlbumGroup.
            if (albums == null) return matchGroups;
            var first = true;
            foreach (var a in albums)
            {
                var title = a.Title;
                var artist = a.AlbumArtist;
                // For example, "Queen - Jazz". With both parts null or empty it is still " - ".
                var combinedName = string.Format("{0} - {1}", a.AlbumArtist, a.Title);
                var addItem = false;
                bool similar;

                if (first) { first = false; similar = true; }
                else
                {
                    var titleMatch = Soundex.CompareAlbumStrings(title, lastTitle);
                    var artistMatch = DuplicateFinderUtils.IsEqualString(artist, lastArtist, SoundexBlackList);
                    similar = titleMatch && artistMatch;
                }

                if (!similar)
                {
                    // Because the format always yields at least " - ", lastCombinedName is never
                    // empty after the first album. This check therefore always passes, and every
                    // dissimilar album closes the open group and starts a new one.
                    if (lastCombinedName != string.Empty)
                    {
                        if (group.Items.Count > 1)
                        {
                            // The name passed is the combined name of the closed group's last
                            // album, not its first.
                            DuplicateFinderUtils.ProcessAlbumGroup(lastCombinedName, matchGroups, group, thresholdValue, folder, mode, sourceLibraryId);
                        }

                        group = new MatchGroup();
                        addItem = true;
                    }
                }
                else
                {
                    addItem = true;
                }

                lastTitle = title;
                lastArtist = artist;
                lastCombinedName = combinedName;

                var albumId = a.AlbumId;

                if (addItem == false) continue;

                var item = CreateAlbumMatchItem(albumId, a);
                group.Items.Add(item);
            }

            // For an empty sequence this passes an empty name and an empty group. Otherwise it
            // passes the last album's combined name with a group of any size.
            DuplicateFinderUtils.ProcessAlbumGroup(lastCombinedName, matchGroups, group, thresholdValue, folder, mode, sourceLibraryId);
            return matchGroups;
        }

        /// <summary>
        /// Title-only version of the album pass. Titles are compared with
        /// Soundex.CompareAlbumStrings, and every dissimilar album opens and joins a new group.
        /// </summary>
        private static List<MatchGroup> GetAlbumDuplicatesByTitle(IEnumerable<Album> albums, int thresholdValue, string folder, ProcessMode mode, int sourceLibraryId)
        {
            var matchGroups = new List<MatchGroup>();

            var lastTitle = string.Empty;

            var group = new MatchGroup();
            if (albums == null) return matchGroups;
            var first = true;

            foreach (var a in albums)
            {
                var title = a.Title;
                var addItem = false;
                bool similar;

                if (first)
                {
                    first = false;
                    similar = true;
                }
                else
                {
                    // Only the previous album's title is compared, so grouping chains through
                    // neighbours.
                    similar = Soundex.CompareAlbumStrings(title, lastTitle);
                }

                if (!similar)
                {
                    // A dissimilar album that follows one with an empty title does not process the
                    // run before it, but still starts a group.
                    if (lastTitle != string.Empty && group.Items.Count > 1)
                    {
                        // lastTitle here is the title of the last album in the group being closed.
                        DuplicateFinderUtils.ProcessAlbumGroup(lastTitle, matchGroups, group, thresholdValue, folder, mode, sourceLibraryId);
                    }

                    group = new MatchGroup();
                    addItem = true;
                }
                else
                {
                    addItem = true;
                }

                lastTitle = title;

                var albumId = a.AlbumId;

                if (addItem == false) continue;

                var item = CreateAlbumMatchItem(albumId, a);
                group.Items.Add(item);
            }

            // The trailing group is processed regardless of its size.
            DuplicateFinderUtils.ProcessAlbumGroup(lastTitle, matchGroups, group, thresholdValue, folder, mode, sourceLibraryId);
            return matchGroups;
        }

        /// <summary>
        /// Copies album fields onto an AlbumMatchItem. SourceTitle comes from CombinedTitle rather
        /// than from being built here.
        /// </summary>
        private static AlbumMatchItem CreateAlbumMatchItem(int albumId, Album album)
        {
            var item = new AlbumMatchItem()
            {
                AlbumId = albumId,
                SourceTitle = album.CombinedTitle,
                Title = album.Title,
                AlbumArtist = album.AlbumArtist,
                AlbumItems = album.AlbumItems,
                AlbumLength = album.AlbumLength,
                AlbumSize = album.AlbumSize,
                ReleaseType = album.ReleaseType,
                ReleaseYear = album.ReleaseYear,
                PartOfSeries = album.PartOfSeries,
                AlbumNumberOfDiscs = album.AlbumNumberOfDiscs,
                AlbumPath = album.AlbumPath,
                Bitrate = album.Bitrate,
                LibraryId = album.LibraryId,
                LibraryName = album.LibraryName
            };

            return item;
        }
        #endregion

        #region Async
        /// <summary>
        /// Runs the synchronous search on a thread-pool thread. An exception it throws is stored in
        /// the returned task and rethrown when the task is awaited.
        /// </summary>
        public Task<List<MatchGroup>> FindDuplicateTracksInLibrariesAsync(DuplicateFinderMode mode, List<LibraryConnection> libraries,
            int? userId = null, int thresholdValue = 5, string folder = "", bool useSoundexBlackList = true,
            DuplicateFileTypes fileTypes = DuplicateFileTypes.All)
        {
            return Task.Run(() => FindDuplicateTracksInLibraries(mode, libraries, userId, thresholdValue, folder, useSoundexBlackList, fileTypes));
        }

        /// <summary>
        /// Same wrapper for the album search.
        /// </summary>
        public Task<List<MatchGroup>> FindDuplicateAlumbsInLibrariesAsync(DuplicateFinderMode mode, List<LibraryConnection> libraries,
            int? userId = null, int thresholdValue = 5, string folder = "", bool useSoundexBlackList = true,
            DuplicateFileTypes fileTypes = DuplicateFileTypes.All)
        {
            return Task.Run(() => FindDuplicateAlumbsInLibraries(mode, libraries, userId, thresholdValue, folder, useSoundexBlackList, fileTypes));
        }
        #endregion

        #region Artist DupFinder
        /// <summary>
        /// Artists in name order; an artist joins the open group when its name sounds like the
        /// previous one's (with the black list cached by the last track or album search). Each
        /// group suggests the artist to keep (IsTarget): the one with the most items, and with
        /// byArtistImage one with a picture before one without.
        /// </summary>
        public Task<List<MatchGroup>> FindDuplicateArtistsAsync(IHeliumArtistCache artistCache, bool useSoundexBlackList = true, bool byArtistImage = false)
        {
            return Task.Run(() =>
            {
                // When the black list is off, null is passed to every comparison and the cache is
                // not read.
                var blackList = useSoundexBlackList ? SoundexBlackList : null;
                var matchGroups = new List<MatchGroup>();
                var group = new List<HeliumArtist>();
                // Blank names are skipped, and the case-insensitive sort puts names such as "abba"
                // and "ABBA" next to each other.
                var artists = artistCache.Data.Values
                    .Where(a => !string.IsNullOrWhiteSpace(a.ArtistName))
                    .OrderBy(a => a.ArtistName, StringComparer.InvariantCultureIgnoreCase);

                foreach (var artist in artists)
                {
                    // An artist is compared with the last member of the open group, so a run of
                    // close neighbours chains into one group. The Count check lets the first
                    // artist start the initial group.
                    if (group.Count > 0 && !DuplicateFinderUtils.IsEqualString(artist.ArtistName, group[group.Count - 1].ArtistName, blackList))
                    {
                        AddArtistGroup(matchGroups, group, byArtistImage);
                        group = new List<HeliumArtist>();
                    }
                    group.Add(artist);
                }

                // Closes the last group. Because AddArtistGroup ignores groups under two, an empty
                // cache gives an empty list.
                AddArtistGroup(matchGroups, group, byArtistImage);
                return matchGroups;
            });
        }

        /// <summary>
        /// Turns one run of similar artists into a MatchGroup and marks one member as the target.
        /// </summary>
        private static void AddArtistGroup(List<MatchGroup> matchGroups, List<HeliumArtist> group, bool byArtistImage)
        {
            // A single artist has no duplicate, so it produces no group.
            if (group.Count < 2) return;

            var first = group[0];
            // The first key is false for every artist unless byArtistImage is set, in which case
            // artists with a picture sort first. OrderBy is stable, so ties keep name order and
            // the earliest wins. For example, A with 10 items and no picture and B with 4 items
            // and a picture gives A by default and B with byArtistImage.
            var target = group
                .OrderByDescending(a => byArtistImage && !string.IsNullOrEmpty(a.ArtistPicturePath))
                .ThenByDescending(a => a.TotalItems)
                .First();

            // The group is named after its first artist in name order, which is also the reference
            // for every MatchRating.
            var matchGroup = new MatchGroup { Name = first.ArtistName };
            foreach (var artist in group)
            {
                // Country is never null on the item, and the first artist is rated against its own
                // name.
                matchGroup.Items.Add(new ArtistMatchItem
                {
                    ArtistId = artist.ArtistId,
                    ArtistName = artist.ArtistName,
                    Country = artist.Country ?? string.Empty,
                    TotalItems = artist.TotalItems,
                    Rating = artist.Rating,
                    IsTarget = ReferenceEquals(artist, target),
                    MatchRating = DuplicateFinderUtils.GetMatchRating(first.ArtistName, artist.ArtistName)
                });
            }

            // Groups are added in artist name order.
            matchGroups.Add(matchGroup);
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Returns the LibraryBlackList of whatever SoundexBlackList the cache holds, or null when
        /// the cache has none. Being static, it serves every instance and the artist search alike.
        /// </summary>
        public static List<string> SoundexBlackList
        {
            get
            {
                return CacheManager.Instance.GetTypeOrNull<SoundexBlackList>()?.LibraryBlackList;
            }
        }
        #endregion
    }
}
