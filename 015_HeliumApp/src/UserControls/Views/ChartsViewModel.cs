/*
 * Backs a WPF charts screen that shows one album, artist or track chart at a time, with a title,
 * totals lines and a strip of cover or artist thumbnails. ShowChartsCommand pulls a ChartPayload
 * from the view through GetChartTypeFunc, picks a populate method by the chart type's family, and
 * that method fills the matching collections from the statistics service and the caches. Each
 * populate method then sets the totals, the title and the visibility flags. DisplayChart is set
 * last to show the chart, and BackCommand clears it. The Browse commands hand an id or name from
 * the view to the main window's detail pages.
 */
using Helium.App.Dal.Repositories;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using Telerik.Windows.Controls;
using Helium.Models;

namespace Helium.App.UserControls.Views
{
    /// <summary>
    /// The view binds to these properties, and each setter raises PropertyChanged so the view
    /// refreshes on every assignment, even when the value is unchanged.
    /// </summary>
    public class ChartsViewModel : ViewModelBase
    {
        /// <summary>
        /// Caps each thumbnail loop. The loop stops only once the count is greater than this value,
        /// so a thumbnail list can hold up to 44 entries.
        /// </summary>
        private const int THUMBNAIL_COUNT = 43;

        /// <summary>
        /// True only for daily, weekly, monthly and yearly charts. Rolling and overall charts leave
        /// it false even though the three total lines are still filled.
        /// </summary>
        private bool _hasTotals;
        public bool HasTotals
        {
            get => _hasTotals;
            set { _hasTotals = value; this.OnPropertyChanged(() => HasTotals); }
        }

        private string _totalLine1;
        public string TotalLine1
        {
            get => _totalLine1;
            set { _totalLine1 = value; this.OnPropertyChanged(() => TotalLine1); }
        }

        private string _totalLine2;
        public string TotalLine2
        {
            get => _totalLine2;
            set { _totalLine2 = value; this.OnPropertyChanged(() => TotalLine2); }
        }

        private string _totalLine3;
        public string TotalLine3
        {
            get => _totalLine3;
            set { _totalLine3 = value; this.OnPropertyChanged(() => TotalLine3); }
        }

        /// <summary>
        /// Switches the view between the chart picker and the populated chart. Populate methods set
        /// it true as their last step, and BackCommand sets it false.
        /// </summary>
        private bool _displayChart;
        public bool DisplayChart
        {
            get => _displayChart;
            set { _displayChart = value; this.OnPropertyChanged(() => DisplayChart); }
        }

        private ObservableCollection<HeliumArtist> _artistThumbnails;
        public ObservableCollection<HeliumArtist> ArtistThumbnails
        {
            get => _artistThumbnails;
            set { _artistThumbnails = value; this.OnPropertyChanged(() => ArtistThumbnails); }
        }

        private ObservableCollection<ArtistChartItem> _artists;
        public ObservableCollection<ArtistChartItem> Artists
        {
            get => _artists;
            set { _artists = value; this.OnPropertyChanged(() => Artists); }
        }

        private ObservableCollection<HeliumAlbum> _albumThumbnails;
        public ObservableCollection<HeliumAlbum> AlbumThumbnails
        {
            get => _albumThumbnails;
            set { _albumThumbnails = value; this.OnPropertyChanged(() => AlbumThumbnails); }
        }

        private ObservableCollection<AlbumChartItem> _albums;
        public ObservableCollection<AlbumChartItem> Albums
        {
            get => _albums;
            set { _albums = value; this.OnPropertyChanged(() => Albums); }
        }

        /// <summary>
        /// Track charts show artist pictures, not album or track art, so this collection holds
        /// artists found by each track's artist name.
        /// </summary>
        private ObservableCollection<HeliumArtist> _trackThumbnails;
        public ObservableCollection<HeliumArtist> TrackThumbnails
        {
            get => _trackThumbnails;
            set { _trackThumbnails = value; this.OnPropertyChanged(() => TrackThumbnails); }
        }

        private ObservableCollection<TrackChartItem> _tracks;
        public ObservableCollection<TrackChartItem> Tracks
        {
            get => _tracks;
            set { _tracks = value; this.OnPropertyChanged(() => Tracks); }
        }

        /// <summary>
        /// At most one of the three *ChartsVisible flags ends up true after a populate method runs,
        /// so only one chart section shows.
        /// </summary>
        private bool _albumChartsVisible;
        public bool AlbumChartsVisible
        {
            get => _albumChartsVisible;
            set { _albumChartsVisible = value; this.OnPropertyChanged(() => AlbumChartsVisible); }
        }

