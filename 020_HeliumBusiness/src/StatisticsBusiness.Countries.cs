/*
 * Turns the repository's country and chart data into the values the statistics pages show. The
 * country top gets each entry's share of all tracks. The country statistics list gets a bar
 * fraction relative to its largest count. The chart members pass their arguments and results
 * straight through.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Helium.App.Models.Types;
using Helium.Dal.Core.Repositories.Base;

namespace Helium.Business
{
    /// <summary>
    /// The country tops and the charts of the statistics pages, in the form of the other tops (share of the library's
    /// tracks; bar width relative to the largest count, never under 4 percent).
    /// </summary>
    public partial class StatisticsBusiness
    {
        public async Task<List<TextItem>> GetTopCountries(RepositoryBase rep)
        {
            int totalTracks = await _dal.TotalTracksAsync();
            var items = await _dal.GetTopCountriesAsync(rep);
            foreach (TextItem t in items)
            {
                t.TotalPlays = t.Value;
                // Example: 250 tracks out of 1000 give 25. With a total of 0, the double division
                // gives Infinity, or NaN for a count of 0, rather than throwing.
                t.PercentOfTotal = (double)t.Value / totalTracks * 100;
            }

            return items;
        }

        public async Task<ObservableCollection<TopCountryStatisticsItem>> TopCountryStatisticsItemAsync(RepositoryBase rep)
        {
            var inList = await _dal.TopCountryStatisticsItemAsync(rep);
            // The early return keeps Max from running on an empty list, where it would throw.
            if (inList.Count == 0)
                return new ObservableCollection<TopCountryStatisticsItem>();

            int maxAmount = inList.Max(x => x.Count);
            foreach (TopCountryStatisticsItem i in inList)
            {
                // This is a fraction, not a percentage. Counts 200, 50 and 3 give 1.0, 0.25 and
                // 0.04; the last is raised from 0.015.
                i.Percent = Math.Max((double)i.Count / maxAmount, 0.04);
            }

            return new ObservableCollection<TopCountryStatisticsItem>(inList);
        }

        public Task<List<AlbumChartItem>> GetAlbumCharts(ChartTypes chartTypes, DateTime dateTime) => _dal.GetAlbumCharts(chartTypes, dateTime);

        public Task<List<ArtistChartItem>> GetArtistCharts(ChartTypes chartTypes, DateTime dateTime) => _dal.GetArtistCharts(chartTypes, dateTime);

        public Task<List<TrackChartItem>> GetTrackCharts(ChartTypes chartTypes, DateTime dateTime) => _dal.GetTrackCharts(chartTypes, dateTime);

        public Task<ChartTotals> GetArtistTotals(ChartTypes chartTypes, DateTime dateTime) => _dal.GetArtistTotals(chartTypes, dateTime);
    }
}
