/*
 * Shows listening statistics in five panels and turns clicks on its charts and history list into
 * navigation elsewhere in the app. The constructor sets the view model as DataContext and wires
 * the panel buttons; the Loaded handler awaits the view model's Populate and then binds its trend
 * collections and history to the charts. Chart and list clicks either broadcast a PlayedThisDay
 * event carrying a day, or ask the main window to open a genre, artist, label or year view. The
 * view model must be populated before the Loaded handler reads its collections and titles.
 */
using Helium.App.Helpers;

using Helium.App.Types;
using Helium.App.UserControls;
using Helium.App.ViewModels;
using Helium.Models.Types;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Telerik.Charting;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Types;

namespace Helium.App.Views
{
    public partial class StatisticsPage : IStatusbar
    {
        /// <summary>
        /// Resets every panel button and collapses every panel grid, so each selection handler can
        /// call it first and then turn on exactly one button and its grid.
        /// </summary>
        private void ClearButtons()
        {
            PlayingStatisticsButton.IsSelected = false;
            ListeningHabitsButton.IsSelected = false;
            TopsButton.IsSelected = false;
            RatingStatisticsButton.IsSelected = false;
            GeneralStatisticsButton.IsSelected = false;

            PlayingStatisticsGrid.Visibility = Visibility.Collapsed;
            ListeningHabitsGrid.Visibility = Visibility.Collapsed;
            TopsGrid.Visibility = Visibility.Collapsed;
            RatingStatisticsGrid.Visibility = Visibility.Collapsed;
            GeneralStatisticsGrid.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Progress animation storyboard; it is not started here but handed to
        /// GeneralAppHelpers.SetAnimationState whenever the view model raises SetAnimationState.
        /// </summary>
        private readonly Storyboard _sb;
        private readonly StatisticsVm _vm = new StatisticsVm();

        public StatisticsPage()
        {
            InitializeComponent();

            // FindResource throws if the key is missing, while the "as" cast yields null if the
            // resource exists but is not a Storyboard.
            _sb = FindResource("ProgressDiscStoryboardStat") as Storyboard;

            // Forwards the view model's boolean to the helper together with this page's
            // storyboard, so the view model drives the animation without holding a reference to
            // it.
            _vm.SetAnimationState += b => GeneralAppHelpers.SetAnimationState(b, _sb);

            DataContext = _vm;

            // Each of the five handlers below follows the same pattern: clear all, then select its
            // own button and show its own grid.
            PlayingStatisticsButton.OnSelected += (sender, args) =>
            {
                ClearButtons();
                PlayingStatisticsButton.IsSelected = true;
                PlayingStatisticsGrid.Visibility = Visibility.Visible;
            };

            ListeningHabitsButton.OnSelected += (sender, args) =>
            {
                ClearButtons();
                ListeningHabitsButton.IsSelected = true;
                ListeningHabitsGrid.Visibility = Visibility.Visible;
            };

            TopsButton.OnSelected += (sender, args) =>
            {
                ClearButtons();
                TopsButton.IsSelected = true;
                TopsGrid.Visibility = Visibility.Visible;
            };

            RatingStatisticsButton.OnSelected += (sender, args) =>
            {
                ClearButtons();
                RatingStatisticsButton.IsSelected = true;
                RatingStatisticsGrid.Visibility = Visibility.Visible;
            };

            GeneralStatisticsButton.OnSelected += (sender, args) =>
            {
                ClearButtons();
                GeneralStatisticsButton.IsSelected = true;
                GeneralStatisticsGrid.Visibility = Visibility.Visible;
            };
        }

        /// <summary>
        /// Awaits the view model's Populate again but does not rebuild the file-type chart series
        /// or rebind the list and bar series; only the Loaded handler does that.
        /// </summary>
        public async Task Refresh()
        {
            var sw = new Stopwatch();
            sw.Start();

            await _vm.Populate();
        }

        /// <summary>
        /// Adds one line series plotting Count against AddedDate and a matching legend button,
        /// returning early for an empty collection. The series and the button share the same color
        /// and the same integer Tag (-1 for the all-files trend, otherwise a GeneralFileType
        /// value), and that Tag is how the legend finds its series later.
        /// </summary>
        void addSeries(System.Collections.ObjectModel.ObservableCollection<FileTypeTrendItem> itemSource, System.Windows.Media.Color color, string title, int chartType)
        {
            if (itemSource.Count == 0) return;

            // Create a new LineSeries
            var lineSeries = new LineSeries
            {
                CategoryBinding = new PropertyNameDataPointBinding
                {
                    PropertyName = "AddedDate"
                },
                ValueBinding = new PropertyNameDataPointBinding { PropertyName = "Count" },
                Stroke = new SolidColorBrush(color),
                ItemsSource = itemSource,
                CombineMode = ChartSeriesCombineMode.None,
                Tag = chartType
            };

            FileTypeChart.Series.Add(lineSeries);

            // The legend button is placed in DockPanelLegend rather than the chart's own legend
            // items.
            var legend = new ImLegendButton
            {
                Text = title,
                Fill = new System.Windows.Media.SolidColorBrush(color),
                Tag = chartType
            };
            // Toggles the series whose Tag equals this button's Tag, hiding it when the button is
            // unselected. The unboxing cast expects every series in FileTypeChart to carry an int
            // Tag, which holds for series added by this method, and if two series share a Tag only
            // the first is toggled.
            legend.OnClicked += (sender, args) =>
            {
                var i = (ImLegendButton)sender;
                var t = (int)i.Tag;
                var series = FileTypeChart.Series.FirstOrDefault(x => (int)x.Tag == t);
                if (series != null)
                    ((LineSeries)series).Visibility = i.Unselected ? Visibility.Collapsed : Visibility.Visible;
            };
            DockPanelLegend.Children.Add(legend);
        }

        /// <summary>
        /// Populates the view model, then rebuilds the file-type chart and binds the history list
        /// and play trend chart, logging populate and render times separately. IsBusy is true for
        /// the whole sequence and is reset only at the end.
        /// </summary>
        private async void StatisticsPage_OnLoaded(object sender, RoutedEventArgs e)
        {
            var sw = new Stopwatch();
            sw.Start();

            _vm.IsBusy = true;

            await _vm.Populate();

            // The stopwatch is restarted after logging so the later "StatRender" figure covers
            // only the chart building below.
            Infrastructure.Bootstrapper.ServiceLocator.Instance.Log.Info("StatPopulate: " + sw.ElapsedMilliseconds);
            sw.Restart();

            // Series, chart legend items and legend buttons are cleared first so that loading the
            // page again does not stack duplicate series or buttons.
            FileTypeChart.Series.Clear();
            FileTypeChart.LegendItems.Clear();
            DockPanelLegend.Children.Clear();

            // Series are added in this fixed order with fixed colors; the all-files trend uses Tag
            // -1 so it cannot clash with a file type value.
            if (_vm.AddedTrend.Count > 0)
                addSeries(_vm.AddedTrend, System.Windows.Media.Color.FromRgb(232, 70, 232), _vm.FilesTitle, -1);

            if (_vm.Mp3Trend.Count > 0)
                addSeries(_vm.Mp3Trend, System.Windows.Media.Color.FromRgb(142, 196, 65), _vm.Mp3Title, (int)GeneralFileType.Mp3);

            if (_vm.M4ATrend.Count > 0)
                addSeries(_vm.M4ATrend, System.Windows.Media.Color.FromRgb(27, 157, 222), _vm.M4ATitle, (int)GeneralFileType.M4A);

            if (_vm.MpegPlusTrend.Count > 0)
                addSeries(_vm.MpegPlusTrend, System.Windows.Media.Color.FromRgb(245, 151, 0), _vm.MpegPlusTitle,
                    (int)GeneralFileType.MpegPlus);

            if (_vm.OggTrend.Count > 0)
                addSeries(_vm.OggTrend, System.Windows.Media.Color.FromRgb(212, 223, 50), _vm.OggTitle,
                    (int)GeneralFileType.Ogg);

            if (_vm.FlacTrend.Count > 0)
                addSeries(_vm.FlacTrend, System.Windows.Media.Color.FromRgb(51, 153, 51), _vm.FlacTitle,
                    (int)GeneralFileType.Flac);

            if (_vm.WmaTrend.Count > 0)
                addSeries(_vm.WmaTrend, System.Windows.Media.Color.FromRgb(0, 171, 169), _vm.WmaTitle,
                    (int)GeneralFileType.Wma);

            if (_vm.WaveTrend.Count > 0)
                addSeries(_vm.WaveTrend, System.Windows.Media.Color.FromRgb(220, 91, 32), _vm.WaveTitle,
                    (int)GeneralFileType.Wave);

            if (_vm.WavePackTrend.Count > 0)
                addSeries(_vm.WavePackTrend, System.Windows.Media.Color.FromRgb(232, 188, 52), _vm.WavePackTitle,
                    (int)GeneralFileType.Wavpack);

            RadListBox.ItemsSource = _vm.PlayedHistoryItems;

            // The month chart's value axis is capped at the view model's maximum for the month.
            LinearAxis.Maximum = _vm.MaxValueForMonth;

            // Horizontal zoom works out to Count / 60, since count/15 minus half and a quarter of
            // it leaves a quarter; for 150 points, 150 / 15 = 10, then 10 - 5 - 2.5 = 2.5.
            if (_vm.PlayTrend.Count > 50)
            {
                var zoom = _vm.PlayTrend.Count / 15.0;
                zoom = zoom - (zoom / 2) - (zoom / 4);

                CartesianChart.Zoom = new Size(zoom, 1);
            }

            // Axis labels use the current culture's short date pattern.
            CategoricalAxis.LabelFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;

            BarSeries.ItemsSource = _vm.PlayTrend;

            // Marks Statistics as the active view and re-enables the main window's navigation
            // buttons.
            GeneralAppHelpers.ActiveViewType = ViewTypes.Statistics;
            GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);

            _vm.IsBusy = false;

            Infrastructure.Bootstrapper.ServiceLocator.Instance.Log.Info("StatRender: " + sw.ElapsedMilliseconds);
            sw.Restart();
        }