        private bool _artistChartsVisible;
        public bool ArtistChartsVisible
        {
            get => _artistChartsVisible;
            set { _artistChartsVisible = value; this.OnPropertyChanged(() => ArtistChartsVisible); }
        }

        private bool _trackChartsVisible;
        public bool TrackChartsVisible
        {
            get => _trackChartsVisible;
            set { _trackChartsVisible = value; this.OnPropertyChanged(() => TrackChartsVisible); }
        }

        private string _title;
        public string Title
        {
            get => _title;
            set { _title = value; this.OnPropertyChanged(() => Title); }
        }

        public RelayCommand ShowChartsCommand { get; }
        public RelayCommand BrowseAlbumCommand { get; }
        public RelayCommand BrowseArtistCommand { get; }
        public RelayCommand BrowseTitleCommand { get; }
        public RelayCommand BackCommand { get; }

        /// <summary>
        /// Function used to get the info about the selected chart from chart view.
        /// </summary>
        public Func<ChartPayload> GetChartTypeFunc { get; set; }

        //------------------------------------------------------------//
        public ChartsViewModel()
        {
            // Each populate method is awaited inside ShowChartsExecute, so the command returns
            // before the data arrives.
            ShowChartsCommand = new RelayCommand(ShowChartsExecute);
            // The command parameter must be a boxed int album id, and the cast throws on anything
            // else. The detail page is opened with the second argument set to true.
            BrowseAlbumCommand = new RelayCommand(x => GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(((int)x), true));
            // Artist charts are keyed by name rather than id, so the name is resolved through the
            // artist cache first. Nothing happens when no cached artist has that name.
            BrowseArtistCommand = new RelayCommand(x =>
            {
                HeliumArtist artist = ServiceLocator.Instance.ArtistViewBusiness.GetArtistByNameFromCache((string)x);
                if (artist != null)
                    GeneralAppHelpers.GetMainWindow.ShowArtistDetails(artist.ArtistId, true);
            });
            // Same pattern as the album command: the parameter must be an int track id.
            BrowseTitleCommand = new RelayCommand(x => GeneralAppHelpers.GetMainWindow.ShowTrackDetails(((int)x), true));
            // Only hides the chart. The populated collections and title stay in place until the
            // next populate call replaces them.
            BackCommand = new RelayCommand(_ => DisplayChart = false);
        }

        //------------------------------------------------------------//
        private void UpdateTotals(ChartTotals totals, ChartTypes chartType)
        {
            // The three lines are built from the same totals fields whichever chart family is
            // shown, each prefixed with a translated label, e.g. "Total plays: 120".
            TotalLine1 = $"{TranslationHelper.GetString("UniqueArtists")}: {totals.UniqueArtists}";
            TotalLine2 = $"{TranslationHelper.GetString("TotalPlays")}: {totals.TotalPlays}";
            TotalLine3 = $"{TranslationHelper.GetString("TotalTracks")}: {totals.TotalTracks}";

            // Chart types not listed here, i.e. the rolling and overall variants, fall to the
            // default arm and hide the totals.
            this.HasTotals = chartType switch
            {
                ChartTypes.AlbumDaily or ChartTypes.AlbumWeekly or ChartTypes.AlbumMonthly or ChartTypes.AlbumYearly => true,
                ChartTypes.ArtistDaily or ChartTypes.ArtistWeekly or ChartTypes.ArtistMonthly or ChartTypes.ArtistYearly => true,
                ChartTypes.TrackDaily or ChartTypes.TrackWeekly or ChartTypes.TrackMonthly or ChartTypes.TrackYearly => true,
                _ => false
            };
        }

