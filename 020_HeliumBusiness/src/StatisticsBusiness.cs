/*
 * Turns the raw statistics returned by an IStatisticsDal into chart-ready data, passing each
 * caller's RepositoryBase straight through to the data layer. Ranking lists of TextItem get a
 * PercentOfTotal share: the most-played lists divide by the user's total plays, while the top
 * lists and file types, labels and release types divide by TotalTracksAsync. The StatisticsItem
 * collections instead get a Percent relative to the largest entry, with a floor of 0.04. A few
 * methods add data from TracksCache, LabelCache or HeliumGlobal, and only some catch data-layer
 * exceptions and return empty results; the rest let them propagate to the caller.
 */
using System;
using Helium.Business.Interfaces;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Helium.App.Interfaces;
using Helium.Abstractions.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.Business.Caches;
using Helium.Dal.Core.Repositories.Base;
using Helium.App.Dal.Interfaces;
using System.Threading.Tasks;
using Helium.Models;
using Helium.Models.Types;
using ZalreLia.Abstractions.Types;

namespace Helium.Business
{
    public partial class StatisticsBusiness : IStatisticsBusiness
    {
        #region Properties (2) 

        /// <summary>
        /// Data-layer source for every query in the class; the class holds no other state besides
        /// the logger.
        /// </summary>
        private readonly IStatisticsDal _dal;
        /// <summary>
        /// Used only by GetPlayedThisMonth and GetTopFiletypes to record caught exceptions; the
        /// other catch blocks discard the exception without logging.
        /// </summary>
        private readonly ILog _log;

        #endregion Properties 

        #region Constructors (1) 

        public StatisticsBusiness(IStatisticsDal dal, ILog log)
        {
            _dal = dal;
            _log = log;
            // Tags this logger instance with the class name before any method can write an error
            // through it.
            log.SetClassName("StatisticsBusiness");
        }

        #endregion Constructors 

        #region Methods (34) 

        /// <summary>
        /// Each genre's share is measured against the user's total play count, which
        /// TotalPlaysForUserAsync fetches for the same repository as the genre list.
        /// </summary>
        public async Task<List<TextItem>> GetMostPlayedGenres(RepositoryBase rep)
        {
            // The total is awaited before the list, so it costs one extra round trip even when the
            // list turns out empty.
            int totalPlays = await _dal.TotalPlaysForUserAsync(rep);
            var items = await _dal.GetMostPlayedGenresAsync(rep);
            if (items.Count == 0)
                return items;

            foreach (TextItem t in items)
            {
                t.TotalPlays = t.Value;
                // Integer Value is cast to double so the division keeps its fraction, e.g. 25
                // plays of 200 gives 0.125, which the next line scales to 12.5.
                double percent = (double)t.Value / totalPlays;
                percent = percent *= 100;
                t.PercentOfTotal = percent;
            }

            return items;
        }

        /// <summary>
        /// Same calculation as GetMostPlayedGenres, applied to artists; TotalPlays simply mirrors
        /// Value.
        /// </summary>
        public async Task<List<TextItem>> GetMostPlayedArtists(RepositoryBase rep)
        {
            int totalPlays = await _dal.TotalPlaysForUserAsync(rep);
            var items = await _dal.GetMostPlayedArtistsAsync(rep);
            if (items.Count == 0)
                return items;

            foreach (TextItem t in items)
            {
                t.TotalPlays = t.Value;
                double percent = (double)t.Value / totalPlays;
                percent = percent *= 100;
                t.PercentOfTotal = percent;
            }

            return items;
        }

