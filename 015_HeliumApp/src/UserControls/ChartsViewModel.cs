/*
 * Drives a chart screen that shows album, artist or track charts for a period chosen elsewhere.
 * ShowChartsCommand pulls a ChartPayload from GetChartTypeFunc, sorts its chart type by numeric
 * range and runs the matching Populate method. That method loads the chart rows and totals from
 * the statistics business service, gathers cached thumbnail entities and composes a localized
 * title. It then sets the visibility flags so only one chart section is shown. The browse commands
 * pass a clicked item's id or name to the main window's detail views, and BackCommand hides the
 * chart again.
 */
using Helium.App.Infrastructure.Bootstrapper;
using Helium.Business.Interfaces;
using Helium.App.Dal.Repositories;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;
using Helium.Models;

namespace Helium.App.UserControls
{
   public class ChartsViewModel : Telerik.Windows.Controls.ViewModelBase
   {
      #region Fields
      /// <summary>
      /// The thumbnail loops break once the list holds more than this many entries, so a thumbnail
      /// strip holds at most 44 items.
      /// </summary>
      private const int THUMBNAIL_COUNT = 43;
      /// <summary>
      /// Set by UpdateTotals, which makes it true only for the daily, weekly, monthly and yearly
      /// chart types.
      /// </summary>
      private bool _hasTotals;
      private string _totalLine1;
      private string _totalLine2;
      private string _totalLine3;
      /// <summary>
      /// Set true as the last step of each Populate method and set false by BackCommand.
      /// </summary>
      private bool _displayChart;
      private RelayCommand _showChartsCommand;
      private RelayCommand _browseAlbumCommand;
      private RelayCommand _browseArtistCommand;
      private RelayCommand _browseTitleCommand;
      private RelayCommand _backCommand;

      private ObservableCollection<HeliumArtist> _artistThumbnails;
      private ObservableCollection<ArtistChartItem> _artists;
      private ObservableCollection<HeliumAlbum> _albumThumbnails;
      private ObservableCollection<AlbumChartItem> _albums;
      /// <summary>
      /// Track charts use artist entities for their thumbnails, looked up by each track row's
      /// artist name.
      /// </summary>
      private ObservableCollection<HeliumArtist> _trackThumbnails;
      private ObservableCollection<TrackChartItem> _tracks;

      /// <summary>
      /// Each Populate method sets exactly one of these three flags true and the other two false.
      /// </summary>
      private bool _albumChartsVisible;
      private bool _artistChartsVisible;
      private bool _trackChartsVisible;
      private string _title;

      #endregion


      #region Properties

      public bool HasTotals
      {
         get
         {
            return _hasTotals;
         }
         set
         {
            _hasTotals = value;
            OnPropertyChanged(() => this.HasTotals);
         }
      }
      
      public string TotalLine1 
      {
         get
         {
            return _totalLine1;
         }
         set
         {
            _totalLine1 = value;
            OnPropertyChanged(() => this.TotalLine1);
         }
      }
      
      public string TotalLine2 
      {
         get
         {
            return _totalLine2;
         }
         set
         {
            _totalLine2 = value;
            OnPropertyChanged(() => this.TotalLine2);
         }
      }
      
      public string TotalLine3 
      {
         get
         {
            return _totalLine3;
         }
         set
         {
            _totalLine3 = value;
            OnPropertyChanged(() => this.TotalLine3);
         }
      }

      public bool DisplayChart
      {
         get
         {
            return _displayChart;
         }
         set
         {
            _displayChart = value;
            OnPropertyChanged(() => this.DisplayChart);
         }
      }

      public ObservableCollection<HeliumArtist> ArtistThumbnails
      {
         get
         {
            return _artistThumbnails;
         }
         set
         {
            _artistThumbnails = value;
            OnPropertyChanged(() => this.ArtistThumbnails);
         }
      }

      public ObservableCollection<ArtistChartItem> Artists
      {
         get
         {
            return _artists;
         }
         set
         {
            _artists = value;
            OnPropertyChanged(() => this.Artists);
         }
      }

