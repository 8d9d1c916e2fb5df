/*
 * Shows the details page for one track: a TrackSelectedEvent makes the view model load that detail
 * id, and the results then fill the album appearances list, the play history list, two embedded
 * track pages (other versions and similar), the header panels and an overview list built by
 * reflection. A row of tab buttons each call one Select method, which marks its own button and
 * shows only its own panel. The appearances list borrows an AlbumViewModel for its context menu
 * and keyboard shortcuts, and the selected album is copied into both view models. The constructor
 * does not subscribe to events; SubscribeToEvents has to be called for the page to react.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Helium.App.Classes;
using Helium.App.Features.ContextMenuDesigner;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.ViewModels;
using Helium.Models;
using Telerik.Windows;
using Telerik.Windows.Controls;
using StringCasing = Helium.App.Helpers.StringCasing;

namespace Helium.App.UserControls.Views;

public partial class TrackDetailsUserControl : HelpBaseUserControl, ISelectFile, IStatusbar, IContentUnloader,
    IEventAwareControl
{
    private readonly AlbumViewModel _albumVm;
    /// <summary>
    /// Embedded track page shown under the Similar tab; its rows come from UpdateItemSource in
    /// OnTrackSelected.
    /// </summary>
    private readonly TracksPageUserControl _similarPage = new("TrackDetailsSimilarTracksPage");
    /// <summary>
    /// Embedded track page shown under the Other Versions tab, fed the same way as the similar
    /// page.
    /// </summary>
    private readonly TracksPageUserControl _otherVersionsPage = new("TrackDetailsSimilarTracksPage");
    private readonly TrackDetailsVm _vm = new();

    /// <summary>
    /// Track property names that PopulateDetails never turns into overview rows. Artist, Album,
    /// Genre, ReleaseYear and Publisher have their own header panels, whose visibility
    /// OnTrackSelected sets. A property not named here and with a non-empty display value becomes a
    /// row.
    /// </summary>
    private readonly List<string> _excludedProperties = new List<string>
    {
        "Artist", "Album", "ReleaseYear", "Genre", "Publisher", "AddedDateDay", "UniqueId", "DetailId", "AlbumId",
        "ItemType", "ParentDetailId", "SongOffset", "ParentCurrentTrack", "Index", "PlayQueueIndex",
        "ManuallyEnqueued", "MarkedForDelete", "Genres", "Artists", "VisualPlayQueueIndex", "FullFilename",
        "AggregatedTitleString", "TitleStringLastfm", "TitleString", "SongLengthString", "ReleaseYearString",
        "RecordingYearString", "RatingImageString", "FavouriteFilename", "ManualFiles", "Tags", "FavVisibility",
        "CurrentTrackString", "ArtistString", "BitrateString", "ObscureString", "FileTypeString", "ManualFilename",
        "ReleaseTypeString", "RatingString", "IgnoreChanges", "CurrentCdString", "Edited", "BpmString",
        "SampleRateText", "UserColumn1", "UserColumn2", "UserColumn3", "UserColumn4", "UserColumn5", "UserColumn6",
        "UserColumn7", "UserColumn8", "UserColumn9", "UserColumn10", "FullCdString", "OrgYearString",
        "GetMultipleArtistString", "ObscureImage", "QualityImage", "ReleaseTypeAsInt", "AggregatedCdString",
        "AggregatedTrackString", "BpmVis", "FavFilenameVis", "FavouriteOpacity", "IsActive", "RatingImageVis", "GenreVis"
    };

    private IEventAggregator EventAggregator { get; set; }

    public TrackDetailsUserControl()
    {
        // InitializeComponent must run first, because the named elements used below are created by
        // it.
        InitializeComponent();
        DataContext = _vm;

        // The album view model is only for the appearances list: it supplies the context menu
        // commands and the shortcut commands, so it must exist before RebuildContextMenu and
        // BindShortCuts run.
        _albumVm = new AlbumViewModel();
        AlbumsRoot.DataContext = _albumVm;
        _albumVm.BindInterfaces(null, this);

        // Kept for SubscribeToEvents; nothing is subscribed here.
        EventAggregator = ServiceLocator.Instance.EventAggregator;

        OverviewButton.OnSelected += (_, _) => SelectOverview();
        CreditsButton.OnSelected += (_, _) => SelectCredits();
        ApperancesButton.OnSelected += (_, _) => SelectAppearances();
        OtherVersionsButton.OnSelected += (_, _) => SelectOtherVersions();
        SimilarButton.OnSelected += (_, _) => SelectSimilar();
        PlayingHistoryButton.OnSelected += (_, _) => SelectPlayingHistory();
        LyricsButton.OnSelected += (_, _) => SelectLyrics();

        // Both embedded pages get the same setup, NoViewChangeEvent on and the filter hidden,
        // before they are placed in their presenters.
        _otherVersionsPage.NoViewChangeEvent = true;
        _otherVersionsPage.HideFilter(true);
        OtherVersionsPresenter.Content = _otherVersionsPage;
        
        _similarPage.NoViewChangeEvent = true;
        _similarPage.HideFilter(true);
        SimilarPresenter.Content = _similarPage;


        RebuildContextMenu();
        // A double click on the appearances list opens the selected album through
        // OnMouseDoubleClick.
        lb.AddHandler(Control.MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));
        BindShortCuts();
    }

    /// <summary>
    /// Builds the album context menu from the album menu file, sending item commands to the album
    /// view model's handler command, and attaches it to the appearances list, replacing any menu
    /// already there. It runs in the constructor and again on each
    /// AlbumViewContextMenuChangedEvent.
    /// </summary>
    private void RebuildContextMenu()
    {
        var albumContextMenu = ContextMenuBuilder.Build(TalrofenHelpers.AlbumContextMenuFile,
            _albumVm.ContextMenuHandlerCommand,
            ContextMenuTypes.AlbumView, AlbumMenuOpeningAction);
        RadContextMenu.SetContextMenu(lb, albumContextMenu);
    }

    /// <summary>
    /// Runs as the menu opens and copies the list selection into both view models, so menu commands
    /// act on the album under the cursor. With no selection it returns before enabling any album
    /// items or stamping an id.
    /// </summary>
    private void AlbumMenuOpeningAction(RadContextMenu menu)
    {
        // This is a hard cast, so a null selection stays null, but a selected item that is not a
        // HeliumAlbum would throw.
        _vm.SelectedAlbum = (HeliumAlbum)lb.SelectedItem;
        _albumVm.SelectedAlbum = _vm.SelectedAlbum;
        if (_vm.SelectedAlbum is null)
        {
            return;
        }

        ContextMenuBuilder.EnableAlbumItems(menu, _albumVm.ContextMenuHandlerCommand,
            _vm.SelectedAlbum.AlbumId);
        ContextMenuExtensions.StampAlbumId(menu, _vm.SelectedAlbum.AlbumId);
    }

    /// <summary>
    /// Track selection is registered through SubscribeAsync because OnTrackSelected awaits the view
    /// model load.
    /// </summary>
    public void SubscribeToEvents()
    {
        EventAggregator.Subscribe<OptionsUpdatedEvent>(OnOptionsUpdated);
        EventAggregator.SubscribeAsync<TrackSelectedEvent>(OnTrackSelected);
        EventAggregator.Subscribe<AlbumViewContextMenuChangedEvent>(OnAlbumViewContextMenuChanged);
    }

    private void OnAlbumViewContextMenuChanged(AlbumViewContextMenuChangedEvent @event)
    {
        RebuildContextMenu();
    }

    private void BindShortCuts()
    {
        // Old bindings are cleared first, so running this again after an options change replaces
        // the key mappings instead of adding a second set.
        lb.InputBindings.Clear();
        var bindings =
            new Dictionary<AvailableKeyCommands, RelayCommand>
            {
                {
                    AvailableKeyCommands.TagEditor,
                    _albumVm.TagEditorCommand
                },
                {
                    AvailableKeyCommands.AdvancedTagEditor,
                    _albumVm.AteCommand
                },
                {
                    AvailableKeyCommands.DefaultTagEditor,
                    _albumVm.DefaultTagEditorCommand
                },
                {
                    AvailableKeyCommands.PlayNow,
                    _albumVm.PlayCommand
                },
                {
                    AvailableKeyCommands.QueueNext,
                    _albumVm.EnqueueNextCommand
                },
                {
                    AvailableKeyCommands.QueueLast,
                    _albumVm.EnqueueLastCommand
                },
                {
                    AvailableKeyCommands.ExploreInWindowsExplorer,
                    _albumVm.ExploreFolderCommand
                }
            };
        KeyMapper.MapCommandToKeys(lb, bindings);
    }

    /// <summary>
    /// Nothing happens without a selection; ShowSelectedAlbum also checks the item type.
    /// </summary>
    private void OnMouseDoubleClick(object sender, RoutedEventArgs e)
    {
        if (lb.SelectedItem is not null)
        {
            ShowSelectedAlbum();
        }
    }

    /// <summary>
    /// Every Select method selects exactly one of the seven buttons and makes exactly one of the
    /// seven panels visible. A new tab means editing every one of these methods.
    /// </summary>
    private void SelectOverview()
    {
        OverviewButton.IsSelected = true;
        ApperancesButton.IsSelected = false;
        OtherVersionsButton.IsSelected = false;
        SimilarButton.IsSelected = false;
        PlayingHistoryButton.IsSelected = false;
        LyricsButton.IsSelected = false;
        CreditsButton.IsSelected = false;

        OverviewScroll.Visibility = Visibility.Visible;
        AppearancesPanel.Visibility = Visibility.Collapsed;
        OtherVersionsPanel.Visibility = Visibility.Collapsed;
        SimilarPanel.Visibility = Visibility.Collapsed;
        PlayingHistoryPanel.Visibility = Visibility.Collapsed;
        LyricsMarkdown.Visibility = Visibility.Collapsed;
        CreditsPanel.Visibility = Visibility.Collapsed;
    }

    private void SelectCredits()
    {
        OverviewButton.IsSelected = false;
        ApperancesButton.IsSelected = false;
        OtherVersionsButton.IsSelected = false;
        SimilarButton.IsSelected = false;
        PlayingHistoryButton.IsSelected = false;
        LyricsButton.IsSelected = false;
        CreditsButton.IsSelected = true;

        OverviewScroll.Visibility = Visibility.Collapsed;
        AppearancesPanel.Visibility = Visibility.Collapsed;
        OtherVersionsPanel.Visibility = Visibility.Collapsed;
        SimilarPanel.Visibility = Visibility.Collapsed;
        PlayingHistoryPanel.Visibility = Visibility.Collapsed;
        LyricsMarkdown.Visibility = Visibility.Collapsed;
        CreditsPanel.Visibility = Visibility.Visible;
    }

    private void SelectAppearances()
    {
        OverviewButton.IsSelected = false;
        ApperancesButton.IsSelected = true;
        OtherVersionsButton.IsSelected = false;
        SimilarButton.IsSelected = false;
        PlayingHistoryButton.IsSelected = false;
        LyricsButton.IsSelected = false;
        CreditsButton.IsSelected = false;

        OverviewScroll.Visibility = Visibility.Collapsed;
        AppearancesPanel.Visibility = Visibility.Visible;
        OtherVersionsPanel.Visibility = Visibility.Collapsed;
        SimilarPanel.Visibility = Visibility.Collapsed;
        PlayingHistoryPanel.Visibility = Visibility.Collapsed;
        LyricsMarkdown.Visibility = Visibility.Collapsed;
        CreditsPanel.Visibility = Visibility.Collapsed;
    }

    private void SelectOtherVersions()
    {
        OverviewButton.IsSelected = false;
        ApperancesButton.IsSelected = false;
        OtherVersionsButton.IsSelected = true;
        SimilarButton.IsSelected = false;
        PlayingHistoryButton.IsSelected = false;
        LyricsButton.IsSelected = false;
        CreditsButton.IsSelected = false;
        // The embedded page's panels are refreshed each time its tab is shown.
        _otherVersionsPage.UpdatePanels();

        OverviewScroll.Visibility = Visibility.Collapsed;
        AppearancesPanel.Visibility = Visibility.Collapsed;
        OtherVersionsPanel.Visibility = Visibility.Visible;
        SimilarPanel.Visibility = Visibility.Collapsed;
        PlayingHistoryPanel.Visibility = Visibility.Collapsed;
        LyricsMarkdown.Visibility = Visibility.Collapsed;
        CreditsPanel.Visibility = Visibility.Collapsed;
    }

    private void SelectSimilar()
    {
        OverviewButton.IsSelected = false;
        ApperancesButton.IsSelected = false;
        OtherVersionsButton.IsSelected = false;
        SimilarButton.IsSelected = true;
        PlayingHistoryButton.IsSelected = false;
        LyricsButton.IsSelected = false;
        CreditsButton.IsSelected = false;
        // The embedded page's panels are refreshed each time its tab is shown, as for other
        // versions.
        _similarPage.UpdatePanels();

        OverviewScroll.Visibility = Visibility.Collapsed;
        AppearancesPanel.Visibility = Visibility.Collapsed;
        OtherVersionsPanel.Visibility = Visibility.Collapsed;
        SimilarPanel.Visibility = Visibility.Visible;
        PlayingHistoryPanel.Visibility = Visibility.Collapsed;
        LyricsMarkdown.Visibility = Visibility.Collapsed;
        CreditsPanel.Visibility = Visibility.Collapsed;
    }

    private void SelectPlayingHistory()
    {
        OverviewButton.IsSelected = false;
        ApperancesButton.IsSelected = false;
        OtherVersionsButton.IsSelected = false;
        SimilarButton.IsSelected = false;
        PlayingHistoryButton.IsSelected = true;
        LyricsButton.IsSelected = false;
        CreditsButton.IsSelected = false;

        OverviewScroll.Visibility = Visibility.Collapsed;
        AppearancesPanel.Visibility = Visibility.Collapsed;
        OtherVersionsPanel.Visibility = Visibility.Collapsed;
        SimilarPanel.Visibility = Visibility.Collapsed;
        PlayingHistoryPanel.Visibility = Visibility.Visible;
        LyricsMarkdown.Visibility = Visibility.Collapsed;
        CreditsPanel.Visibility = Visibility.Collapsed;
    }

    private void SelectLyrics()
    {
        OverviewButton.IsSelected = false;
        ApperancesButton.IsSelected = false;
        OtherVersionsButton.IsSelected = false;
        SimilarButton.IsSelected = false;
        PlayingHistoryButton.IsSelected = false;
        LyricsButton.IsSelected = true;
        CreditsButton.IsSelected = false;

        OverviewScroll.Visibility = Visibility.Collapsed;
        AppearancesPanel.Visibility = Visibility.Collapsed;
        OtherVersionsPanel.Visibility = Visibility.Collapsed;
        SimilarPanel.Visibility = Visibility.Collapsed;
        PlayingHistoryPanel.Visibility = Visibility.Collapsed;
        LyricsMarkdown.Visibility = Visibility.Visible;
        CreditsPanel.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Forwards to both embedded pages; OnTrackSelected calls it after giving them new item
    /// sources.
    /// </summary>
    public void Rebind()
    {
        _otherVersionsPage.Rebind();
        _similarPage.Rebind();
    }

    private void PopulateDetails()
    {
        var list = new List<PropItem>();
        // The panel is cleared before the try block. If the track is null, the first access below
        // throws, the empty catch swallows it, and the overview stays empty.
        OverviewPanel.Children.Clear();
        try
        {
            HeliumGlobal.Instance.LastTrackId = _vm.Track.DetailId;
            // Reflection lists the public properties of the track's runtime type, so any property
            // added to that type shows up unless it is excluded or its value is empty.
            foreach (var pi in _vm.Track.GetType().GetProperties())
            {
                if (!pi.CanRead)
                {
                    continue;
                }

                var name = pi.Name;
                var val = pi.GetValue(_vm.Track, null);
                // A null value becomes "-", which is not empty and so passes the next check.
                var value = val?.ToString() ?? "-";

                if (_excludedProperties.Contains(name)
                    || string.IsNullOrEmpty(value))
                {
                    continue;
                }

                // Some properties are shown as formatted text taken from the track or the view
                // model rather than the raw value. For example Frequency 44100 becomes "44100 Hz",
                // and VbrCbr "0" becomes the translated "Yes" while any other value becomes "No".
                var stringValue = name switch
                {
                    "Bitrate" => _vm.Track.BitrateString,
                    "Obscure" => _vm.Track.ObscureString,
                    "Songlength" => _vm.Track.SongLengthString,
                    "LastPlayed" => _vm.LastPlayed,
                    "VbrCbr" => value == "0" ? TranslationHelper.GetString("Yes") : TranslationHelper.GetString("No"),
                    "Rating" => _vm.Track.RatingImageString,
                    "Frequency" => $"{value} Hz",
                    "PlayCounter" => $"{_vm.PlayCounter}",
                    _ => value
                };

                value = stringValue;

                // Numeric fields are cleared when the value is zero, negative or not a number,
                // because a failed TryParse leaves i at 0. So a Bpm of "0" and a null ReleaseYear
                // shown as "-" both end up empty and are dropped.
                if (name is "OrgYear" or "TotalTracks" or "RecordingYear" or "CurrentCd" or "TotalCds"
                    or "CurrentTrack" or "Bpm" or "ReleaseYear")
                {
                    int.TryParse(value, out var i);
                    if (i <= 0)
                    {
                        value = string.Empty;
                    }
                }

                // This second check also drops rows whose formatted value from the switch came
                // back null or empty.
                if (!string.IsNullOrEmpty(value))
                {
                    list.Add(new PropItem() { Name = name, Value = value });
                }
            }

            // Rows are sorted by the raw property name, not by the translated label, so the order
            // on screen can differ from alphabetical order in the current language.
            list = list.OrderBy(x => x.Name).ToList();
            foreach (var item in list)
            {
                // For Rating the value is the rating image string, which is used as a relative or
                // absolute image URI. If it is not a valid URI, Uri throws, the catch ends the
                // loop, and only the rows added before it stay.
                if (item.Name == "Rating")
                {
                    var c = new PropertyRatingUserControl
                    {
                        PropertyName = { Text = TranslationHelper.GetString(item.Name) },
                        RatingImage =
                        {
                            Source = new BitmapImage(new Uri(item.Value, UriKind.RelativeOrAbsolute))
                        }
                    };

                    OverviewPanel.Children.Add(c);
                }
                else
                {
                    // The label is the translated property name; the value text is shown as it is.
                    var c = new PropertyUserControl
                    {
                        PropertyName = { Text = TranslationHelper.GetString(item.Name) },
                        PropertyValue = { Text = item.Value }
                    };
                    OverviewPanel.Children.Add(c);
                }
            }
        }
        catch
        {
            // ignored
        }
    }

    /// <summary>
    /// Opens the album details page in the main window for the selected album's id, passing true as
    /// the second argument.
    /// </summary>
    private void ShowSelectedAlbum()
    {
        if (lb.SelectedItem is not HeliumAlbum a)
        {
            return;
        }

        GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(a.AlbumId, true);
    }

    /// <summary>
    /// Keeps both view models pointed at the list selection so shortcuts and commands act on it.
    /// This uses the same hard cast as the menu opening action.
    /// </summary>
    private void Lb_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        _vm.SelectedAlbum = (HeliumAlbum)lb.SelectedItem;
        _albumVm.SelectedAlbum = _vm.SelectedAlbum;
    }

    private void Lb_OnKeyDown(object sender, KeyEventArgs e)
    {
        var ctrl = (System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Control) ==
                   ModifierKeys.Control;
        var shift = (System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Shift) ==
                    ModifierKeys.Shift;
        var win = (System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Windows) ==
                  ModifierKeys.Windows;
        var alt = (System.Windows.Input.Keyboard.Modifiers & ModifierKeys.Alt) ==
                  ModifierKeys.Alt;

        var modifierPressed = ctrl || shift || win || alt;
        // Only a plain Enter opens the album. Marking the event handled stops it from being
        // processed further, and Enter with a modifier goes through untouched.
        if (e.Key == Key.Enter && !modifierPressed)
        {
            e.Handled = true;
            ShowSelectedAlbum();
        }
    }

    /// <summary>
    /// Closes the drop-down button that holds the clicked menu item, and does nothing if the click
    /// did not come from a menu item inside one.
    /// </summary>
    private void DDButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        var dropdown =
            (e.Source as RadMenuItem)?.ParentOfType<RadDropDownButton>();

        if (dropdown is null)
        {
            return;
        }

        dropdown.IsOpen = false;
    }

    /// <summary>
    /// Does the same closing as DDButtonBase_OnClick, but for the menu's item click routed event.
    /// </summary>
    private void MenuBase_OnItemClick(object sender, RadRoutedEventArgs e)
    {
        var dropdown =
            (e.Source as RadMenuItem)?.ParentOfType<RadDropDownButton>();

        if (dropdown is null)
        {
            return;
        }

        dropdown.IsOpen = false;
    }

    /// <summary>
    /// The file picking is handed to the shared picture file helper.
    /// </summary>
    public string SelectFile(string defaultPath)
    {
        return SelectPictureFileHelper.SelectFile(defaultPath);
    }

    /// <summary>
    /// This page adds no status bar text.
    /// </summary>
    public string StatusbarText => string.Empty;

    /// <summary>
    /// Unloading only reaches the two embedded pages; the other lists keep their item sources.
    /// </summary>
    public void UnloadContent()
    {
        _otherVersionsPage.UnloadContent();
        _similarPage.UnloadContent();
    }

    private void TrackDetailsUserControl_OnLoaded(object sender, RoutedEventArgs e)
    {
    }

    /// <summary>
    /// Options may change the key assignments, so the shortcuts are built again.
    /// </summary>
    private void OnOptionsUpdated(OptionsUpdatedEvent data)
    {
        BindShortCuts();
    }

    /// <summary>
    /// Loads the track into the view model first and then refreshes every view from it. The page
    /// always returns to the Overview tab, and the main window's navigation buttons are enabled at
    /// the end.
    /// </summary>
    private async Task OnTrackSelected(TrackSelectedEvent data)
    {
        await _vm.Populate(data.DetailId);
        // The album view model gets an empty collection when there are no appearances, while the
        // list's ItemsSource gets the value as it is, which may be null.
        _albumVm.Albums = _vm.Appearances ?? new ObservableCollection<HeliumAlbum>();
        lb.ItemsSource = _vm.Appearances;
        lbHistory.ItemsSource = _vm.PlayedHistory;
        _otherVersionsPage.UpdateItemSource(_vm.OtherVersions);
        _similarPage.UpdateItemSource(_vm.Similar);

        // With no track loaded, the header panels keep the visibility left by the previous track.
        if (_vm.Track is not null)
        {
            ArtistPanel.Visibility =
                string.IsNullOrEmpty(_vm.Track.Artist) ? Visibility.Collapsed : Visibility.Visible;
            AlbumPanel.Visibility = string.IsNullOrEmpty(_vm.Track.Album) ? Visibility.Collapsed : Visibility.Visible;
            GenrePanel.Visibility = string.IsNullOrEmpty(_vm.Track.Genre) ? Visibility.Collapsed : Visibility.Visible;
            ReleaseYearPanel.Visibility = _vm.Track.ReleaseYear > 0 ? Visibility.Visible : Visibility.Collapsed;
            LabelPanel.Visibility =
                string.IsNullOrEmpty(_vm.Track.Publisher) ? Visibility.Collapsed : Visibility.Visible;
        }

        PopulateDetails();
        SelectOverview();
        Rebind();
        GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
    }

    /// <summary>
    /// A name and value pair kept only so the rows can be sorted before their controls are created.
    /// </summary>
    private class PropItem
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}