        /// <summary>
        /// Hit-tests the click against each data point's layout slot and broadcasts the day of the
        /// first point hit, marking the event handled. It expects every series to be categorical
        /// and every data item to be a TextItem.
        /// </summary>
        private void PlayedThisMonth_OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var chart1 = (RadCartesianChart)sender;
            var mousePosition1 = e.GetPosition(chart1);

            foreach (var t in chart1.Series)
            {
                var cartesianSeries1 = (CategoricalSeries)t;

                foreach (var t1 in cartesianSeries1.DataPoints)
                {
                    if (!t1.LayoutSlot.Contains(mousePosition1.X, mousePosition1.Y)) continue;
                    e.Handled = true;
                    var item = (TextItem)t1.DataItem;
                    // Rebuilding the date from year, month and day drops any time of day, so the
                    // event carries midnight of that day.
                    var neededDateTime = new DateTime(item.TimePoint.Year, item.TimePoint.Month, item.TimePoint.Day);

                    Classes.EventBroadcaster.Instance.BroadcastEvent(EventTypes.PlayedThisDay, neededDateTime);
                    return;
                }
            }
        }

        /// <summary>
        /// Same hit test as the month chart, but for data items of type FileTypeTrendItem, the type
        /// addSeries binds.
        /// </summary>
        private void PlayingTrend_OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var chart1 = (RadCartesianChart)sender;
            var mousePosition1 = e.GetPosition(chart1);
            // The click position is shifted by the chart's pan offset before being compared with
            // the layout slots, so a panned chart still hits the intended point.
            mousePosition1.X = mousePosition1.X - chart1.PanOffset.X;
            mousePosition1.Y = mousePosition1.Y - chart1.PanOffset.Y;