        /// <summary>
        /// Same calculation as GetMostPlayedGenres, applied to release years.
        /// </summary>
        public async Task<List<TextItem>> GetMostPlayedYears(RepositoryBase rep)
        {
            int totalPlays = await _dal.TotalPlaysForUserAsync(rep);
            var items = await _dal.GetMostPlayedYearsAsync(rep);
            if (items.Count == 0)
                return items;

            foreach (TextItem t in items)
            {
                t.TotalPlays = t.Value;
                double percent = (double)t.Value / totalPlays;
                percent = percent *= 100;
                t.PercentOfTotal = percent;
            }

            return items;
        }
        /// <summary>
        /// The "Top" lists measure each genre against TotalTracksAsync, which takes no repository
        /// argument, rather than against the user's plays, so these percentages use a different
        /// base than the MostPlayed methods.
        /// </summary>
        public async Task<List<TextItem>> GetTopGenres(RepositoryBase rep)
        {
            int totalPlays = await _dal.TotalTracksAsync();
            var items = await _dal.GetTopGenresAsync(rep);
            if (items.Count == 0)
                return items;

            foreach (TextItem t in items)
            {
                t.TotalPlays = t.Value;
                double percent = (double)t.Value / totalPlays;
                percent = percent *= 100;
                t.PercentOfTotal = percent;
            }

            return items;
        }

        /// <summary>
        /// Same track-count base as GetTopGenres, applied to artists; e.g. 40 tracks of 1,000 gives
        /// PercentOfTotal 4.
        /// </summary>
        public async Task<List<TextItem>> GetTopArtists(RepositoryBase rep)
        {
            int totalPlays = await _dal.TotalTracksAsync();
            var items = await _dal.GetTopArtistsAsync(rep);
            if (items.Count == 0)
                return items;

            foreach (TextItem t in items)
            {
                t.TotalPlays = t.Value;
                double percent = (double)t.Value / totalPlays;
                percent = percent *= 100;
                t.PercentOfTotal = percent;
            }

            return items;
        }

        /// <summary>
        /// Same track-count base as GetTopGenres, applied to years.
        /// </summary>
        public async Task<List<TextItem>> GetTopYears(RepositoryBase rep)
        {
            int totalPlays = await _dal.TotalTracksAsync();
            var items = await _dal.GetTopYearsAsync(rep);
            if (items.Count == 0)
                return items;

            foreach (TextItem t in items)
            {
                t.TotalPlays = t.Value;
                double percent = (double)t.Value / totalPlays;
                percent = percent *= 100;
                t.PercentOfTotal = percent;
            }

            return items;
        }


        /// <summary>
        /// Returns the data layer's list unchanged; any exception is logged with its stack trace
        /// and replaced by an empty list, so callers never see the failure.
        /// </summary>
        public async Task<List<TextItem>> GetPlayedThisMonth(RepositoryBase rep)
        {
            try
            {
                return await _dal.GetPlayedThisMonthAsync(rep);
            }
            catch (Exception ex)
            {
                _log.Error("GetPlayedThisMonth: " + ex.Message + " st:" + ex.StackTrace, false);
                return new List<TextItem>();
            }
        }

        /// <summary>
        /// The following six methods forward to the data layer with no added processing or error
        /// handling.
        /// </summary>
        public async Task<List<TextItem>> GetPlayedHours(RepositoryBase rep)
        {
            return await _dal.GetPlayedHoursAsync(rep);
        }

        public async Task<List<TextItem>> GetPlayedDays(RepositoryBase rep)
        {
            return await _dal.GetPlayedDaysAsync(rep);
        }

        public async Task<List<TextItem>> GetPlayedWeeks(RepositoryBase rep)
        {
            return await _dal.GetPlayedWeeksAsync(rep);
        }

        public async Task<List<TextItem>> GetTrackRatings(RepositoryBase rep)
        {
            return await _dal.GetTrackRatingsAsync(rep);
        }

        public async Task<List<TextItem>> GetAlbumRatings(RepositoryBase rep)
        {
            return await _dal.GetAlbumRatingsAsync(rep);
        }

        public async Task<List<TextItem>> GetArtistRatings(RepositoryBase rep)
        {
            return await _dal.GetArtistRatingsAsync(rep);
        }