        /// <summary>
        /// Loads an album chart for payload.AlbumDate, replaces Albums and AlbumThumbnails, then
        /// switches the view to the album section. Awaits two service calls, so the properties
        /// change in two steps: Albums first, and everything else after the totals arrive.
        /// </summary>
        public async Task PopulateAlbumChart(ChartPayload payload)
        {
            var statisticsBusiness = ServiceLocator.Instance.StatisticsBusiness;

            // Blank album names are replaced in place with a translated placeholder before the
            // list is bound, so the view never shows an empty row label.
            var list = await statisticsBusiness.GetAlbumCharts(payload.ChartType, payload.AlbumDate);
            foreach (var source in list)
                if (string.IsNullOrEmpty(source.Name))
                    source.Name = TranslationHelper.GetString("UntitledAlbum");

            // A new collection is assigned instead of clearing the old one, so the setter's change
            // notification rebinds the view in one step.
            this.Albums = new ObservableCollection<AlbumChartItem>(list);

            // Thumbnails follow chart order. Albums missing from the album cache are skipped, so
            // the thumbnail strip can be shorter than the chart.
            List<HeliumAlbum> albumThumbnails = new List<HeliumAlbum>();
            foreach (AlbumChartItem item in list)
            {
                // Album rows are matched by id, and unlike the artist and track loops no duplicate
                // check is made, since ids in one chart are taken as distinct.
                HeliumAlbum album = ServiceLocator.Instance.AlbumCache.GetById(item.Id);
                if (album != null)
                    albumThumbnails.Add(album);

                // Checked after the add, so the loop stops on the add that takes the count past
                // THUMBNAIL_COUNT, e.g. on the 44th album found.
                if (albumThumbnails.Count > THUMBNAIL_COUNT)
                    break;
            }

            // Totals are fetched for the same chart type and date as the chart list. UpdateTotals
            // then decides from the chart type whether they are shown.
            var totals = await statisticsBusiness.GetArtistTotals(payload.ChartType, payload.AlbumDate);
            UpdateTotals(totals, payload.ChartType);

            // Title and thumbnails are assigned only after both service calls finish, so they
            // change together with the totals.
            this.Title = ComposeTitle(payload);
            this.AlbumThumbnails = new ObservableCollection<HeliumAlbum>(albumThumbnails);
            // Set before DisplayChart so the right section is already visible when the chart panel
            // appears.
            this.AlbumChartsVisible = true;
            this.ArtistChartsVisible = false;
            this.TrackChartsVisible = false;
            this.DisplayChart = true;
        }

        /// <summary>
        /// Same flow as PopulateAlbumChart, but it uses payload.ArtistDate and matches thumbnails
        /// to cached artists by name.
        /// </summary>
        public async Task PopulateArtistChart(ChartPayload payload)
        {
            var statisticsBusiness = ServiceLocator.Instance.StatisticsBusiness;

            // Blank artist names get a translated placeholder. Because the thumbnail lookup below
            // uses item.Name, a placeholder name is looked up in the cache like any other name.
            var list = await statisticsBusiness.GetArtistCharts(payload.ChartType, payload.ArtistDate);
            foreach (var source in list)
                if (string.IsNullOrEmpty(source.Name))
                    source.Name = TranslationHelper.GetString("UntitledArtist");

            this.Artists = new ObservableCollection<ArtistChartItem>(list);

            // Collects at most one thumbnail per artist name, in chart order.
            List<HeliumArtist> artistThumbnails = new List<HeliumArtist>();
            foreach (var item in list)
            {
                // Skips a row whose name, compared case-insensitively under the current culture,
                // already has a thumbnail, e.g. "ABBA" after "Abba". This avoids a repeated cache
                // lookup and a duplicate picture.
                if (artistThumbnails.Find(x => x.ArtistName.Equals(item.Name, StringComparison.CurrentCultureIgnoreCase)) is not null)
                    continue;

                // Only artists present in the cache get a thumbnail. A name with no cached artist
                // adds nothing, and the loop moves on.
                HeliumArtist artist = ServiceLocator.Instance.ArtistViewBusiness.GetArtistByNameFromCache(item.Name);
                if (artist != null)
                    artistThumbnails.Add(artist);

                // Same limit rule as the album loop: the strip stops after exceeding
                // THUMBNAIL_COUNT entries.
                if (artistThumbnails.Count > THUMBNAIL_COUNT)
                    break;
            }

            // Totals use ArtistDate, matching the date the chart list was queried with.
            var totals = await statisticsBusiness.GetArtistTotals(payload.ChartType, payload.ArtistDate);
            UpdateTotals(totals, payload.ChartType);

            this.Title = ComposeTitle(payload);
            this.ArtistThumbnails = new ObservableCollection<HeliumArtist>(artistThumbnails);
            this.ArtistChartsVisible = true;
            this.AlbumChartsVisible = false;
            this.TrackChartsVisible = false;
            this.DisplayChart = true;
        }