      public ObservableCollection<HeliumAlbum> AlbumThumbnails
      {
         get
         {
            return _albumThumbnails;
         }
         set
         {
            _albumThumbnails = value;
            OnPropertyChanged(() => this.AlbumThumbnails);
         }
      }

      public ObservableCollection<AlbumChartItem> Albums
      {
         get
         {
            return _albums;
         }
         set
         {
            _albums = value;
            OnPropertyChanged(() => this.Albums);
         }
      }

      public ObservableCollection<HeliumArtist> TrackThumbnails
      {
         get
         {
            return _trackThumbnails;
         }
         set
         {
            _trackThumbnails = value;
            OnPropertyChanged(() => this.TrackThumbnails);
         }
      }

      public ObservableCollection<TrackChartItem> Tracks
      {
         get
         {
            return _tracks;
         }
         set
         {
            _tracks = value;
            OnPropertyChanged(() => this.Tracks);
         }
      }

      public bool AlbumChartsVisible
      {
         get
         {
            return _albumChartsVisible;
         }
         set
         {
            _albumChartsVisible = value;
            OnPropertyChanged(() => this.AlbumChartsVisible);
         }
      }

      public bool ArtistChartsVisible
      {
         get
         {
            return _artistChartsVisible;
         }
         set
         {
            _artistChartsVisible = value;
            OnPropertyChanged(() => this.ArtistChartsVisible);
         }
      }

      public bool TrackChartsVisible
      {
         get
         {
            return _trackChartsVisible;
         }
         set
         {
            _trackChartsVisible = value;
            OnPropertyChanged(() => this.TrackChartsVisible);
         }
      }

      public string Title
      {
         get
         {
            return _title;
         }
         set
         {
            _title = value;
            OnPropertyChanged(() => this.Title);
         }
      }

      #region Commands
      public RelayCommand ShowChartsCommand
      {
         get
         {
            return _showChartsCommand;
         }
      }

      public RelayCommand BrowseAlbumCommand
      {
         get
         {
            return _browseAlbumCommand;
         }
      }

      public RelayCommand BrowseArtistCommand
      {
         get
         {
            return _browseArtistCommand;
         }
      }

      public RelayCommand BrowseTitleCommand
      {
         get
         {
            return _browseTitleCommand;
         }
      }

      public RelayCommand BackCommand
      {
         get
         {
            return _backCommand;
         }
      }
      #endregion

      /// <summary>
      /// Supplies the chart type and dates to show. ShowChartsExecute calls it without a null
      /// check, so it must be assigned before ShowChartsCommand executes.
      /// </summary>
      public Func<ChartPayload> GetChartTypeFunc
      {
         set;
         get;
      }
      #endregion


      public ChartsViewModel()
      {
         _showChartsCommand = new RelayCommand(ShowChartsExecute);

         // The command parameter must be a boxed int album id, because any other type makes the
         // cast throw.
         _browseAlbumCommand = new RelayCommand(
            x =>
            {
               var albumId = (int)x;
               GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(albumId, true);
            });

         _browseArtistCommand = new RelayCommand(
            x =>
            {
               var artistName = (string)x;
               // Artists are resolved by name through the cache, and when no cached artist
               // matches, the click does nothing.
               var a = ServiceLocator.Instance.ArtistViewBusiness.GetArtistByNameFromCache(artistName);
               if (a != null)
               {
                  GeneralAppHelpers.GetMainWindow.ShowArtistDetails(a.ArtistId, true);
               }
            });

         _browseTitleCommand = new RelayCommand(
            x =>
            {
               var trackId = (int)x;
               GeneralAppHelpers.GetMainWindow.ShowTrackDetails(trackId, true);
            });

         _backCommand = new RelayCommand(
            x =>
            {
               // Only hides the chart. Collections, totals and title keep their last values until
               // the next Populate call overwrites them.
               DisplayChart = false;
            });

      }