        /// <summary>
        /// Builds the list of tracks played on the given day by pairing the track ids from the data
        /// layer with cached track objects, then stamping each with its play time and list
        /// position.
        /// </summary>
        public async Task<List<HeliumTrack>> GetTracksForDayAsync(DateTime date, RepositoryBase rep)
        {
            List<HeliumTrack> tracks = new List<HeliumTrack>();
            // The two lists are matched by position: dateList[i] is the play time for idList[i].
            var (idList, dateList) = await _dal.GetTrackIdsForDayAsync(date, rep);

            foreach (int id in idList)
            {
                // Scans every entry in the in-memory track cache for the id; each added track is
                // the result of Clone, so the LastPlayed and Index set below are written to that
                // result and not to the cache entry.
                KeyValuePair<int, HeliumTrack> track = TracksCache.Tracks.FirstOrDefault(x => x.Key == id);
                tracks.Add(track.Value.Clone());
            }

            // Overwrites LastPlayed with the play time from this day's query, so a track played
            // several times appears once per play, each copy with its own time.
            for (int i = 0; i < dateList.Count; i++)
            {
                tracks[i].LastPlayed = dateList[i];
            }
            // Index records the 0-based position in the returned list, e.g. the third play of the
            // day gets Index 2.
            for (int i = 0; i < tracks.Count; i++)
            {
                tracks[i].Index = i;
            }

            return tracks;
        }

        public async Task<LibraryStatistics> LibraryStatistics(RepositoryBase rep)
        {
            return await _dal.LibraryStatisticsAsync(rep);
        }

        public async Task<PlayingStatistics> PlayingStatistics(RepositoryBase rep)
        {
            return await _dal.PlayingStatisticsAsync(rep);
        }
        /// <summary>
        /// The only synchronous member; returns null when the data layer has no earliest play date
        /// to give.
        /// </summary>
        public DateTime? MinimumPlayedDate(RepositoryBase rep)
        {
            return _dal.MinimumPlayedDate(rep);
        }

        /// <summary>
        /// Scales each genre count against the largest count rather than the total, so the top
        /// entry gets Percent 1.0 and the others a fraction of it.
        /// </summary>
        public async Task<ObservableCollection<TopGenreStatisticsItem>> TopGenreStatisticsItemsAsync(RepositoryBase rep)
        {
            var inList = await _dal.TopGenreStatisticsItemsAsync(rep);
            ObservableCollection<TopGenreStatisticsItem> coll = new ObservableCollection<TopGenreStatisticsItem>();
            if (inList.Count == 0)
                return coll;

            // Max is safe here because the empty case has already returned an empty collection.
            int maxAmount = inList.Max(x => x.Count);
            foreach (TopGenreStatisticsItem i in inList)
            {
                // Example: with a maximum of 50, a count of 25 gives 0.5 and a count of 1 gives
                // 0.02.
                double percent = (double)i.Count/(double) maxAmount;

                // Raises tiny ratios to 0.04, so the count of 1 above is stored as 0.04 and no
                // entry is reported at less than 4% of the largest.
                if (percent < 0.04)
                    percent = 0.04;

                i.Percent = percent;
            }
            coll = new ObservableCollection<TopGenreStatisticsItem>(inList);
            return coll;
        }

        /// <summary>
        /// Same relative-to-maximum scaling and 0.04 floor as TopGenreStatisticsItemsAsync, applied
        /// to artists.
        /// </summary>
        public async Task<ObservableCollection<TopArtistsStatisticsItem>> TopArtistsStatisticsItemsAsync(RepositoryBase rep)
        {
            var inList = await _dal.TopArtistsStatisticsItemsAsync(rep);
            ObservableCollection<TopArtistsStatisticsItem> coll = new ObservableCollection<TopArtistsStatisticsItem>();
            if (inList.Count == 0)
                return coll;

            int maxAmount = inList.Max(x => x.Count);
            foreach (TopArtistsStatisticsItem i in inList)
            {
                double percent = (double)i.Count / (double)maxAmount;

                if (percent < 0.04)
                    percent = 0.04;

                i.Percent = percent;
            }
            coll = new ObservableCollection<TopArtistsStatisticsItem>(inList);
            return coll;
        }