        /// <summary>
        /// Same flow again for tracks, keyed by payload.TrackDate. Thumbnails are the artists of
        /// the charted tracks, so several tracks by one artist yield one picture.
        /// </summary>
        public async Task PopulateTrackChart(ChartPayload payload)
        {
            var statisticsBusiness = ServiceLocator.Instance.StatisticsBusiness;

            // Track rows use Title rather than Name for the placeholder. The Artist field is left
            // untouched and used as is for the thumbnail lookup.
            var list = await statisticsBusiness.GetTrackCharts(payload.ChartType, payload.TrackDate);
            foreach (var source in list)
                if (string.IsNullOrEmpty(source.Title))
                    source.Title = TranslationHelper.GetString("UntitledTrack");

            this.Tracks = new ObservableCollection<TrackChartItem>(list);

            // One entry per distinct artist name across the track list, in the order the artists
            // first appear.
            List<HeliumArtist> thumbnails = new List<HeliumArtist>();
            foreach (var item in list)
            {
                // Case-insensitive duplicate check on the track's artist name, so two tracks by
                // the same artist count once.
                if (thumbnails.Find(x => x.ArtistName.Equals(item.Artist, StringComparison.CurrentCultureIgnoreCase)) is not null)
                    continue;

                HeliumArtist artist = ServiceLocator.Instance.ArtistViewBusiness.GetArtistByNameFromCache(item.Artist);
                if (artist != null)
                    thumbnails.Add(artist);

                if (thumbnails.Count > THUMBNAIL_COUNT)
                    break;
            }

            // Totals use TrackDate, the same date as the track list.
            var totals = await statisticsBusiness.GetArtistTotals(payload.ChartType, payload.TrackDate);
            UpdateTotals(totals, payload.ChartType);

            this.Title = ComposeTitle(payload);
            // Assigned to TrackThumbnails, which is typed as a collection of artists for this
            // reason.
            this.TrackThumbnails = new ObservableCollection<HeliumArtist>(thumbnails);
            this.ArtistChartsVisible = false;
            this.AlbumChartsVisible = false;
            this.TrackChartsVisible = true;
            this.DisplayChart = true;
        }

        /// <summary>
        /// Handles ShowChartsCommand. 
        /// </summary>
        /// <param name="param"></param>
        private async void ShowChartsExecute(object param)
        {
            // GetChartTypeFunc must be set by the view before this command runs. It supplies the
            // chart type and the per-family dates in one payload.
            var chartType = GetChartTypeFunc.Invoke();

            // The three type checks cover disjoint sets, so at most one populate method runs. A
            // chart type outside all three sets leaves the screen unchanged.
            if (IsAlbumChart(chartType.ChartType))
                await PopulateAlbumChart(chartType);
            else if(IsArtistChart(chartType.ChartType))
                await PopulateArtistChart(chartType);
            else if (IsTrackChart(chartType.ChartType))
                await PopulateTrackChart(chartType);
        }

        /// <summary>
        /// Returns album chart types or not.
        /// </summary>
        /// <param name="chartType"></param>
        /// <returns></returns>
        private static bool IsAlbumChart(ChartTypes chartType)
        {
            // Covers the four rolling/overall variants and the four calendar variants of the album
            // family. ComposeTitle has a case for each of them.
            return chartType switch
            {
                ChartTypes.AlbumRollingThreeMonths => true,
                ChartTypes.AlbumRollingSixMonths => true,
                ChartTypes.AlbumRollingYearly => true,
                ChartTypes.AlbumOverall => true,

                ChartTypes.AlbumDaily => true,
                ChartTypes.AlbumWeekly => true,
                ChartTypes.AlbumMonthly => true,
                ChartTypes.AlbumYearly => true,

                _ => false
            };
        }

        /// <summary>
        /// Returns artist chart types or not.
        /// </summary>
        /// <param name="chartType"></param>
        /// <returns></returns>
        private static bool IsArtistChart(ChartTypes chartType)
        {
            // Same eight variants as IsAlbumChart, for the artist family.
            return chartType switch
            {
                ChartTypes.ArtistRollingThreeMonths => true,
                ChartTypes.ArtistRollingSixMonths => true,
                ChartTypes.ArtistRollingYearly => true,
                ChartTypes.ArtistOverall => true,

                ChartTypes.ArtistDaily => true,
                ChartTypes.ArtistWeekly => true,
                ChartTypes.ArtistMonthly => true,
                ChartTypes.ArtistYearly => true,

                _ => false
            };
        }

