/*
 * Turns raw statistics from two injected data-access objects into chart view models. Year series
 * pass through Reduce, which folds the leading entries into one summed range bar so at most 30
 * bars remain. Top-artist, genre and label lists are cut to their first 20 entries. Rating counts
 * pass through ReduceRatings, which merges them into buckets keyed by the nearest value from
 * RatingHelper. The general statistics call splits total playtime seconds into days, hours,
 * minutes and seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Helium.Api.Models.Dto;
using Helium.Api.Models.Entities;
using Helium.Api.Models.V4.Entities;
using Helium.Api.Models.Exceptions;
using Helium.Api.Models.V4.Interfaces.Data;
using Helium.Api.Models.V4.Interfaces.Services;
using Helium.Api.Models.V4.ViewModels;
using Helium.Api.Utils.Helpers;

namespace Helium.Api.Logic.V4.Services;

public class StatisticsService : IStatisticsService
{
    private IStatisticsDataAccess _statisticsDataAccess;
    /// <summary>
    /// Used only by GetGeneralStatistics; every chart method reads from _statisticsDataAccess.
    /// </summary>
    private IGeneralDataAccess _databaseRepository;
    /// <summary>
    /// Reduce returns exactly this many entries whenever the input is longer, because the merged
    /// range bar takes one of the slots.
    /// </summary>
    const int VERTICAL_BAR_CHART_MAX_ENTRIES = 30;
    const int HORIZONTAL_BAR_CHART_MAX_ENTRIES = 20;

    public StatisticsService(IStatisticsDataAccess statisticsDataAccess, IGeneralDataAccess databaseRepository)
    {
        _statisticsDataAccess = statisticsDataAccess;
        _databaseRepository = databaseRepository;
    }

    public StatisticsViewModel GetReleasesByReleaseYear()
    {
        var releases = _statisticsDataAccess.GetReleasesByReleaseYear();
        // ToList is needed because Reduce indexes into the list by position.
        releases = Reduce(releases.ToList(), VERTICAL_BAR_CHART_MAX_ENTRIES);

        return new StatisticsViewModel
        {
            Labels = releases.Select(r => r.Item1).ToList(),
            Data = releases.Select(r => r.Item2).ToList()
        };
    }

    public StatisticsViewModel GetTracksByRecordingYear()
    {
        var tracks = _statisticsDataAccess.GetTracksByRecordingYear();
        tracks = Reduce(tracks.ToList(), VERTICAL_BAR_CHART_MAX_ENTRIES);

        return new StatisticsViewModel
        {
            Labels = tracks.Select(r => r.Item1).ToList(),
            Data = tracks.Select(r => r.Item2).ToList()
        };
    }

    public StatisticsViewModel GetTopArtists()
    {
        var artists = _statisticsDataAccess.GetTopArtists();
        // Take keeps the first 20 entries in the order the data access returns them. Entries past
        // the cut are dropped, not summed into an extra bar.
        artists = artists.Take(HORIZONTAL_BAR_CHART_MAX_ENTRIES).ToList();

        return new StatisticsViewModel
        {
            Labels = artists.Select(r => r.Item1).ToList(),
            Data = artists.Select(r => r.Item2).ToList()
        };
    }

    public StatisticsViewModel GetTopGenres()
    {
        var genres = _statisticsDataAccess.GetTopGenres();
        genres = genres.Take(HORIZONTAL_BAR_CHART_MAX_ENTRIES).ToList();

        return new StatisticsViewModel
        {
            Labels = genres.Select(r => r.Item1).ToList(),
            Data = genres.Select(r => r.Item2).ToList()
        };
    }

    public StatisticsViewModel GetTopLabels()
    {
        var labels = _statisticsDataAccess.GetTopLabels();
        labels = labels.Take(HORIZONTAL_BAR_CHART_MAX_ENTRIES).ToList();

        return new StatisticsViewModel
        {
            Labels = labels.Select(r => r.Item1).ToList(),
            Data = labels.Select(r => r.Item2).ToList()
        };
    }

    public StatisticsViewModelAlt GetReleaseTypes()
    {
        // Release types and file types are not reduced, so every returned pair becomes one label
        // and one value in a single dataset.
        var releaseTypes = _statisticsDataAccess.GetReleaseTypes().ToList();

        return new StatisticsViewModelAlt
        {
            Labels = releaseTypes.Select(r => r.Item1).ToList(),
            Datasets =
            [
                new StatData
                {
                    Data = releaseTypes.Select(r => r.Item2).ToList()
                }
            ]
        };
    }

    public StatisticsViewModelAlt GetFileTypes()
    {
        var fileTypes = _statisticsDataAccess.GetFileTypes().ToList();

        return new StatisticsViewModelAlt
        {
            Labels = fileTypes.Select(r => r.Item1).ToList(),
            Datasets =
            [
                new StatData
                {
                    Data = fileTypes.Select(r => r.Item2).ToList()
                }
            ]
        };
    }

    public StatisticsViewModelAlt GetTrackRatings()
    {
        // Ratings that share the same closest rating are summed into one entry, so the result can
        // have fewer labels than the data access returned.
        var trackRatings = ReduceRatings(_statisticsDataAccess.GetTrackRatings());

        return new StatisticsViewModelAlt
        {
            Labels = trackRatings.Select(r => r.Label).ToList(),
            Datasets =
            [
                new StatData
                {
                    Data = trackRatings.Select(r => r.Value).ToList()
                }
            ]
        };
    }

    public StatisticsViewModelAlt GetAlbumRatings()
    {
        var albumRatings = ReduceRatings(_statisticsDataAccess.GetAlbumRatings());

        return new StatisticsViewModelAlt
        {
            Labels = albumRatings.Select(r => r.Label).ToList(),
            Datasets =
            [
                new StatData
                {
                    Data = albumRatings.Select(r => r.Value).ToList()
                }
            ]
        };
    }

    public StatisticsViewModelAlt GetArtistRatings()
    {
        var artistRatings = ReduceRatings(_statisticsDataAccess.GetArtistRatings());

        return new StatisticsViewModelAlt
        {
            Labels = artistRatings.Select(r => r.Label).ToList(),
            Datasets =
            [
                new StatData
                {
                    Data = artistRatings.Select(r => r.Value).ToList()
                }
            ]
        };
    }

    public GeneralStatisticsViewModel GetGeneralStatistics()
    {
        var generalFile = _databaseRepository.GetGeneralStatistics();
        var totalPlaytime = generalFile.TotalPlaytimeSeconds;
        // Each step divides by a unit and subtracts the part that unit covers. With integer
        // division, 100000 seconds gives 1 day with 13600 left, then 3 hours with 2800 left, then
        // 46 minutes, leaving 40 seconds.
        var days = totalPlaytime / 86400;
        totalPlaytime = totalPlaytime - days * 3600 * 24;
        var hours = totalPlaytime / 3600;
        totalPlaytime = totalPlaytime - hours * 3600;
        var minutes = totalPlaytime / 60;
        totalPlaytime = totalPlaytime - minutes * 60;
        var seconds = totalPlaytime;

        return new GeneralStatisticsViewModel
        {
            NumberOfTracks = generalFile.NumberOfTracks,
            NumberOfArtists = generalFile.NumberOfArtists,
            NumberOfReleases = generalFile.NumberOfReleases,
            NumberOfGenres = generalFile.NumberOfGenres,
            NumberOfLabels = generalFile.NumberOfLabels,
            TotalPlaytimeDays = (int)days,
            TotalPlaytimeHours= (int)hours,
            TotalPlaytimeMinutes= (int)minutes,
            TotalPlaytimeSeconds = (int)seconds
        };
    }

    /// <summary>
    /// Walks the (rating, count) pairs and looks up an existing entry by the closest rating's
    /// string label. If none exists, it adds one; if one exists, it adds the count to it. Output
    /// order follows the first appearance of each closest rating. For example, pairs (a, 2) and (b,
    /// 5) whose closest rating are both c yield a single entry labelled c with value 7.
    /// </summary>
    public static List<StatisticsEntry> ReduceRatings(IEnumerable<Tuple<int, int>> artistRatings)
    {
        var ret = new List<StatisticsEntry>();

        foreach (var rating in artistRatings)
        {
            var closestRating = RatingHelper.GetClosestRating((byte)rating.Item1);
            var entry = ret.FirstOrDefault(i => i.Label == closestRating.ToString());

            // When the rating is already a closest rating, both add branches produce the same
            // label text, so either one gives the same entry.
            if (closestRating == rating.Item1 && entry == null)
            {
                ret.Add(new StatisticsEntry{ Label = rating.Item1.ToString(), Value = rating.Item2 });
            }
            else if (entry == null)
            {
                ret.Add(new StatisticsEntry { Label = closestRating.ToString(), Value = rating.Item2 });
            }
            else 
            {
                entry.Value += rating.Item2;
            }
        }
        
        return ret;
    }

    /// <summary>
    /// When the list has more than maxCount entries, merges the leading ones into a single summed
    /// entry so the result has exactly maxCount entries. For example, 35 entries with maxCount 30
    /// give numberToRemove 6. Entries 0 through 5 are summed under one range label, and the 29
    /// entries that follow keep their own labels, for 30 in total.
    /// </summary>
    public static List<Tuple<string, int>> Reduce(List<Tuple<string, int>> releases, int maxCount)
    {
        var ret = new List<Tuple<string, int>>();

        if (releases.Count > maxCount)
        {
            // The extra 1 makes room for the merged entry itself; without it the result would have
            // maxCount + 1 entries.
            var numberToRemove = releases.Count - maxCount + 1;
            var sum = 0;

            for (var i = 0; i < numberToRemove; i++)
            {
                sum += releases[i].Item2;
            }

            // The label joins the first and the last merged label with a hyphen, for example
            // "1950-1955" when the labels are years.
            var interleave =
                $"{releases[0].Item1}-{releases[numberToRemove - 1].Item1}";
            ret.Add(new Tuple<string, int>(interleave, sum));

            for (var index = numberToRemove; index < releases.Count; index++)
            {
                ret.Add(new Tuple<string, int>(releases[index].Item1, releases[index].Item2));
            }
        }
        else
        {
            // At or under the limit, the caller's own list instance is returned unchanged rather
            // than a copy.
            ret = releases;
        }

        return ret;
    }
}