        /// <summary>
        /// Same relative-to-maximum scaling and 0.04 floor, applied to years.
        /// </summary>
        public async Task<ObservableCollection<TopYearStatisticsItem>> TopYearStatisticsItemAsync(RepositoryBase rep)
        {
            var inList = await _dal.TopYearStatisticsItemAsync(rep);
            ObservableCollection<TopYearStatisticsItem> coll = new ObservableCollection<TopYearStatisticsItem>();
            if (inList.Count == 0)
                return coll;

            int maxAmount = inList.Max(x => x.Count);
            foreach (TopYearStatisticsItem i in inList)
            {
                double percent = (double)i.Count / (double)maxAmount;

                if (percent < 0.04)
                    percent = 0.04;

                i.Percent = percent;
            }
            coll = new ObservableCollection<TopYearStatisticsItem>(inList);
            return coll;
        }

        /// <summary>
        /// Same relative-to-maximum scaling and 0.04 floor, applied to labels.
        /// </summary>
        public async Task<ObservableCollection<TopLabelStatisticsItem>> TopLabelsStatisticsItemAsync(RepositoryBase rep)
        {
            var inList = await _dal.TopLabelStatisticsItemAsync(rep);
            ObservableCollection<TopLabelStatisticsItem> coll = new ObservableCollection<TopLabelStatisticsItem>();
            if (inList.Count == 0)
                return coll;

            int maxAmount = inList.Max(x => x.Count);
            foreach (TopLabelStatisticsItem i in inList)
            {
                double percent = (double)i.Count / (double)maxAmount;

                if (percent < 0.04)
                    percent = 0.04;

                i.Percent = percent;
            }
            coll = new ObservableCollection<TopLabelStatisticsItem>(inList);
            return coll;
        }

        /// <summary>
        /// Same relative-to-maximum scaling and 0.04 floor, using the most-played genre counts from
        /// the data layer.
        /// </summary>
        public async Task<ObservableCollection<TopGenreStatisticsItem>> MostPlayedGenreStatisticsItemsAsync(RepositoryBase rep)
        {
            var inList = await _dal.MostPlayedGenreStatisticsItemsAsync(rep);
            ObservableCollection<TopGenreStatisticsItem> coll = new ObservableCollection<TopGenreStatisticsItem>();
            if (inList.Count == 0)
                return coll;

            int maxAmount = inList.Max(x => x.Count);
            foreach (TopGenreStatisticsItem i in inList)
            {
                double percent = (double)i.Count / (double)maxAmount;

                if (percent < 0.04)
                    percent = 0.04;

                i.Percent = percent;
            }
            coll = new ObservableCollection<TopGenreStatisticsItem>(inList);
            return coll;
        }

        /// <summary>
        /// Same scaling as the other StatisticsItems methods, except that a failing data-layer call
        /// yields an empty collection instead of an exception.
        /// </summary>
        public async Task<ObservableCollection<TopArtistsStatisticsItem>> MostPlayedArtistsStatisticsItemsAsync(RepositoryBase rep)
        {
            List<TopArtistsStatisticsItem> inList;
            // Only the fetch is guarded; the scaling below runs outside the try, where Max needs
            // the non-empty check that follows.
            try
            {
                inList = await _dal.MostPlayedArtistsStatisticsItemsAsync(rep);
            }
            catch
            {
                // The exception is discarded without logging, so a failure looks the same as
                // having no data.
                return new ObservableCollection<TopArtistsStatisticsItem>();
            }
            
            

            ObservableCollection<TopArtistsStatisticsItem> coll = new ObservableCollection<TopArtistsStatisticsItem>();
            if (inList.Count == 0)
                return coll;

            int maxAmount = inList.Max(x => x.Count);
            foreach (TopArtistsStatisticsItem i in inList)
            {
                double percent = (double)i.Count / (double)maxAmount;

                if (percent < 0.04)
                    percent = 0.04;

                i.Percent = percent;
            }
            coll = new ObservableCollection<TopArtistsStatisticsItem>(inList);
            return coll;
        }