        /// <summary>
        /// Returns track chart types or not.
        /// </summary>
        /// <param name="chartType"></param>
        /// <returns></returns>
        private static bool IsTrackChart(ChartTypes chartType)
        {
            // Same eight variants, for the track family.
            return chartType switch
            {
                ChartTypes.TrackRollingThreeMonths => true,
                ChartTypes.TrackRollingSixMonths => true,
                ChartTypes.TrackRollingYearly => true,
                ChartTypes.TrackOverall => true,

                ChartTypes.TrackDaily => true,
                ChartTypes.TrackWeekly => true,
                ChartTypes.TrackMonthly => true,
                ChartTypes.TrackYearly => true,
                _ => false
            };
        }

        /// <summary>
        /// Get the week number of a specific dtae.
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        private static int GetWeekNumber(DateTime date)
        {
            // Uses the current culture's calendar, so the week number follows the user's calendar
            // system, while the week rule and start day are fixed below.
            Calendar calendar = CultureInfo.CurrentCulture.Calendar;
            // Week 1 is the first week starting on Monday that has at least four days in the new
            // year. Days before it count as the last week of the previous year.
            return calendar.GetWeekOfYear(date, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }

        /// <summary>
        /// Composes the title for charts view based on the selcted chart type.
        /// </summary>
        /// <param name="payload"></param>
        /// <returns></returns>
        private static string ComposeTitle(ChartPayload payload)
        {
            // Stays empty for a chart type without a case below, which gives a blank title.
            string result = string.Empty;

            // Rolling and overall charts get a "family: period" title with no date. Calendar
            // charts build their title from the date field that matches their family.
            switch (payload.ChartType)
            {
                case ChartTypes.AlbumRollingThreeMonths:
                    // Both parts come from the translation table, e.g. "Albums: " followed by the
                    // translated rolling three months label.
                    result = TranslationHelper.GetString("Albums") + ": " + TranslationHelper.GetString("RollingThreeMonths");
                    break;
                case ChartTypes.AlbumRollingSixMonths:
                    result = TranslationHelper.GetString("Albums") + ": " + TranslationHelper.GetString("RollingSixMonths");
                    break;
                case ChartTypes.AlbumRollingYearly:
                    result = TranslationHelper.GetString("Albums") + ": " + TranslationHelper.GetString("RollingYearly");
                    break;
                case ChartTypes.AlbumOverall:
                    result = TranslationHelper.GetString("Albums")  + ": " + TranslationHelper.GetString("Overall");
                    break;
                case ChartTypes.AlbumDaily:
                    // The date is formatted with the current culture's short date pattern.
                    result = TranslationHelper.GetString("TopAlbumsFor") + ": " + payload.AlbumDate.ToShortDateString();
                    break;
                case ChartTypes.AlbumWeekly:
                    // The title shows the week number and a date range. The range starts at
                    // FirstDateInWeek of the selected date and ends seven days later, both as
                    // short dates.
                    int week = GetWeekNumber(payload.AlbumDate);
                    DateTime firstDayOfWeek = payload.AlbumDate.FirstDateInWeek();
                    // lastDayOfWeek is the start date plus seven days. With a start of a given
                    // Monday, the range printed runs to the following Monday.
                    DateTime lastDayOfWeek = firstDayOfWeek.AddDays(7);
                    string dateRange = firstDayOfWeek.ToShortDateString() + "-" + lastDayOfWeek.ToShortDateString();
                    result = $"{TranslationHelper.GetString("TopAlbumsFor")} {TranslationHelper.GetString("week")} {week}, {dateRange}";
                    break;
                case ChartTypes.AlbumMonthly:
                    // The month name comes from the current culture's date format, so it is
                    // localised and may be lower case in some cultures.
                    string monthName = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(payload.AlbumDate.Month);
                    string firstChar = monthName[0].ToString();
                    // Upper-cases only the first character and keeps the rest, e.g. "janvier"
                    // becomes "Janvier", then appends the year from the same date.
                    string formattedMonthName = firstChar.ToUpper() + monthName[1..];
                    result = $"{TranslationHelper.GetString("TopAlbumsFor")}: {formattedMonthName}, {payload.AlbumDate.Year}";
                    break;
                case ChartTypes.AlbumYearly:
                    // Yearly titles show only the year of the selected date.
                    result = $"{TranslationHelper.GetString("TopAlbumsFor")}: {payload.AlbumDate.Year}";
                    break;

                // The artist cases mirror the album cases but read payload.ArtistDate and use the
                // artist translation keys.
                case ChartTypes.ArtistRollingThreeMonths:
                    result = TranslationHelper.GetString("Artists") + ": " + TranslationHelper.GetString("RollingThreeMonths");
                    break;
                case ChartTypes.ArtistRollingSixMonths:
                    result = TranslationHelper.GetString("Artists") + ": " + TranslationHelper.GetString("RollingSixMonths");
                    break;
                case ChartTypes.ArtistRollingYearly:
                    result = TranslationHelper.GetString("Artists") + ": " + TranslationHelper.GetString("RollingYearly");
                    break;
                case ChartTypes.ArtistOverall:
                    result = TranslationHelper.GetString("Artists") + ": " + TranslationHelper.GetString("Overall");
                    break;
                case ChartTypes.ArtistDaily:
                    result = TranslationHelper.GetString("TopArtistsFor") + ": " + payload.ArtistDate.ToShortDateString();
                    break;
                case ChartTypes.ArtistWeekly:
                    int week1 = GetWeekNumber(payload.ArtistDate);
                    DateTime firstDayOfWeek1 = payload.ArtistDate.FirstDateInWeek();
                    DateTime lastDayOfWeek1 = firstDayOfWeek1.AddDays(7);
                    string dateRange1 = firstDayOfWeek1.ToShortDateString() + "-" + lastDayOfWeek1.ToShortDateString();
                    result = $"{TranslationHelper.GetString("TopArtistsFor")} {TranslationHelper.GetString("week")} {week1}, {dateRange1}";
                    break;
                case ChartTypes.ArtistMonthly:
                    string monthName1 = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(payload.ArtistDate.Month);
                    string firstChar1 = monthName1[0].ToString();
                    string formattedMonthName1 = firstChar1.ToUpper() + monthName1[1..];
                    result = $"{TranslationHelper.GetString("TopArtistsFor")}: {formattedMonthName1}, {payload.ArtistDate.Year}";
                    break;
                case ChartTypes.ArtistYearly:
                    result = $"{TranslationHelper.GetString("TopArtistsFor")}: {payload.ArtistDate.Year}";
                    break;

                // The track cases mirror the album cases but read payload.TrackDate and use the
                // track translation keys.
                case ChartTypes.TrackRollingThreeMonths:
                    result = TranslationHelper.GetString("Tracks") + ": " + TranslationHelper.GetString("RollingThreeMonths");
                    break;
                case ChartTypes.TrackRollingSixMonths:
                    result = TranslationHelper.GetString("Tracks") + ": " + TranslationHelper.GetString("RollingSixMonths");
                    break;
                case ChartTypes.TrackRollingYearly:
                    result = TranslationHelper.GetString("Tracks") + ": " + TranslationHelper.GetString("RollingYearly");
                    break;
                case ChartTypes.TrackOverall:
                    result = TranslationHelper.GetString("Tracks") + ": " + TranslationHelper.GetString("Overall");
                    break;
                case ChartTypes.TrackDaily:
                    result = TranslationHelper.GetString("TopTracksFor") + ": " + payload.TrackDate.ToShortDateString();
                    break;
                case ChartTypes.TrackWeekly:
                    int week2 = GetWeekNumber(payload.TrackDate);
                    DateTime firstDayOfWeek2 = payload.TrackDate.FirstDateInWeek();
                    DateTime lastDayOfWeek2 = firstDayOfWeek2.AddDays(7);
                    string dateRange2 = firstDayOfWeek2.ToShortDateString() + "-" + lastDayOfWeek2.ToShortDateString();
                    result = $"{TranslationHelper.GetString("TopTracksFor")} {TranslationHelper.GetString("week")} {week2}, {dateRange2}";
                    break;
                case ChartTypes.TrackMonthly:
                    string monthName2 = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(payload.TrackDate.Month);
                    string firstChar2 = monthName2[0].ToString();
                    string formattedMonthName2 = firstChar2.ToUpper() + monthName2[1..];
                    result = $"{TranslationHelper.GetString("TopTracksFor")}: {formattedMonthName2}, {payload.TrackDate.Year}";
                    break;
                case ChartTypes.TrackYearly:
                    result = $"{TranslationHelper.GetString("TopTracksFor")}: {payload.TrackDate.Year}";
                    break;
            }

            // Returned as composed. Populate methods assign it to Title after their data has
            // loaded.
            return result;
        }
    }
}
