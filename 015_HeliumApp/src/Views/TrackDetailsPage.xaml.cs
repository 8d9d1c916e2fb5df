/*
 * Shows the details of one track across six tabbed sections: an overview of track properties, the
 * albums it appears on, other versions, similar tracks, playing history and lyrics. A
 * TrackSelected event drives the page: the view model is populated for the given id, then lists
 * and the two embedded TracksPage subpages get their items, header panels are shown or hidden, and
 * the overview rows are rebuilt by reading the track's properties through reflection. The
 * appearances list is bound to the shared AlbumViewModel from application resources, so its
 * shortcuts and commands act on that model, and Enter or a double-click opens the chosen album in
 * the main window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Helium.App.Helpers;

using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.App.UserControls;
using Helium.App.ViewModels;
using Helium.Models;
using Telerik.Windows.Controls;
using Helium.App.Infrastructure.Interfaces;
using Telerik.Windows;

namespace Helium.App.Views
{
    /// <summary>
    /// Interaction logic for TrackDetailsPage.xaml
    /// </summary>
    public partial class TrackDetailsPage : Page, IEventListener, ISelectFile, IStatusbar
    {
        /// <summary>
        /// Both subpages are created with the same string argument, hosted once in their frames by
        /// the constructor, and only get new items through UpdateItemSource when a track is
        /// selected.
        /// </summary>
        private readonly TracksPage _similarPage = new TracksPage("TrackDetailsSimilarTracksPage");
        private readonly TracksPage _otherVersionsPage = new TracksPage("TrackDetailsSimilarTracksPage");
        /// <summary>
        /// Set as the page's DataContext; Populate fills Track, Appearances, PlayedHistory,
        /// OtherVersions, Similar, PlayCounter and LastPlayed, which the rest of the page reads.
        /// </summary>
        private readonly TrackDetailsVm _vm = new TrackDetailsVm();
        /// <summary>
        /// Taken from application resources rather than created here; the constructor needs the
        /// "AlbumViewModel" resource to exist with that type, since the as-cast otherwise gives
        /// null and the next calls on it fail.
        /// </summary>
        private readonly AlbumViewModel _albumVm;
        /// <summary>
        /// Property names PopulateDetails skips, matched exactly and case-sensitively. Artist,
        /// Album, Genre, ReleaseYear and Publisher are among them and get their own header panels,
        /// toggled in OnEvent instead.
        /// </summary>
        private readonly List<string> _excludedProperties = new List<string>
        {
            "Artist", "Album", "ReleaseYear", "Genre", "Publisher", "AddedDateDay", "UniqueId", "DetailId", "AlbumId", "ItemType",
            "ParentDetailId", "SongOffset", "ParentCurrentTrack", "Index", "PlayQueueIndex", "ManuallyEnqueued", "MarkedForDelete", "Genres", "Artists",
            "VisualPlayQueueIndex", "FullFilename", "AggregatedTitleString", "TitleStringLastfm", "TitleString", "SongLengthString",
            "ReleaseYearString", "RecordingYearString", "RatingImageString", "FavouriteFilename", "ManualFiles",
            "Tags", "FavVisibility", "CurrentTrackString", "ArtistString", "BitrateString", "ObscureString", "FileTypeString", "ManualFilename", "ReleaseTypeString",
            "IgnoreChanges", "CurrentCdString", "Edited", "BpmString", "SampleRateText", "UserColumn1", "UserColumn2", "UserColumn3", "UserColumn4", "UserColumn5"
        };

        public TrackDetailsPage()
        {
            // Must run first: the named elements used below are only set once the XAML is loaded.
            InitializeComponent();
            DataContext = _vm;
            _albumVm = Application.Current.Resources["AlbumViewModel"] as AlbumViewModel;
            AlbumsRoot.DataContext = _albumVm;
            // Hands this page to the shared view model as its second argument; the page supplies
            // SelectFile and StatusbarText through the ISelectFile and IStatusbar interfaces.
            _albumVm.BindInterfaces(null, this);
            // Each tab button's OnSelected event calls the matching Select method, which keeps
            // exactly one tab marked and one section visible.
            OverviewButton.OnSelected += (sender, args) => { SelectOverview(); };
            ApperancesButton.OnSelected += (sender, args) => { SelectAppearances(); };
            OtherVersionsButton.OnSelected += (sender, args) => { SelectOtherVersions(); };
            SimilarButton.OnSelected += (sender, args) => { SelectSimilar(); };
            PlayingHistoryButton.OnSelected += (sender, args) => { SelectPlayingHistory(); };
            LyricsButton.OnSelected += (sender, args) => { SelectLyrics(); };

            // Options are set before the subpage is navigated to, so it is hosted with the filter
            // hidden from the start.
            _otherVersionsPage.NoViewChangeEvent = true;
            _otherVersionsPage.HideFilter(true);
            OtherVersionsFrame.NavigationService.Navigate(_otherVersionsPage);

            _similarPage.NoViewChangeEvent = true;
            _similarPage.HideFilter(true);
            SimilarFrame.NavigationService.Navigate(_similarPage);

            // Registered through AddHandler on the list instead of in XAML; the handler only acts
            // when an item is selected.
            lb.AddHandler(MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));
            // Also called again on OptionsUpdated so the key mapping is rebuilt.
            bindShortCuts();
        }

        private void bindShortCuts()
        { 
            // Each shortcut maps to a command of the shared album view model, and KeyMapper
            // attaches the set to the appearances list.
            Dictionary<AvailableKeyCommands, RelayCommand> commands = new Dictionary<AvailableKeyCommands, RelayCommand>
            {
                { AvailableKeyCommands.ToggleTagEditor, _albumVm.TagEditorCommand },
                { AvailableKeyCommands.ToggleAudioTrackEditor, _albumVm.AteCommand },
                { AvailableKeyCommands.QuickToggleTagEditor, _albumVm.DefaultTagEditorCommand },
                { AvailableKeyCommands.PlayAlbum, _albumVm.PlayCommand },
                { AvailableKeyCommands.EnqueueNextAlbum, _albumVm.EnqueueNextCommand },
                { AvailableKeyCommands.EnqueueLastAlbum, _albumVm.EnqueueLastCommand },
            };
            KeyMapper.MapCommandToKeys(lb, commands);
        }

        private void OnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            if (lb.SelectedItem != null)
                ShowSelectedAlbum();
        }

        /// <summary>
        /// The six Select methods share one pattern: one button selected and its section Visible,
        /// the other five deselected and Collapsed. Adding a tab means updating every one of them.
        /// </summary>
        private void SelectOverview()
        {
            OverviewButton.IsSelected = true;
            ApperancesButton.IsSelected = false;
            OtherVersionsButton.IsSelected = false;
            SimilarButton.IsSelected = false;
            PlayingHistoryButton.IsSelected = false;
            LyricsButton.IsSelected = false;
            OverviewScroll.Visibility = Visibility.Visible;
            AppearancesPanel.Visibility = Visibility.Collapsed;
            OtherVersionsPanel.Visibility = Visibility.Collapsed;
            SimilarPanel.Visibility = Visibility.Collapsed;
            PlayingHistoryPanel.Visibility = Visibility.Collapsed;
            LyricsScroll.Visibility = Visibility.Collapsed;
        }

        private void SelectAppearances()
        {
            OverviewButton.IsSelected = false;
            ApperancesButton.IsSelected = true;
            OtherVersionsButton.IsSelected = false;
            SimilarButton.IsSelected = false;
            PlayingHistoryButton.IsSelected = false;
            LyricsButton.IsSelected = false;
            OverviewScroll.Visibility = Visibility.Collapsed;
            AppearancesPanel.Visibility = Visibility.Visible;
            OtherVersionsPanel.Visibility = Visibility.Collapsed;
            SimilarPanel.Visibility = Visibility.Collapsed;
            PlayingHistoryPanel.Visibility = Visibility.Collapsed;
            LyricsScroll.Visibility = Visibility.Collapsed;
        }

        private void SelectOtherVersions()
        {
            OverviewButton.IsSelected = false;
            ApperancesButton.IsSelected = false;
            OtherVersionsButton.IsSelected = true;
            SimilarButton.IsSelected = false;
            PlayingHistoryButton.IsSelected = false;
            LyricsButton.IsSelected = false;
            OverviewScroll.Visibility = Visibility.Collapsed;
            AppearancesPanel.Visibility = Visibility.Collapsed;
            OtherVersionsPanel.Visibility = Visibility.Visible;
            SimilarPanel.Visibility = Visibility.Collapsed;
            PlayingHistoryPanel.Visibility = Visibility.Collapsed;
            LyricsScroll.Visibility = Visibility.Collapsed;
        }

        private void SelectSimilar()
        {
            OverviewButton.IsSelected = false;
            ApperancesButton.IsSelected = false;
            OtherVersionsButton.IsSelected = false;
            SimilarButton.IsSelected = true;
            PlayingHistoryButton.IsSelected = false;
            LyricsButton.IsSelected = false;
            OverviewScroll.Visibility = Visibility.Collapsed;
            AppearancesPanel.Visibility = Visibility.Collapsed;
            OtherVersionsPanel.Visibility = Visibility.Collapsed;
            SimilarPanel.Visibility = Visibility.Visible;
            PlayingHistoryPanel.Visibility = Visibility.Collapsed;
            LyricsScroll.Visibility = Visibility.Collapsed;
        }

        private void SelectPlayingHistory()
        {
            OverviewButton.IsSelected = false;
            ApperancesButton.IsSelected = false;
            OtherVersionsButton.IsSelected = false;
            SimilarButton.IsSelected = false;
            PlayingHistoryButton.IsSelected = true;
            LyricsButton.IsSelected = false;
            OverviewScroll.Visibility = Visibility.Collapsed;
            AppearancesPanel.Visibility = Visibility.Collapsed;
            OtherVersionsPanel.Visibility = Visibility.Collapsed;
            SimilarPanel.Visibility = Visibility.Collapsed;
            PlayingHistoryPanel.Visibility = Visibility.Visible;
            LyricsScroll.Visibility = Visibility.Collapsed;
        }

        private void SelectLyrics()
        {
            OverviewButton.IsSelected = false;
            ApperancesButton.IsSelected = false;
            OtherVersionsButton.IsSelected = false;
            SimilarButton.IsSelected = false;
            PlayingHistoryButton.IsSelected = false;
            LyricsButton.IsSelected = true;
            OverviewScroll.Visibility = Visibility.Collapsed;
            AppearancesPanel.Visibility = Visibility.Collapsed;
            OtherVersionsPanel.Visibility = Visibility.Collapsed;
            SimilarPanel.Visibility = Visibility.Collapsed;
            PlayingHistoryPanel.Visibility = Visibility.Collapsed;
            LyricsScroll.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Called at the end of TrackSelected after both subpages have new item sources;
        /// SimilarPage returns the same object as _similarPage.
        /// </summary>
        public void Rebind()
        {
            _otherVersionsPage.Rebind();
            SimilarPage.Rebind();
        }

        /// <summary>
        /// Exposes the similar-tracks subpage.
        /// </summary>
        public TracksPage SimilarPage
        {
            get { return _similarPage; }
        }

        /// <summary>
        /// Builds overview rows from every public readable property of the track's runtime type:
        /// excluded names are skipped, values are formatted, empty ones dropped, the rest sorted by
        /// name and turned into controls. Any exception is swallowed. A failure in the first loop
        /// leaves the panel empty because it was cleared. A failure in the second loop keeps the
        /// rows added before it.
        /// </summary>
        private void PopulateDetails()
        {
            List<PropItem> items = new List<PropItem>();
            OverviewPanel.Children.Clear();
            try
            {
                // Runs before reflection; with a null Track this throws and the overview stays
                // empty.
                HeliumGlobal.Instance.LastTrackId = _vm.Track.DetailId;
                Type type = _vm.Track.GetType();
                PropertyInfo[] properties = type.GetProperties();
                foreach (PropertyInfo propertyInfo in properties)
                {
                    if (propertyInfo.CanRead)
                    {
                        string name = propertyInfo.Name;
                        object valueObject = propertyInfo.GetValue(_vm.Track, null);
                        // A null value becomes "-", so it passes the emptiness check below and
                        // shows as a dash; only a ToString result that is empty drops out here.
                        string value = string.Empty;
                        if (valueObject != null)
                            value = valueObject.ToString();
                        else
                            value = "-";
                        if (!_excludedProperties.Contains(name))
                        {
                            if (!string.IsNullOrEmpty(value))
                            {
                                // Raw values are swapped for display strings. The swap only
                                // happens once the raw value was non-empty, and a null raw value
                                // counts, since it became "-".
                                if (name == "Bitrate")
                                    value = _vm.Track.BitrateString;
                                else if (name == "Songlength")
                                    value = _vm.Track.SongLengthString;
                                else if (name == "VbrCbr")
                                {
                                    // A raw value of "0" shows as translated "Yes"; any other
                                    // value shows as "No".
                                    value = (value == "0" ? TranslationHelper.GetString("Yes") : TranslationHelper.GetString("No"));
                                }
                                else if (name == "Frequency")
                                    value += " Hz";
                                else if (name == "Rating")
                                    value = _vm.Track.RatingImageString;
								else if (name == "Obscure")
									value = _vm.Track.ObscureString;
                                else if (name == "PlayCounter")
                                    value = _vm.PlayCounter.ToString();
                                else if (name == "LastPlayed")
                                    value = _vm.LastPlayed;
                                // Numeric fields are dropped unless they parse to a positive int.
                                // For example, Bpm "128" is kept, "0" is blanked, and a null value
                                // that became "-" fails to parse, leaves tmpValue 0 and is blanked
                                // too.
                                int tmpValue = 0;
                                if (name == "OrgYear" || name == "Bpm" || name == "CurrentTrack" || name == "CurrentCd" || name == "TotalTracks" || name == "TotalCds" || name == "ReleaseYear" || name == "RecordingYear")
                                {
                                    int.TryParse(value, out tmpValue);
                                    if (tmpValue <= 0)
                                        value = string.Empty;
                                }
                                // The check is repeated because a substituted display string may
                                // itself be null or empty.
                                if (!string.IsNullOrEmpty(value))
                                    items.Add(new PropItem{Name = name, Value = value});
                            }
                        }
                    }
                }

                // The sort uses the raw property name, not the translated label, so the shown
                // order can differ from the order of the labels on screen.
                items = items.OrderBy(x => x.Name).ToList();
                foreach (PropItem propItem in items)
                {
                    // For Rating the value holds the image path from RatingImageString, loaded as
                    // a bitmap. A string that is not a valid URI throws and ends the loop through
                    // the catch below.
                    if (propItem.Name == "Rating")
                    {
                        PropertyRatingUserControl ratingControl = new PropertyRatingUserControl();
                        ratingControl.PropertyName.Text = TranslationHelper.GetString(propItem.Name);
                        ratingControl.RatingImage.Source = new BitmapImage(new Uri(propItem.Value, UriKind.RelativeOrAbsolute));
                        OverviewPanel.Children.Add(ratingControl);
                    }
                    else
                    {
                        PropertyUserControl propertyControl = new PropertyUserControl();
                        // The label is the translation looked up by the property name itself.
                        propertyControl.PropertyName.Text = TranslationHelper.GetString(propItem.Name);
                        propertyControl.PropertyValue.Text = propItem.Value;
                        OverviewPanel.Children.Add(propertyControl);
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Event entry point. For TrackSelected, value is the track id given to Populate.
        /// Everything after the await relies on the populated view model, so the order of steps
        /// matters.
        /// </summary>
        public async void OnEvent(EventTypes eventType, int value = -1, string data = "", bool bdata = false, DateTime? date = null, object dataObject = null)
        {
            switch (eventType)
            {
                case EventTypes.TrackSelected:
                    await _vm.Populate(value);
                    lb.ItemsSource = _vm.Appearances;
                    lbHistory.ItemsSource = _vm.PlayedHistory;
                    _otherVersionsPage.UpdateItemSource(_vm.OtherVersions);
                    SimilarPage.UpdateItemSource(_vm.Similar);
                    // Each header panel is hidden when its field is empty; the release year panel
                    // shows only for a year above zero.
                    if (string.IsNullOrEmpty(_vm.Track.Artist))
                        ArtistPanel.Visibility = Visibility.Collapsed;
                    else
                        ArtistPanel.Visibility = Visibility.Visible;
                    if (string.IsNullOrEmpty(_vm.Track.Album))
                        AlbumPanel.Visibility = Visibility.Collapsed;
                    else
                        AlbumPanel.Visibility = Visibility.Visible;
                    if (string.IsNullOrEmpty(_vm.Track.Genre))
                        GenrePanel.Visibility = Visibility.Collapsed;
                    else
                        GenrePanel.Visibility = Visibility.Visible;
                    if (_vm.Track.ReleaseYear > 0)
                        ReleaseYearPanel.Visibility = Visibility.Visible;
                    else
                        ReleaseYearPanel.Visibility = Visibility.Collapsed;
                    if (string.IsNullOrEmpty(_vm.Track.Publisher))
                        LabelPanel.Visibility = Visibility.Collapsed;
                    else
                        LabelPanel.Visibility = Visibility.Visible;
                    // Details are rebuilt after population, and the view returns to the Overview
                    // tab for each new track whatever tab was open before.
                    PopulateDetails();
                    SelectOverview();
                    Rebind();
                    // Enables the main window's navigation buttons once a track has loaded.
                    GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
                    break;
                case EventTypes.OptionsUpdated:
                    bindShortCuts();
                    break;
                // Accepted with no action; event types not listed also fall through the switch
                // unhandled.
                case EventTypes.QuickTagEditorChanged:
                    break;
            }
        }

        /// <summary>
        /// Opens the selected album's details in the main window. The direct cast expects list
        /// items to be HeliumAlbum, and a null selection just returns.
        /// </summary>
        private void ShowSelectedAlbum()
        {
            HeliumAlbum album = (HeliumAlbum)lb.SelectedItem;
            if (album == null)
                return;
            GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(album.AlbumId);
        }

        private void Lb_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Mirrors the list selection into the view model; it becomes null when the selection
            // is cleared.
            _vm.SelectedAlbum = (HeliumAlbum)lb.SelectedItem;
        }

        private void Lb_OnKeyDown(object sender, KeyEventArgs e)
        {
            // Any of Ctrl, Alt, Shift or Windows counts as a modifier. Only a bare Enter opens the
            // album and is marked handled, so modified Enter keys carry on to other handlers.
            bool modKeyPressed = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control || (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt || (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift || (Keyboard.Modifiers & ModifierKeys.Windows) == ModifierKeys.Windows;
            if (e.Key == Key.Return && !modKeyPressed)
            {
                e.Handled = true;
                ShowSelectedAlbum();
            }
        }
        /// <summary>
        /// Closes the drop-down button that contains the clicked menu item, found by walking up to
        /// its RadDropDownButton ancestor.
        /// </summary>
        private void DDButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            var menuItem = e.Source as RadMenuItem;
            var parent = menuItem.ParentOfType<RadDropDownButton>();
            if (parent != null)
                parent.IsOpen = false;
        }
        /// <summary>
        /// Same closing behaviour for the menu's item-click event.
        /// </summary>
        private void MenuBase_OnItemClick(object sender, RadRoutedEventArgs e)
        {
            var menuItem = e.Source as RadMenuItem;
            var parent = menuItem.ParentOfType<RadDropDownButton>();
            if (parent != null)
                parent.IsOpen = false;
        }

        /// <summary>
        /// Part of ISelectFile; delegates the picture file dialog to SelectPictureFileHelper.
        /// </summary>
        public string SelectFile(string defaultPath)
        {
            return SelectPictureFileHelper.SelectFile(defaultPath);
        }

        /// <summary>
        /// Part of IStatusbar; this page always reports empty status text.
        /// </summary>
        public string StatusbarText { get => string.Empty; }


        /// <summary>
        /// One overview row's property name and display value, collected so the rows can be sorted
        /// before controls are made.
        /// </summary>
        internal class PropItem
        {
            public string Name { get; set; }
            public string Value { get; set; }

            public PropItem() { }
        }
    }
}