        /// <summary>
        /// Same relative-to-maximum scaling and 0.04 floor, using the most-played year counts.
        /// </summary>
        public async Task<ObservableCollection<TopYearStatisticsItem>> MostPlayedYearStatisticsItemAsync(RepositoryBase rep)
        {
            var inList = await _dal.MostPlayedYearStatisticsItemsAsync(rep);
            ObservableCollection<TopYearStatisticsItem> coll = new ObservableCollection<TopYearStatisticsItem>();
            if (inList.Count == 0)
                return coll;

            int maxAmount = inList.Max(x => x.Count);
            foreach (TopYearStatisticsItem i in inList)
            {
                double percent = (double)i.Count / (double)maxAmount;

                if (percent < 0.04)
                    percent = 0.04;

                i.Percent = percent;
            }
            coll = new ObservableCollection<TopYearStatisticsItem>(inList);
            return coll;
        }

        /// <summary>
        /// getString is handed to the data layer unchanged; any failure, including one raised by
        /// getString, produces an empty collection.
        /// </summary>
        public async Task<ObservableCollection<PlayedTimeAgoItem>> PlayedHistoryItems(Func<string, string> getString, RepositoryBase rep)
        {
            try
            {
                var inList = await _dal.PlayedHistoryItemsAsync(getString, rep);
                return new ObservableCollection<PlayedTimeAgoItem>(inList);
            }
            catch
            {
                return new ObservableCollection<PlayedTimeAgoItem>();
            }
        }

        /// <summary>
        /// fileType is passed through as a plain int; no conversion to AudioFileTypes happens here.
        /// </summary>
        public async Task<List<FileTypeTrendItem>> FileTypeTrend(int fileType, RepositoryBase rep)
        {
            return await _dal.FileTypeTrendAsync(fileType, rep);
        }

        /// <summary>
        /// userId is forwarded alongside rep without any check in this class.
        /// </summary>
        public async Task<List<FileTypeTrendItem>> PlayTrend(int userId, RepositoryBase rep)
        {
            return await _dal.PlayTrendAsync(userId, rep);
        }



        #region Private Functions


        /// <summary>
        /// Maps a numeric file-type code to a display name; AudioFileTypes values without an
        /// explicit branch fall back to ToString, which gives the enum member name, or the number
        /// itself when the code matches no member.
        /// </summary>
        private string getFileTypeName(int ft)
        {
            var type = (AudioFileTypes)ft;
            string name = string.Empty;

                 if (type == AudioFileTypes.AAC) name = "AAC";
            else if (type == AudioFileTypes.FLAC) name = "FLAC";
            else if (type == AudioFileTypes.MPEG) name = "MPEG";
            else if (type == AudioFileTypes.MPEGPlus) name = "MPEG Plus";
            else if (type == AudioFileTypes.Monkey) name = "Monkey Audio";
            else if (type == AudioFileTypes.OGG) name = "Ogg Vorbis";
            else if (type == AudioFileTypes.WAVE) name = "WAVE";
            else if (type == AudioFileTypes.WMA) name = "WMA";
            else if (type == AudioFileTypes.WavePack) name = "WavPack";
            else if (type == AudioFileTypes.M4A) name = "M4A";
            else name = type.ToString();

            return name;
        }
        #endregion


        /// <summary>
        /// Any data-layer exception is swallowed and replaced by an empty list.
        /// </summary>
        public async Task<List<FileTypeTrendItem>> AddedTrend(RepositoryBase rep)
        {
            try
            {
                return await _dal.AddedTrendAsync(rep);
            }
            catch
            {
                return new List<FileTypeTrendItem>();
            }
            
        }

    
        /// <summary>
        /// Like the other track-based rankings, but each Name holds a numeric file-type code that
        /// is turned into a DisplayName.
        /// </summary>
        public async Task<List<TextItem>> GetTopFiletypes(RepositoryBase rep)
        {
            // Runs outside the try, so a failure fetching the track total propagates to the caller
            // instead of being logged.
            int totalPlays = await _dal.TotalTracksAsync();
            // The try covers the parsing loop too: one Name that is not an integer throws a
            // FormatException, which discards the whole list and logs the error.
            try
            {
                var items = await _dal.GetTopFiletypesAsync(rep);
                if (items.Count == 0)
                    return items;

                foreach (TextItem t in items)
                {
                    t.TotalPlays = t.Value;
                    double percent = (double)t.Value / totalPlays;
                    percent = percent *= 100;
                    t.PercentOfTotal = percent;
                    // Name must hold an integer file-type code, e.g. a Name equal to the numeric
                    // value of AudioFileTypes.FLAC gets the display name "FLAC".
                    t.DisplayName = getFileTypeName(int.Parse(t.Name));
                }

                return items;
            }
            catch(Exception ex)
            {
                _log.Error($"GetTopFiletypes: {ex.Message}, st: {ex.StackTrace}", false);
                return new List<TextItem>();
            }
        }

