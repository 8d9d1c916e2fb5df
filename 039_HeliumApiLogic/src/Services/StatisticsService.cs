/*
 * Builds chart data for statistics views from label/count pairs returned by the statistics data
 * access, plus a playtime summary from the general data access. Each chart method fetches pairs,
 * may shrink them, and splits them into parallel Labels and Data lists whose indexes line up. Year
 * charts go through Reduce to fit VERTICAL_BAR_CHART_MAX_ENTRIES, and top-N charts take the first
 * HORIZONTAL_BAR_CHART_MAX_ENTRIES. Rating charts merge through ReduceRatings, and the daily play
 * chart fills empty days with zeros. The only instance state is the two injected data-access
 * objects.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using System.Linq;


using Helium.Api.Models.Interfaces.Services;
using Helium.Api.Models.ViewModels;
using Helium.Api.Models.Interfaces.Data;
using Helium.Api.Models.Entities;
using Helium.Api.Models.Dto;
using Helium.Api.Logic.Extensions;
using Helium.Api.Utils.Helpers;

namespace Helium.Api.Logic.Services
{
    public class StatisticsService : IStatisticsService
    {
        private IStatisticsDataAccess statisticsDataAccess { get; set; }
        private IGeneralDataAccess generalDataAccess { get; set; }

        /// <summary>
        /// Upper bound on entries for year charts; Reduce merges the earliest entries into one
        /// range bucket to stay within it.
        /// </summary>
        private const int VERTICAL_BAR_CHART_MAX_ENTRIES = 30;
        /// <summary>
        /// Top-N charts keep only this many leading entries, so the order from the data access
        /// decides which ones survive.
        /// </summary>
        private const int HORIZONTAL_BAR_CHART_MAX_ENTRIES = 20;
        /// <summary>
        /// Number of calendar days, today included, covered by GetPlayedLast30Days.
        /// </summary>
        private const int PLAYED_LAST_30_DAYS_COUNT = 30;

    public StatisticsService(IStatisticsDataAccess statisticsDataAccess, IGeneralDataAccess databaseRepository)
    {
            this.statisticsDataAccess = statisticsDataAccess;
            this.generalDataAccess = databaseRepository;
    }

        public StatisticsViewModel GetReleasesByReleaseYear()
        {
            var releasesByReleaseYear = statisticsDataAccess.GetReleasesByReleaseYear();
            // ToList is needed because Reduce indexes into a List; with more than 30 years the
            // leading ones collapse into one "first-last" label.
            releasesByReleaseYear = Reduce(releasesByReleaseYear.ToList(), VERTICAL_BAR_CHART_MAX_ENTRIES);
            return new StatisticsViewModel()
            {
                Labels = releasesByReleaseYear.Select(r => r.Item1).ToList(),
                Data = releasesByReleaseYear.Select(r => r.Item2).ToList()
            };
        }

        public StatisticsViewModel GetTracksByRecordingYear()
        {
            var tracksByRecordingYear = statisticsDataAccess.GetTracksByRecordingYear();
            tracksByRecordingYear = Reduce(tracksByRecordingYear.ToList(), VERTICAL_BAR_CHART_MAX_ENTRIES);
            return new StatisticsViewModel() { Labels = tracksByRecordingYear.Select(r => r.Item1).ToList(), Data = tracksByRecordingYear.Select(r => r.Item2).ToList() };

        }

        public StatisticsViewModel GetTopArtists()
        {
            // Take keeps the first 20 pairs in the order the data access returns them; no sorting
            // happens here.
            var topArtists = statisticsDataAccess.GetTopArtists().Take(HORIZONTAL_BAR_CHART_MAX_ENTRIES).ToList();
            return new StatisticsViewModel() { Labels = topArtists.Select(r => r.Item1).ToList(), Data = topArtists.Select(r => r.Item2).ToList() };

        }

        public StatisticsViewModel GetTopGenres()
        {
            var topGenres = statisticsDataAccess.GetTopGenres().Take(HORIZONTAL_BAR_CHART_MAX_ENTRIES).ToList();
            return new StatisticsViewModel() { Labels = topGenres.Select(r => r.Item1).ToList(), Data = topGenres.Select(r => r.Item2).ToList() };
        }

        public StatisticsViewModel GetTopLabels()
        {
            var topLabels = statisticsDataAccess.GetTopLabels().Take(HORIZONTAL_BAR_CHART_MAX_ENTRIES).ToList();
            return new StatisticsViewModel() { Labels = topLabels.Select(r => r.Item1).ToList(), Data = topLabels.Select(r => r.Item2).ToList() };
        }

        public StatisticsViewModelAlt GetReleaseTypes()
        {
            // The Alt model wraps values in a list of datasets, and these charts always use
            // exactly one dataset.
            var entries = statisticsDataAccess.GetReleaseTypes().ToList();

            return new StatisticsViewModelAlt()
            {
                Labels = entries.Select(r => r.Item1).ToList(),
                Datasets = new List<StatData>
                {
                    new StatData()
                    {
                        Data = entries.Select(r => r.Item2).ToList()
                    }
                }
            };
        }


        public StatisticsViewModelAlt GetFileTypes()
        {
            var entries = statisticsDataAccess.GetFileTypes().ToList();

            return new StatisticsViewModelAlt()
            {
                Labels = entries.Select(r => r.Item1).ToList(),
                Datasets = new List<StatData>
                {
                    new StatData()
                    {
                        Data = entries.Select(r => r.Item2).ToList()
                    }
                }
            };
        }

        public StatisticsViewModelAlt GetTrackRatings()
        {
            // Raw rating values are merged onto closest ratings before being split into labels and
            // values.
            var entries = ReduceRatings(statisticsDataAccess.GetTrackRatings());

            return new StatisticsViewModelAlt()
            {
                Labels = entries.Select(r => r.Label).ToList(),
                Datasets = new List<StatData>
                {
                    new StatData()
                    {
                        Data = entries.Select(r => r.Value).ToList()
                    }
                }
            };
        }

        public StatisticsViewModelAlt GetAlbumRatings()
        {
            var entries = ReduceRatings(statisticsDataAccess.GetAlbumRatings());
            return new StatisticsViewModelAlt()
            {
                Labels = entries.Select(r => r.Label).ToList(),
                Datasets = new List<StatData>
                {
                    new StatData()
                    {
                        Data = entries.Select(r => r.Value).ToList()
                    }
                }
            };
        }

        public StatisticsViewModelAlt GetArtistRatings()
        {
            var entries = ReduceRatings(statisticsDataAccess.GetArtistRatings());
            return new StatisticsViewModelAlt()
            {
                Labels = entries.Select(r => r.Label).ToList(),
                Datasets = new List<StatData>
                {
                    new StatData()
                    {
                        Data = entries.Select(r => r.Value).ToList()
                    }
                }
            };
        }


        public GeneralStatisticsViewModel GetGeneralStatistics()
        {
            GeneralStatisticsDto generalStatisticsDto = generalDataAccess.GetGeneralStatistics();

            // Breaks total seconds into days, hours, minutes and seconds by repeated modulo and
            // division; e.g. 90061 s gives 90061 % 60 = 1 s, 1501 min % 60 = 1 min, 25 h % 24 = 1
            // h, and 1 day.
            long totaltimeSeconds = generalStatisticsDto.TotalPlaytimeSeconds;
            long s = totaltimeSeconds % 60;
            long totaltimeMinutes = totaltimeSeconds / 60; //"minutes"
            long m = totaltimeMinutes % 60;
            long totalTimeHours = totaltimeMinutes / 60; //"hours"
            long h = totalTimeHours % 24;
            long totalTimeDays = totalTimeHours / 24; //"days"
            // Days get no modulo, so they carry the whole remaining quotient.
            long d = totalTimeDays;

            return new GeneralStatisticsViewModel()
            {
                NumberOfTracks = generalStatisticsDto.NumberOfTracks,
                NumberOfArtists = generalStatisticsDto.NumberOfArtists,
                NumberOfReleases = generalStatisticsDto.NumberOfReleases,
                NumberOfGenres = generalStatisticsDto.NumberOfGenres,
                NumberOfLabels = generalStatisticsDto.NumberOfLabels,
                TotalPlaytimeDays = (int)d,
                TotalPlaytimeHours = (int)h,
                TotalPlaytimeMinutes = (int)m,
                TotalPlaytimeSeconds = (int)s
            };
        }

        public StatisticsViewModel GetPlayedLast30Days()
        {
            var today = DateTime.Today;
            // With a count of 30 the window starts 29 days before today, so today is the 30th day.
            var fromDate = today.AddDays(-(PLAYED_LAST_30_DAYS_COUNT - 1));
            // End of today at 23:59:59, so plays made today fall inside the queried range.
            var toDate = today.AddDays(1).AddSeconds(-1);

            // Pre-filling every day with zero makes days without plays still appear, and
            // SortedDictionary keeps the labels in date order.
            var entries = new SortedDictionary<DateTime, int>();
            for (var date = fromDate; date <= today; date = date.AddDays(1))
            {
                entries[date] = 0;
            }

            var rawDates = statisticsDataAccess.GetPlayedLast30Days(fromDate, toDate);
            foreach (var dt in rawDates)
            {
                // Only the date part counts; timestamps outside the prefilled window are ignored
                // rather than adding new days.
                var d = dt.Date;
                if (entries.ContainsKey(d))
                {
                    entries[d]++;
                }
            }

            return new StatisticsViewModel
            {
                Labels = entries.Keys.Select(d => d.ToString("yyyy-MM-dd")).ToList(),
                Data = entries.Values.ToList()
            };
        }

        /// <summary>
        /// Groups rating counts by RatingHelper.GetClosestRating, summing counts that land on the
        /// same closest rating; entries keep the order in which each closest rating is first seen.
        /// Both add branches end up labelling the entry with the closest rating, since in the first
        /// one it equals the raw rating.
        /// </summary>
        public static List<StatisticsEntry> ReduceRatings(IEnumerable<Tuple<int, int>> artistRatings)
        {

            var entries = new List<StatisticsEntry>();
            var ratings = artistRatings;
            foreach (var rating in ratings)
            {
                // The helper takes a byte, so the int rating is cast before the lookup.
                var closestRating = RatingHelper.GetClosestRating((byte) rating.Item1);

                // Linear search by label text, which finds an earlier bucket for the same closest
                // rating.
                var entry = entries.FirstOrDefault(i => i.Label == closestRating.ToString());

                if (closestRating == rating.Item1 && entry == null)
                {
                    entries.Add(new StatisticsEntry
                    {
                        Label = rating.Item1.ToString(),
                        Value = rating.Item2
                    });
                    continue;
                }

                if (entry == null)
                {
                    entries.Add(new StatisticsEntry
                    {
                        Label = closestRating.ToString(),
                        Value = rating.Item2
                    });
                    continue;
                }

                // A bucket for this closest rating already exists, so the count is added to it;
                // e.g. two raw ratings mapping to one closest rating with counts 3 and 4 give a
                // single entry of 7.
                entry.Value += rating.Item2;
            }

            return entries;
        }

        /// <summary>
        /// Shrinks the list to exactly maxCount entries by merging the leading ones into one bucket
        /// labelled "first-last". E.g. 35 entries and maxCount 30: entriesInCategroy = 35 - 30 + 1
        /// = 6, indexes 0–5 are summed into one entry, and the remaining 29 follow, 30 in total.
        /// The label uses the items at positions 0 and 5, so it depends on the input order.
        /// </summary>
        public static List<Tuple<string, int>> Reduce(List<Tuple<string, int>> releases, int maxCount)
        {
            var entries = new List<Tuple<string, int>>();

            if (releases.Count > maxCount)
            {
                int entriesInCategroy = releases.Count - maxCount + 1;
                int valueOfCategory = 0;
                for (int i = 0; i < entriesInCategroy; i++)
                {
                    valueOfCategory += releases[i].Item2;
                }

                var key = $"{releases[0].Item1}-{releases[entriesInCategroy - 1].Item1}";

                entries.Add(new Tuple<string, int>(key, valueOfCategory));
                // Add rest
                for (var i = entriesInCategroy; i < releases.Count; i++)
                {
                    entries.Add(new Tuple<string, int>(releases[i].Item1, releases[i].Item2));
                }
            }
            else
            {
                // At or under the limit the same list instance is returned, not a copy.
                entries = releases;
            }

            return entries;
        }
    }
}