      #region Private Methods
      private void UpdateTotals(ChartTotals totals, ChartTypes chartType)
      {
         // The three lines are always rewritten, even when HasTotals ends up false. For example,
         // TotalPlays 1200 yields the translated TotalPlays label followed by ": 1200".
         TotalLine1 = $"{TranslationHelper.GetString("UniqueArtists", StringCasing.Normal)}: {totals.UniqueArtists}";
         TotalLine2 = $"{TranslationHelper.GetString("TotalPlays", StringCasing.Normal)}: {totals.TotalPlays}";
         TotalLine3 = $"{TranslationHelper.GetString("TotalTracks", StringCasing.Normal)}: {totals.TotalTracks}";

         // Daily, weekly, monthly and yearly variants of every category show totals. Rolling,
         // overall and any other type fall to the default and hide them.
         switch (chartType)
         {
            case ChartTypes.AlbumDaily:
            case ChartTypes.AlbumWeekly:
            case ChartTypes.AlbumMonthly:
            case ChartTypes.AlbumYearly:
               HasTotals = true;
               break;

            case ChartTypes.ArtistDaily:
            case ChartTypes.ArtistWeekly:
            case ChartTypes.ArtistMonthly:
            case ChartTypes.ArtistYearly:
               HasTotals = true;
               break;

            case ChartTypes.TrackDaily:
            case ChartTypes.TrackWeekly:
            case ChartTypes.TrackMonthly:
            case ChartTypes.TrackYearly:
               HasTotals = true;
               break;

            default:
               HasTotals = false;
               break;
         }
      }

      /// <summary>
      /// Loads the album chart for payload.AlbumDate, fills Albums and AlbumThumbnails, and sets
      /// the totals and title before showing the album section.
      /// </summary>
      public async Task PopulateAlbumChart(ChartPayload payload)
      {
         var statisticsBusiness = ServiceLocator.Instance.StatisticsBusiness;

         var result = await statisticsBusiness.GetAlbumCharts(payload.ChartType, payload.AlbumDate);

         foreach (var item in result)
         {
            // Rows with a null or empty name are renamed in place to the translated UntitledAlbum
            // text before the collection is built, so Albums holds the same objects with the
            // placeholder.
            if (string.IsNullOrEmpty(item.Name))
            {
               item.Name = TranslationHelper.GetString("UntitledAlbum", StringCasing.Normal);
            }
         }

         Albums = new ObservableCollection<AlbumChartItem>(result);

         List<HeliumAlbum> albumThumbnails = new List<HeliumAlbum>();
         // Rows are walked in chart order, and albums missing from AlbumCache are skipped without
         // counting. Because the check runs after the add, the loop stops once the list reaches 44
         // entries; a 50-row chart with only 30 cached albums just ends with 30.
         foreach (var album in result)
         {
            var a = ServiceLocator.Instance.AlbumCache.GetById(album.Id);
            if (a != null)
            {
               albumThumbnails.Add(a);
            }

            if (albumThumbnails.Count > THUMBNAIL_COUNT)
            {
               break;
            }
         }

         // Totals are queried with the same chart type and AlbumDate as the chart itself, and
         // UpdateTotals then decides whether they are shown.
         var totals = await statisticsBusiness.GetArtistTotals(payload.ChartType, payload.AlbumDate);
         UpdateTotals(totals, payload.ChartType);

         Title = ComposeTitle(payload);

         // Thumbnails and flags are set after totals and title, and DisplayChart comes last. So
         // when the chart appears, every bound property already holds the new chart's values.
         AlbumThumbnails = new ObservableCollection<HeliumAlbum>(albumThumbnails);
         AlbumChartsVisible = true;
         ArtistChartsVisible = false;
         TrackChartsVisible = false;
         DisplayChart = true;
      }