        /// <summary>
        /// Ranks labels by track count, resolving each returned label id to its name through
        /// LabelCache, and builds new TextItem objects because the data layer returns LookupItem
        /// rows.
        /// </summary>
        public async Task<List<TextItem>> GetTopLabels(RepositoryBase rep)
        {
            // -1 is passed to the data layer when the cache holds no label with an empty name.
            int emptyValue = -1;
            // Finds the id of the label whose name is the empty string, if the cache has one, so
            // the data layer can be told which label id stands for an empty label.
            var r = LabelCache.Labels.Where(x => x.Value.LabelName == "");
            if (r.Any())
            {
                var ret = r.First();
                emptyValue = ret.Value.LabelId;
            }

            int totalPlays = await _dal.TotalTracksAsync();
            // The data layer receives the empty-label id found above together with the repository.
            var items = await _dal.GetTopLabelsAsync(rep, emptyValue);
            if (items.Count == 0)
                return new List<TextItem>();

            List<TextItem> returnList = new List<TextItem>();
            // Each LookupItem's ForeignId is a label id and its Value is the count that becomes
            // both TotalPlays and the base for PercentOfTotal.
            foreach (LookupItem l in items)
            {
                TextItem i = new TextItem();
                i.Value = l.Value;
                // Ids missing from the cache leave Name at the default of a new TextItem, but the
                // item is still added with its count and percentage.
                if (LabelCache.Labels.ContainsKey(l.ForeignId))
                    i.Name = LabelCache.Labels[l.ForeignId].LabelName;

                i.TotalPlays = i.Value;
                double percent = (double)i.Value / totalPlays;
                percent = percent *= 100;

                i.PercentOfTotal = percent;
                returnList.Add(i);
            }

            return returnList;
        }

        /// <summary>
        /// Ranks release types by track count; each Name holds a numeric release-type code that is
        /// turned into a localised DisplayName through HeliumGlobal.
        /// </summary>
        public async Task<List<TextItem>> GetTopReleaseTypes(RepositoryBase rep)
        {
            int totalPlays = await _dal.TotalTracksAsync();
            var items = await _dal.GetTopReleaseTypesAsync(rep);
            if (items.Count == 0)
                return items;

            foreach (TextItem t in items)
            {
                t.TotalPlays = t.Value;
                double percent = (double)t.Value / totalPlays;
                percent = percent *= 100;

                t.PercentOfTotal = percent;
                // A null or empty Name is shown with the Album release-type name.
                if (string.IsNullOrEmpty(t.Name))
                    t.DisplayName = HeliumGlobal.Instance.GetReleaseTypeName(ReleaseTypes.Album);
                else
                {
                    // Parses the code as int, narrows it to byte and then casts it to
                    // ReleaseTypes, e.g. "3" becomes the ReleaseTypes value 3; in an unchecked
                    // context a code of 256 would wrap to 0, and a non-numeric Name throws, since
                    // nothing here catches it.
                    ReleaseTypes r = (ReleaseTypes) (byte)int.Parse(t.Name);
                    t.DisplayName = HeliumGlobal.Instance.GetReleaseTypeName(r);
                }
            }

            return items;
        }
        
        /// <summary>
        /// Forwards to the data layer unchanged; this and the next method add no processing or
        /// error handling.
        /// </summary>
        public async Task<List<TextItem>> GetGetReleasesByReleaseYear(RepositoryBase rep)
        {
            return await _dal.GetGetReleasesByReleaseYearAsync(rep);
        }

        public async Task<List<TextItem>> GetGetReleasesByRecordingYear(RepositoryBase rep)
        {
            return await _dal.GetGetReleasesByRecordingYearAsync(rep);
        }
        #endregion Methods 

    }
}