            foreach (var t in chart1.Series)
            {
                var cartesianSeries1 = (CategoricalSeries)t;

                foreach (var t1 in cartesianSeries1.DataPoints)
                {
                    if (!t1.LayoutSlot.Contains(mousePosition1.X, mousePosition1.Y)) continue;
                    e.Handled = true;
                    var item = (FileTypeTrendItem)t1.DataItem;
                    var neededDateTime = new DateTime(item.AddedDate.Year, item.AddedDate.Month, item.AddedDate.Day);

                    Classes.EventBroadcaster.Instance.BroadcastEvent(EventTypes.PlayedThisDay, neededDateTime);
                    return;
                }
            }
        }

        /// <summary>
        /// A click on a label TextBlock uses its text as the genre; a click on a pie slice Path
        /// reads the name from the slice's PieDataPoint item. Clicks on any other element do
        /// nothing.
        /// </summary>
        private void GenresChart_OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.OriginalSource is System.Windows.Controls.TextBlock)
            {
                var textblock = (System.Windows.Controls.TextBlock)e.OriginalSource;
                GeneralAppHelpers.GetMainWindow.ShowGenresView(textblock.Text, true);
            }
            else if (e.OriginalSource is System.Windows.Shapes.Path)
            {
                var slicePath = (System.Windows.Shapes.Path)e.OriginalSource;
                var dataPoint = (PieDataPoint)slicePath.DataContext;
                var correspondingDataItem = (TextItem)dataPoint.DataItem;
                GeneralAppHelpers.GetMainWindow.ShowGenresView(correspondingDataItem.Name, true);
            }
        }

        /// <summary>
        /// Resolves the clicked name the same way as the genres chart, then awaits an artist lookup
        /// by that name and opens the artist by its ArtistId. An empty name returns before any
        /// lookup.
        /// </summary>
        private async void ArtistsChart_OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var art = string.Empty;
            if (e.OriginalSource is System.Windows.Controls.TextBlock)
            {
                var textblock = (System.Windows.Controls.TextBlock)e.OriginalSource;
                art = textblock.Text;
            }
            else if (e.OriginalSource is System.Windows.Shapes.Path)
            {
                var slicePath = (System.Windows.Shapes.Path)e.OriginalSource;
                var dataPoint = (PieDataPoint)slicePath.DataContext;
                var correspondingDataItem = (TextItem)dataPoint.DataItem;
                art = correspondingDataItem.Name;
            }

            if (string.IsNullOrEmpty(art)) return;
            var ab = Infrastructure.Bootstrapper.ServiceLocator.Instance.ArtistViewBusiness;
            var artist = await ab.GetSpecificArtist(art);
            GeneralAppHelpers.GetMainWindow.ShowArtistDetails(artist.ArtistId, true);
        }

        /// <summary>
        /// Resolves the clicked name like the other pie charts, looks up a label id by that name
        /// synchronously and opens that label's details.
        /// </summary>
        private void LabelsChart_OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var lable = string.Empty;
            if (e.OriginalSource is System.Windows.Controls.TextBlock)
            {
                var textblock = (System.Windows.Controls.TextBlock)e.OriginalSource;
                lable = textblock.Text;
            }
            else if (e.OriginalSource is System.Windows.Shapes.Path)
            {
                var slicePath = (System.Windows.Shapes.Path)e.OriginalSource;
                var dataPoint = (PieDataPoint)slicePath.DataContext;
                var correspondingDataItem = (TextItem)dataPoint.DataItem;
                lable = correspondingDataItem.Name;
            }
            if (!string.IsNullOrEmpty(lable))
            {
                var lb = Infrastructure.Bootstrapper.ServiceLocator.Instance.LabelViewBusiness;
                var labelId = lb.GetLabelIdByName(lable);
                GeneralAppHelpers.GetMainWindow.ShowLabelDetails(labelId, true);
            }
        }

        /// <summary>
        /// Year starts at -1, and TryParse sets it to 0 on failure, so the "year &gt; 0" check
        /// skips both unparsable text and clicks on other elements.
        /// </summary>
        private void YearsChart_OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            int year = -1;
            if (e.OriginalSource is System.Windows.Controls.TextBlock)
            {
                var textblock = (System.Windows.Controls.TextBlock)e.OriginalSource;
                int.TryParse(textblock.Text, out year);
            }
            else if (e.OriginalSource is System.Windows.Shapes.Path)
            {
                var slicePath = (System.Windows.Shapes.Path)e.OriginalSource;
                var dataPoint = (PieDataPoint)slicePath.DataContext;
                var correspondingDataItem = (TextItem)dataPoint.DataItem;
                int.TryParse(correspondingDataItem.Name, out year);
            }

            if (year > 0)
                GeneralAppHelpers.GetMainWindow.ShowYearsView(year, true);
        }
                
        /// <summary>
        /// Double-clicking a history entry broadcasts the same PlayedThisDay event as the chart
        /// clicks, with the entry's date truncated to the day; nothing happens when no item is
        /// selected.
        /// </summary>
        private void RadListBox_OnMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var selectedHistoryItem = (PlayedTimeAgoItem)RadListBox.SelectedItem;
            if (selectedHistoryItem == null) return;
            var neededDateTime = new DateTime(selectedHistoryItem.Date.Year, selectedHistoryItem.Date.Month,
                selectedHistoryItem.Date.Day);

            Classes.EventBroadcaster.Instance.BroadcastEvent(EventTypes.PlayedThisDay, neededDateTime);
        }

        /// <summary>
        /// Part of IStatusbar; this page always reports an empty status bar text.
        /// </summary>
        public string StatusbarText
        {
            get { return string.Empty; }
        }
    }
}