      /// <summary>
      /// The artist counterpart of PopulateAlbumChart, keyed by payload.ArtistDate and filling
      /// Artists and ArtistThumbnails.
      /// </summary>
      public async Task PopulateArtistChart(ChartPayload payload)
      {
         var statisticsBusiness = ServiceLocator.Instance.StatisticsBusiness;

         var result = await statisticsBusiness.GetArtistCharts(payload.ChartType, payload.ArtistDate);

         foreach (var artist in result)
         {
            if (string.IsNullOrEmpty(artist.Name))
            {
               artist.Name = TranslationHelper.GetString("UntitledArtist", StringCasing.Normal);
            }
         }

         Artists = new ObservableCollection<ArtistChartItem>(result);

         List<HeliumArtist> artistThumbnails = new List<HeliumArtist>();
         foreach (var artist in result)
         {
            // The lookup uses the name after the placeholder substitution above, so an unnamed
            // artist row is matched against the translated UntitledArtist text.
            var a = ServiceLocator.Instance.ArtistViewBusiness.GetArtistByNameFromCache(artist.Name);
            if (a != null)
            {
               artistThumbnails.Add(a);
            }

            if (artistThumbnails.Count > THUMBNAIL_COUNT)
            {
               break;
            }
         }

         var totals = await statisticsBusiness.GetArtistTotals(payload.ChartType, payload.ArtistDate);
         UpdateTotals(totals, payload.ChartType);

         Title = ComposeTitle(payload);

         ArtistThumbnails = new ObservableCollection<HeliumArtist>(artistThumbnails);
         ArtistChartsVisible = true;
         AlbumChartsVisible = false;
         TrackChartsVisible = false;
         DisplayChart = true;
      }

      /// <summary>
      /// The track counterpart, keyed by payload.TrackDate. Empty titles get the UntitledTrack
      /// placeholder, while thumbnails come from each row's Artist name.
      /// </summary>
      public async Task PopulateTrackChart(ChartPayload payload)
      {
         var statisticsBusiness = ServiceLocator.Instance.StatisticsBusiness;

         var result = await statisticsBusiness.GetTrackCharts(payload.ChartType, payload.TrackDate);

         foreach (var track in result)
         {
            if (string.IsNullOrEmpty(track.Title))
            {
               track.Title = TranslationHelper.GetString("UntitledTrack", StringCasing.Normal);
            }
         }

         Tracks = new ObservableCollection<TrackChartItem>(result);

         List<HeliumArtist> thumbnails = new List<HeliumArtist>();
         // Nothing removes duplicates, so several tracks by one artist each add that artist again
         // and the strip can repeat an artist.
         foreach (var artist in result)
         {
            var a = ServiceLocator.Instance.ArtistViewBusiness.GetArtistByNameFromCache(artist.Artist);
            if (a != null)
            {
               thumbnails.Add(a);
            }

            if (thumbnails.Count > THUMBNAIL_COUNT)
            {
               break;
            }
         }

         var totals = await statisticsBusiness.GetArtistTotals(payload.ChartType, payload.TrackDate);
         UpdateTotals(totals, payload.ChartType);

         Title = ComposeTitle(payload);

         TrackThumbnails = new ObservableCollection<HeliumArtist>(thumbnails);
         ArtistChartsVisible = false;
         AlbumChartsVisible = false;
         TrackChartsVisible = true;
         DisplayChart = true;
      }

      /// <summary>
      /// Runs at most one Populate method. A chart type outside 0–23 matches none of the range
      /// checks and leaves the screen unchanged.
      /// </summary>
      private async void ShowChartsExecute(object param)
      {
         var pl = GetChartTypeFunc();

         if (IsAlbumChart(pl.ChartType))
         {
            await PopulateAlbumChart(pl);
         }
         else if (IsArtistChart(pl.ChartType))
         {
            await PopulateArtistChart(pl);
         }
         else if (IsTrackChart(pl.ChartType))
         {
            await PopulateTrackChart(pl);
         }
      }

      /// <summary>
      /// Relies on the numeric values of ChartTypes: 0–7 are album charts, 8–15 artist and 16–23
      /// track. Reordering or inserting enum members shifts these ranges and sends charts to the
      /// wrong Populate method.
      /// </summary>
      private bool IsAlbumChart(ChartTypes chartType)
      {
         if ((int)chartType >= 0 && (int)chartType <= 7)
         {
            return true;
         }
         return false;
      }

      private bool IsArtistChart(ChartTypes chartType)
      {
         if ((int)chartType >= 8 && (int)chartType <= 15)
         {
            return true;
         }
         return false;
      }

      private bool IsTrackChart(ChartTypes chartType)
      {
         if ((int)chartType >= 16 && (int)chartType <= 23)
         {
            return true;
         }
         return false;
      }

      /// <summary>
      /// Takes the week number from the current culture's calendar, with weeks starting on Monday
      /// and week 1 being the first week that has at least four days in the new year.
      /// </summary>
      private int GetWeekNumber(DateTime date)
      {
         return CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
      }

      /// <summary>
      /// Builds the localized heading for the payload's chart type, and returns an empty string for
      /// a type no case handles. The initial fd, ld and weekNumber values are only used as
      /// placeholders, which the weekly cases overwrite.
      /// </summary>
      private string ComposeTitle(ChartPayload payload)
      {
         string t = string.Empty;
         DateTime fd = DateTime.Now;
         DateTime ld = DateTime.Now;
         string sd = string.Empty;
         int weekNumber = 1;
         string weekTitle = string.Empty;

         switch (payload.ChartType)
         {
            // Rolling and overall titles carry no date. They join the category name and the period
            // label with ": ".
            case ChartTypes.AlbumRollingThreeMonths:
               t = TranslationHelper.GetString("Albums", StringCasing.Normal) + ": " + TranslationHelper.GetString("RollingThreeMonths", StringCasing.Normal);
               break;
            case ChartTypes.AlbumRollingSixMonths:
               t = TranslationHelper.GetString("Albums", StringCasing.Normal) + ": " + TranslationHelper.GetString("RollingSixMonths", StringCasing.Normal);
               break;
            case ChartTypes.AlbumRollingYearly:
               t = TranslationHelper.GetString("Albums", StringCasing.Normal) + ": " + TranslationHelper.GetString("RollingYearly", StringCasing.Normal);
               break;
            case ChartTypes.AlbumOverall:
               t = TranslationHelper.GetString("Albums", StringCasing.Normal) + ": " + TranslationHelper.GetString("Overall", StringCasing.Normal);
               break;
            // Daily titles use the current culture's short date format for the category's own date
            // field.
            case ChartTypes.AlbumDaily:
               t = TranslationHelper.GetString("TopAlbumsFor", StringCasing.Normal) + ": " + payload.AlbumDate.ToShortDateString();
               break;
            // Shows the week number and then a range from FirstDateInWeek to seven days later,
            // both in short date format and joined by a hyphen.
            case ChartTypes.AlbumWeekly:
               weekNumber = GetWeekNumber(payload.AlbumDate);
               fd = payload.AlbumDate.FirstDateInWeek();
               ld = fd.AddDays(7);
               weekTitle = fd.ToShortDateString() + "-" + ld.ToShortDateString();
               t = $"{TranslationHelper.GetString("TopAlbumsFor", StringCasing.Normal)} {TranslationHelper.GetString("week", StringCasing.Normal)} {weekNumber}, {weekTitle}";
               break;
            case ChartTypes.AlbumMonthly:
               // The culture's month name may start in lowercase, so its first character is
               // uppercased with the current culture; a name "march" becomes "March", giving the
               // TopAlbumsFor text plus ": March, " and the year.
               DateTimeFormatInfo dateFormat = CultureInfo.CurrentCulture.DateTimeFormat;
               var monthName = dateFormat.GetMonthName(payload.AlbumDate.Month);
               sd = monthName[0].ToString().ToUpper() + monthName.Substring(1);
               t = $"{TranslationHelper.GetString("TopAlbumsFor", StringCasing.Normal)}: {sd}, {payload.AlbumDate.Year}";
               break;
            case ChartTypes.AlbumYearly:
               t = $"{TranslationHelper.GetString("TopAlbumsFor", StringCasing.Normal)}: {payload.AlbumDate.Year}";
               break;

            //----------ARTISTS
            case ChartTypes.ArtistRollingThreeMonths:
               t = TranslationHelper.GetString("Artists", StringCasing.Normal) + ": " + TranslationHelper.GetString("RollingThreeMonths", StringCasing.Normal);
               break;
            case ChartTypes.ArtistRollingSixMonths:
               t = TranslationHelper.GetString("Artists", StringCasing.Normal) + ": " + TranslationHelper.GetString("RollingSixMonths", StringCasing.Normal);
               break;
            case ChartTypes.ArtistRollingYearly:
               t = TranslationHelper.GetString("Artists", StringCasing.Normal) + ": " + TranslationHelper.GetString("RollingYearly", StringCasing.Normal);
               break;
            case ChartTypes.ArtistOverall:
               t = TranslationHelper.GetString("Artists", StringCasing.Normal) + ": " + TranslationHelper.GetString("Overall", StringCasing.Normal);
               break;
            case ChartTypes.ArtistDaily:
               t = TranslationHelper.GetString("TopArtistsFor", StringCasing.Normal) + ": " + payload.ArtistDate.ToShortDateString();
               break;
            case ChartTypes.ArtistWeekly:
               weekNumber = GetWeekNumber(payload.ArtistDate);
               fd = payload.ArtistDate.FirstDateInWeek();
               ld = fd.AddDays(7);
               weekTitle = fd.ToShortDateString() + "-" + ld.ToShortDateString();
               t = $"{TranslationHelper.GetString("TopArtistsFor", StringCasing.Normal)} {TranslationHelper.GetString("week", StringCasing.Normal)} {weekNumber}, {weekTitle}";
               break;
            case ChartTypes.ArtistMonthly:
               DateTimeFormatInfo dateFormat2 = CultureInfo.CurrentCulture.DateTimeFormat;
               var monthName2 = dateFormat2.GetMonthName(payload.ArtistDate.Month);
               sd = monthName2[0].ToString().ToUpper() + monthName2.Substring(1);
               t = $"{TranslationHelper.GetString("TopArtistsFor", StringCasing.Normal)}: {sd}, {payload.ArtistDate.Year}";
               break;
            case ChartTypes.ArtistYearly:
               t = $"{TranslationHelper.GetString("TopArtistsFor", StringCasing.Normal)}: {payload.ArtistDate.Year}";
               break;

            //----------TRACKS
            case ChartTypes.TrackRollingThreeMonths:
               t = TranslationHelper.GetString("Tracks", StringCasing.Normal) + ": " + TranslationHelper.GetString("RollingThreeMonths", StringCasing.Normal);
               break;
            case ChartTypes.TrackRollingSixMonths:
               t = TranslationHelper.GetString("Tracks", StringCasing.Normal) + ": " + TranslationHelper.GetString("RollingSixMonths", StringCasing.Normal);
               break;
            case ChartTypes.TrackRollingYearly:
               t = TranslationHelper.GetString("Tracks", StringCasing.Normal) + ": " + TranslationHelper.GetString("RollingYearly", StringCasing.Normal);
               break;
            case ChartTypes.TrackOverall:
               t = TranslationHelper.GetString("Tracks", StringCasing.Normal) + ": " + TranslationHelper.GetString("Overall", StringCasing.Normal);
               break;
            case ChartTypes.TrackDaily:
               t = TranslationHelper.GetString("TopTracksFor", StringCasing.Normal) + ": " + payload.TrackDate.ToShortDateString();
               break;
            case ChartTypes.TrackWeekly:
               weekNumber = GetWeekNumber(payload.TrackDate);
               fd = payload.TrackDate.FirstDateInWeek();
               ld = fd.AddDays(7);
               weekTitle = fd.ToShortDateString() + "-" + ld.ToShortDateString();
               t = $"{TranslationHelper.GetString("TopTracksFor", StringCasing.Normal)} {TranslationHelper.GetString("week", StringCasing.Normal)} {weekNumber}, {weekTitle}";
               break;
            case ChartTypes.TrackMonthly:
               DateTimeFormatInfo dateFormat3 = CultureInfo.CurrentCulture.DateTimeFormat;
               var monthName3 = dateFormat3.GetMonthName(payload.TrackDate.Month);
               sd = monthName3[0].ToString().ToUpper() + monthName3.Substring(1);
               t = $"{TranslationHelper.GetString("TopTracksFor", StringCasing.Normal)}: {sd}, {payload.TrackDate.Year}";
               break;
            case ChartTypes.TrackYearly:
               t = $"{TranslationHelper.GetString("TopTracksFor", StringCasing.Normal)}: {payload.TrackDate.Year}";
               break;
         }

         return t;
      }
      #endregion
   }
}
