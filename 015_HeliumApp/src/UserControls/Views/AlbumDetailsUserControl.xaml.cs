/*
 * Shows one album's details: a header with artists, genres, release type, rating and picture, plus
 * a tabbed body holding an embedded track list, the album review and album insight. A load goes
 * through AlbumSelected, which fetches the album, refreshes the view model, reads the album's
 * background options and maps its artist links, then fills the controls on the UI thread in
 * SetAlbumDetailDetails. _vm, _options and the remembered tab are shared by every path, and most
 * app events simply rebind the list or reload the same album. The background has two modes:
 * CreateBackground plus RenderBackground draw a picture behind the whole view, while
 * ApplyTopBackground, after RestoreBackground, draws only a header image. Event handling starts
 * only after the owner calls SubscribeToEvents.
 */
using Helium.App.Classes;
using Helium.Models;
using Helium.App.Interfaces;
namespace Helium.App.UserControls.Views;

using Dal.Interfaces;
using Helium.App.Helpers;
using Infrastructure.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;
using Business.Interfaces;
using Models.Types;
using Models.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Helium.App.ViewModels;
using Helium.App.Dialogs;
using Models;
using Classes;
using Infrastructure.Bootstrapper;
using Infrastructure.Events;
using Infrastructure.Commands;
using Abstractions.Interfaces;
using Abstractions.Interfaces.Models;
using Telerik.Windows;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System;
using System.Timers;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Windows.Input;
using MdXaml;

public partial class AlbumDetailsUserControl : HelpBaseUserControl, ISelectFile, IActiveView, IStatusbar, IContentUnloader, IEventAwareControl
{
    /// <summary>
    /// Debounces size changes: InnerBorder_OnSizeChanged restarts it, so it ticks 500 ms after the
    /// last change, stops itself and re-renders only when the size really differs.
    /// </summary>
    private readonly DispatcherTimer _timer;
    /// <summary>
    /// Remembered across album loads so SetAlbumDetailDetails can reopen the same tab for the next
    /// album.
    /// </summary>
    private ActiveTab _activeTab = ActiveTab.Tracks;
    /// <summary>
    /// Every tab handler sets this, including the Tracks handler that SetAlbumDetailDetails
    /// invokes, so it stays false only until the first album has been shown.
    /// </summary>
    private bool _tabEverChosen;

    private IAlbumViewBusiness AlbumViewBusiness { get; }

    private IEventAggregator EventAggregator { get; }

    private IImLog Log { get; }

    private IHeliumArtistCache ArtistCache { get; }

    private IHeliumTracksCache TracksCache { get; }

    private IHeliumAlbumArtistMapperCache AlbumArtistMapperCache { get; }

    /// <summary>
    /// Embedded into TracklistContentPresenter on Page_Loaded; most selection, column and quick tag
    /// members of this control forward to it.
    /// </summary>
    private readonly TracksPageUserControl _tracksPage = new("MusicExplorerPage");

    /// <summary>
    /// When true, OnAlbumSelected ignores album events and Page_Loaded neither sets the active view
    /// type nor publishes ViewChangedEvent.
    /// </summary>
    public bool IsEmbedded { get; set; }

    /// <summary>
    /// Size the background was last rendered for; AlbumSelected resets it to 0,0 so the next
    /// debounced tick sees any real size as a change.
    /// </summary>
    private Point _oldSize = new(0, 0);
    /// <summary>
    /// Holds the loaded album and its tracks and is the DataContext; _albumVm below only supplies
    /// the picture menu's commands.
    /// </summary>
    private readonly AlbumDetailsVm _vm;
    private readonly AlbumViewModel _albumVm = new();
    private bool _isFirstStart = true;

    /// <summary>
    /// Per-album background options, replaced in AlbumSelected and OnBackgroundOptionsUpdated;
    /// PictureOptions of None selects the header-image mode.
    /// </summary>
    private BackgroundPictureOptions _options = new() { PictureOptions = 0 };

    /// <summary>
    /// Services come from ServiceLocator; the constructor wires view model callbacks, tab handlers,
    /// the resize timer and the embedded track page, but does not subscribe to app events.
    /// </summary>
    public AlbumDetailsUserControl()
    {
        InitializeComponent();

        AlbumViewBusiness = ServiceLocator.Instance.AlbumViewBusiness;
        EventAggregator = ServiceLocator.Instance.EventAggregator;
        Log = ServiceLocator.Instance.Log;
        ArtistCache = ServiceLocator.Instance.ArtistCache;
        TracksCache = ServiceLocator.Instance.TracksCache;
        AlbumArtistMapperCache = ServiceLocator.Instance.AlbumArtistMapperCache;

        _vm = new AlbumDetailsVm(
            this,
            ServiceLocator.Instance.BassPlayer,
            ServiceLocator.Instance.TrackViewBusiness,
            ServiceLocator.Instance.ArtistViewBusiness,
            AlbumViewBusiness,
            ServiceLocator.Instance.LabelViewBusiness,
            ServiceLocator.Instance.PlayQueueBusiness,
            EventAggregator);

        // Full-background mode clears the header brush before drawing into InnerBorder, so the two
        // modes never show together; PictureUpdated invokes this callback too.
        _vm.UpdateBackgroundPictureAction += () =>
        {
            if (_options.PictureOptions != BackgroundPictureModes.None)
            {
                SummaryGrid.Background = null;
                RenderBackground();
            }
            else
            {
                ApplyTopBackground();
            }
        };

        _vm.UpdateItemSourceAction += () =>
        {
        };

        _vm.UpdateImageAction += () =>
        {
            // The null-conditional passes null to Refresh while no album is loaded.
            AlbumImageUserControl.Refresh(_vm.Album?.AlbumImage);
        };

        // Reads the review from the business layer on each call and dereferences _vm.Album
        // unchecked, so the view model must raise this only while an album is loaded.
        _vm.UpdateAlbumReviewAction += () => ReviewMarkdown.Markdown = AlbumViewBusiness.GetAlbumReview(_vm.Album.AlbumId);

        // The picture menu runs the album view's commands on the loaded album (AlbumId is set when an album loads).
        _albumVm.BindInterfaces(null, this);
        AlbumImageUserControl.EnqueueNextCommand = _albumVm.EnqueueNextCommand;
        AlbumImageUserControl.EnqueueLastCommand = _albumVm.EnqueueLastCommand;
        AlbumImageUserControl.AteCommand = _albumVm.AteCommand;
        AlbumImageUserControl.ChangePictureCommand = _albumVm.ChangePictureCommand;
        AlbumImageUserControl.ViewOriginalCommand = _albumVm.ViewOriginalCommand;
        AlbumImageUserControl.DeleteCommand = _albumVm.DeleteCommand;
        AlbumImageUserControl.AddToPlaylistCommand = _albumVm.AddToPlaylistCommand;
        AlbumImageUserControl.DownloadPictureCommand = _albumVm.DownloadAlbumPictureCommand;
        AlbumImageUserControl.BrowseFolderInMeCommand = _albumVm.BrowseFolderInMeCommand;
        AlbumImageUserControl.ClearPictureCommand = _albumVm.ClearPictureCommand;
        AlbumImageUserControl.RenameCommand = _albumVm.RenameAlbumCommand;
        AlbumImageUserControl.SaveAlbumPictureToTagsCommand = _albumVm.SaveAlbumPictureToTagsCommand;
        AlbumImageUserControl.NewCollectionCommand = _albumVm.NewCollectionCommand;
        AlbumImageUserControl.EditReviewCommand = _albumVm.EditReviewCommand;
        AlbumImageUserControl.LoadPictureFromTagsCommand = _albumVm.LoadAlbumPictureFromTagsCommand;
        AlbumImageUserControl.ExecScriptCommand = _albumVm.ExecScriptCommand;
        AlbumImageUserControl.EnableContextMenu();

        // The three tab handlers share one pattern: record the tab, select only their own button
        // and make only their own grid visible, so exactly one body grid shows.
        TracksButton.OnSelected += (_, __) =>
        {
            _activeTab = ActiveTab.Tracks;
            _tabEverChosen = true;
            TracksButton.IsSelected = true;
            AlbumReviewButton.IsSelected = false;
            AlbumInsightButton.IsSelected = false;
            TracksGrid.Visibility = Visibility.Visible;
            AlbumReviewGrid.Visibility = Visibility.Collapsed;
            AlbumInsightGrid.Visibility = Visibility.Collapsed;
        };

        AlbumReviewButton.OnSelected += (_, __) =>
        {
            _activeTab = ActiveTab.AlbumReview;
            _tabEverChosen = true;
            TracksButton.IsSelected = false;
            AlbumReviewButton.IsSelected = true;
            AlbumInsightButton.IsSelected = false;
            TracksGrid.Visibility = Visibility.Collapsed;
            AlbumReviewGrid.Visibility = Visibility.Visible;
            AlbumInsightGrid.Visibility = Visibility.Collapsed;
        };

        // Insight data is loaded on each selection, including when SetAlbumDetailDetails reopens
        // this tab for a newly loaded album; the grid is shown before the load is awaited.
        AlbumInsightButton.OnSelected += async (_, __) =>
        {
            _activeTab = ActiveTab.Insight;
            _tabEverChosen = true;
            TracksButton.IsSelected = false;
            AlbumReviewButton.IsSelected = false;
            AlbumInsightButton.IsSelected = true;
            TracksGrid.Visibility = Visibility.Collapsed;
            AlbumReviewGrid.Visibility = Visibility.Collapsed;
            AlbumInsightGrid.Visibility = Visibility.Visible;
            await _vm.LoadAlbumInsightAsync();
        };

        _timer = new() { Interval = TimeSpan.FromMilliseconds(500) };
        _timer.Tick += (_, __) =>
        {
            _timer.Stop();

            // Size is read at tick time, after resizing has settled, not from the size-changed
            // event.
            var newSize = new Point(InnerBorder.ActualWidth, InnerBorder.ActualHeight);

            if (!_oldSize.Equals(newSize))
            {
                _oldSize.X = newSize.X;
                _oldSize.Y = newSize.Y;
                RenderBackground();
            }
        };

        _vm.RebindAction += RebindHard;

        DataContext = _vm;

        // Configures the track page for album use before it is shown; Page_Loaded calls
        // SetAlbumDetailsMode again when it attaches the page.
        _tracksPage.TracksControl.SetTag("AlbumDetails");
        _tracksPage.NoViewChangeEvent = true;
        _tracksPage.SetAlbumDetailsMode();
        _tracksPage.FilterControl.Visibility = Visibility.Collapsed;
        _tracksPage.SubscribeToEvents();
        // The header's links browse through the embedded track list's commands; the series link has none.
        AlbumArtistLinkControl.BrowseArtistCommand = _tracksPage.InsightsVm.BrowseArtistCommand;
        GenresLinkControl.BrowseGenreCommand = _tracksPage.InsightsVm.BrowseGenreCommand;
        ReleaseTypeLink.Command = _tracksPage.InsightsVm.BrowseReleaseTypeCommand;
        YearLink.Command = _tracksPage.InsightsVm.BrowseYearCommand;

        BindShortCuts();
    }

    /// <summary>
    /// Async handlers use SubscribeAsync; OnFileUpdated, OnFilesRenamed, OnAlbumNameChanged and
    /// OnAlbumSelected all end in a full reload through AlbumSelected.
    /// </summary>
    public void SubscribeToEvents()
    {
        EventAggregator.SubscribeAsync<AlbumSelectedEvent>(OnAlbumSelected);
        EventAggregator.Subscribe<BpmUpdatedEvent>(OnBpmUpdated);
        EventAggregator.SubscribeAsync<RatingChangedEvent>(OnRatingChanged);
        EventAggregator.Subscribe<BackgroundOptionsUpdatedEvent>(OnBackgroundOptionsUpdated);
        EventAggregator.Subscribe<PlaycounterUpdatedEvent>(OnPlaycounterUpdated);
        EventAggregator.Subscribe<AlbumPictureChangedEvent>(OnAlbumPictureChanged);
        EventAggregator.Subscribe<AlbumPictureClearedEvent>(OnAlbumPictureCleared);
        EventAggregator.Subscribe<AlbumTracksRatedEvent>(OnAlbumTracksRated);
        EventAggregator.SubscribeAsync<FileUpdatedEvent>(OnFileUpdated);
        EventAggregator.Subscribe<AlbumCollectionChangedEvent>(OnAlbumCollectionChanged);
        EventAggregator.Subscribe<AlbumCollectionChangedUpdatedIdOnlyEvent>(OnAlbumCollectionChangedUpdatedIdOnly);
        EventAggregator.Subscribe<AlbumCollectionsChangedEvent>(OnAlbumCollectionsChanged);
        EventAggregator.SubscribeAsync<FilesRenamedEvent>(OnFilesRenamed);
        EventAggregator.SubscribeAsync<AlbumNameChangedEvent>(OnAlbumNameChanged);
        EventAggregator.Subscribe<TracksRemovedEvent>(OnTracksRemoved);
        EventAggregator.Subscribe<QuickTagEditorChangedEvent>(OnQuickTagEditorChanged);
        EventAggregator.Subscribe<QuickTagEditorResizedEvent>(OnQuickTagEditorResized);
        EventAggregator.Subscribe<QuickTagEditorTemplateChangedEvent>(OnQuickTagEditorTemplateChanged);
        EventAggregator.Subscribe<UpdateNowPlayingEvent>(OnUpdateNowPlaying);
    }

    private void BindShortCuts()
    {
        // Existing bindings are cleared first, so binding again does not leave duplicate
        // shortcuts.
        InputBindings.Clear();

        _vm.BindShortcuts(this);
    }

    public void ForceUpdateAlbum()
    {
        AlbumImageUserControl.ForceUpdateOverlay();
    }

    /// <summary>
    /// Rebinds only the track page; Rebind below also refreshes genres and can scroll to the
    /// selection.
    /// </summary>
    public void RebindHard()
    {
        _tracksPage.Rebind(true, true);
    }

    public void PictureUpdated()
    {
        _vm.UpdateBackgroundPictureAction.Invoke();
    }

    /// <summary>
    /// The helper builds a brush from the album's picture path, image, target border and options;
    /// HasBackgroundImage then records whether it produced one.
    /// </summary>
    private void RenderBackground()
    {
        if (_vm?.Album is null)
        {
            return;
        }

        var bgBrush = Helium.App.Classes.BackgroundVisualHelper.GetBackgroundBrush(
            _vm.Album.AlbumPicturePath,
            _vm.Album.AlbumImage,
            InnerBorder,
            _options);

        InnerBorder.Background = bgBrush;
        _vm.HasBackgroundImage = bgBrush is not null;
    }

    /// <summary>
    /// Reverses CreateBackground's track list setup and effects: default row selector, solid
    /// palette background, no InnerBorder brush, no drop shadows, and adaptive styles for the
    /// header texts.
    /// </summary>
    private void RestoreBackground()
    {
        var trackSelector = FindResource("TrackBackgroundSelector") as StyleSelector;
        _tracksPage.TracksControl.SetRowStyleSelector(trackSelector);

        _tracksPage.TracksControl.SetBackground(
            new SolidColorBrush(Telerik.Windows.Controls.VisualStudio2013Palette.Palette.MainColor));

        InnerBorder.Background = null;

        if (_vm is not null)
        {
            _vm.HasBackgroundImage = false;
        }

        LabelLinkUserControl.Effect = null;
        RatingImage.Effect = null;
        FavButton.Effect = null;
        AlbumImageUserControl.Effect = null;
        TracksButton.Effect = null;
        OptContainer.Effect = null;
        ToggleHeaderButton.Effect = null;
        OptContainerEx.Effect = null;
        ToggleHeaderButtonExp.Effect = null;

        AggregatedAlbumTb.Style = StyleHelper.AdaptiveMainHeaderStyle;
        VaTb.Style = StyleHelper.AdaptiveTextStyleDim;
        ReleaseTypeLink.Style = StyleHelper.AdaptiveLinkStyleDim;
        ReleaseTypeTextBlock.Style = StyleHelper.AdaptiveTextStyleDim;
        YearLink.Style = StyleHelper.AdaptiveLinkStyleDim;
        YearTb.Style = StyleHelper.AdaptiveTextStyleDim;
    }

    /// <summary>
    /// Makes the view and track page surfaces transparent so the brush RenderBackground puts on
    /// InnerBorder shows through, picks the row selector for the current theme, and gives the same
    /// elements RestoreBackground clears a drop shadow, with a separate effect for the album image.
    /// </summary>
    private void CreateBackground()
    {
        Root.Background = new SolidColorBrush(Colors.Transparent);
        _tracksPage.Root.Background = new SolidColorBrush(Colors.Transparent);
        _tracksPage.InnerGrid.Background = new SolidColorBrush(Colors.Transparent);
        _tracksPage.TracksGrid.Background = new SolidColorBrush(Colors.Transparent);

        StyleSelector trackSelector = FindResource("TrackBackgroundSelectorBgDark") as StyleSelector;
        if (HeliumGlobal.Instance.UseLightTheme)
        {
            trackSelector = FindResource("TrackBackgroundSelectorBgLight") as StyleSelector;
        }

        _tracksPage.TracksControl.SetRowStyleSelector(trackSelector);
        _tracksPage.TracksControl.SetBackground(
            new SolidColorBrush(Color.FromArgb(2, 30, 30, 30)));

        var dropEffect = BackgroundVisualHelper.GetDropEffectTextualElements;
        var dropEffect2 = BackgroundVisualHelper.GetDropEffectImageElements;

        LabelLinkUserControl.Effect = dropEffect;
        RatingImage.Effect = dropEffect;
        FavButton.Effect = dropEffect;
        AlbumImageUserControl.Effect = dropEffect2;
        TracksButton.Effect = dropEffect;
        OptContainer.Effect = dropEffect;
        ToggleHeaderButton.Effect = dropEffect;
        OptContainerEx.Effect = dropEffect;
        ToggleHeaderButtonExp.Effect = dropEffect;
    }

    /// <summary>
    /// Restores the plain look first; the header image is built only when the album has an image
    /// and the global top-image setting is on, and any failure is logged as a warning.
    /// </summary>
    private void ApplyTopBackground()
    {
        if (_vm.Album is null)
        {
            return;
        }

        try
        {
            RestoreBackground();

            if (string.IsNullOrEmpty(_vm.Album.AlbumImage))
            {
                SummaryGrid.Background = null;
                return;
            }

            if (HeliumGlobal.Instance.ShowTopImageOnDetailPages)
            {
                var visualBrush = BackgroundVisualHelper.GenerateTopHeader(_vm.Album.AlbumImage, SummaryGrid);
                SummaryGrid.Background = visualBrush;
            }
        }
        catch (Exception e)
        {
            Log.Warning($"Could not apply background: {e.Message}");
        }
    }

    /// <summary>
    /// One-shot 100 ms System.Timers.Timer whose Elapsed runs on a pool thread, so the work is
    /// marshalled to the UI thread, where the timer stops and disposes itself.
    /// </summary>
    private void SetupPostExecution()
    {
        var postExecTimer = new System.Timers.Timer(100.0);
        postExecTimer.Elapsed += (_, _) =>
        {
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                postExecTimer.Stop();
                postExecTimer.Dispose();

                // The global no-grouping setting wins; otherwise an album with 2 or more CDs is
                // grouped by CD with all groups expanded, and a single-CD album stays flat.
                if (HeliumGlobal.Instance.NoGroupingInAlbumDetails)
                {
                    _tracksPage.RemoveGrouping();
                    return;
                }

                if (_vm.NumberOfCds > 1)
                {
                    _tracksPage.RemoveGrouping();
                    _tracksPage.GroupByCd();
                    _tracksPage.TracksControl.ExpandAllGroups();
                }
                else
                {
                    _tracksPage.RemoveGrouping();
                }
            });
        };
        postExecTimer.Start();
    }

    /// <summary>
    /// Runs on the UI thread after AlbumSelected has loaded the album and read _options; it fills
    /// the header, gives the track page its items, restores the tab, shows Root again, rebinds,
    /// picks the background mode, refreshes the image and schedules grouping.
    /// </summary>
    private void SetAlbumDetailDetails(List<HeliumArtistDetailItem> artdet)
    {
        AlbumArtistLinkControl.Artists = artdet;
        GenresLinkControl.Genres = _vm.GenresForAlbum;
        ReleaseTypeTextBlock.Text = Helium.App.Models.Helpers.TalrofenHelpers.ReleaseTypeToString(
            (ZalreLia.Abstractions.Types.ReleaseTypes)_vm.Album.ReleaseType);
        // RatingFilename may be relative or absolute, hence UriKind.RelativeOrAbsolute.
        RatingImage.Source = new BitmapImage(new Uri(_vm.Album.RatingFilename, UriKind.RelativeOrAbsolute));
        _tracksPage.UpdateItemSource(_vm.Tracks);

        // Example: the user was on the review and the next album has no review, so the default
        // branch opens Tracks; Insight reopens without any condition once a tab has been chosen.
        switch (_activeTab)
        {
            case ActiveTab.AlbumReview when _tabEverChosen && (_vm.Album?.HasReview ?? false):
                AlbumReviewButton.OnSelected?.Invoke(this, EventArgs.Empty);
                break;

            case ActiveTab.Insight when _tabEverChosen:
                AlbumInsightButton.OnSelected?.Invoke(this, EventArgs.Empty);
                break;

            default:
                TracksButton.IsSelected = true;
                TracksButton.OnSelected?.Invoke(this, EventArgs.Empty);
                break;
        }

        // Root was collapsed in AlbumSelected and is shown again only after its content is filled.
        Root.Visibility = Visibility.Visible;

        Rebind(false);

        GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);

        // Full-background mode makes the surfaces transparent before rendering, so the picture is
        // not hidden behind opaque panels.
        if (_options.PictureOptions != BackgroundPictureModes.None)
        {
            SummaryGrid.Background = null;
            CreateBackground();
            RenderBackground();
        }
        else
        {
            ApplyTopBackground();
        }

        UpdateAlbumImage();

        SetupPostExecution();
    }

    /// <summary>
    /// Builds the header's artist links from the album-to-artists map, skipping ids the artist
    /// cache lacks, then pairs commands by position. Example: ids [5, 9, 12] with 9 missing give
    /// [5, 12]; commands [a, b, c] give 5→a and 12→b, and c goes unused. Returns an empty list when
    /// a cache is null or the album is unmapped. Requires _vm.Album to be set.
    /// </summary>
    private List<HeliumArtistDetailItem> MapDetailItemsAndCommands()
    {
        var list = new List<HeliumArtistDetailItem>();

        if (AlbumArtistMapperCache is null || ArtistCache is null)
        {
            return [];
        }

        if (AlbumArtistMapperCache.AlbumArtistMapper.TryGetValue(_vm.Album.AlbumId, out var val))
        {
            foreach (var artistId in val)
            {
                var artist = ArtistCache.GetById(artistId);
                if (artist is not null)
                {
                    list.Add(
                        new HeliumArtistDetailItem()
                        {
                            ArtistId = artistId, Name = artist.ArtistName
                        });
                }
            }

            if (AlbumArtistMapperCache.CommandsDictionary.TryGetValue(_vm.Album.AlbumId, out var commands))
            {
                var tempList = commands.ToList();
                for (var i = 0; i < list.Count; i++)
                {
                    if (i < tempList.Count)
                    {
                        list[i].Function = tempList[i];
                    }
                }
            }
        }

        return list;
    }

    /// <summary>
    /// Disables the picture, options, favourite button and track page editing, and hides the
    /// options container.
    /// </summary>
    public void SetReadOnlyMode()
    {
        AlbumImageUserControl.IsEnabled = false;
        OptContainerEx.IsEnabled = false;
        OptContainer.IsEnabled = false;
        FavButton.IsEnabled = false;
        OptContainer.Visibility = Visibility.Collapsed;
        _tracksPage.SetReadOnlyMode();
    }

    /// <summary>
    /// Displays an album in the album details view of the UI library.
    /// </summary>
    /// <param name="albumId">The id of the album being displayed.</param>
    public async Task AlbumSelected(int albumId)
    {
        // Columns that are flagged as needing their initial load are loaded before the new album's
        // tracks arrive.
        if (_tracksPage.TracksControl.InitLoadedColumns)
        {
            _tracksPage.InvokeLoadColumns();
        }

        // Marks the transition; it is cleared below when the album is missing, and otherwise in
        // Page_Loaded.
        GeneralAppHelpers.TransitioningToView = ViewTypes.AlbumDetails;
        _oldSize.X = 0;
        _oldSize.Y = 0;

        // Hides the view while it loads, so the previous album's contents do not show.
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            Root.Visibility = Visibility.Collapsed;
        });

        var album = (await AlbumViewBusiness.GetSpecificAlbum(albumId)).FirstOrDefault();

        // A missing album sends the user back only when this view or track insights is the active
        // one.
        if (album is null)
        {
            if (GlobalViewStates.ActiveViewType == ViewTypes.AlbumDetails ||
                GlobalViewStates.ActiveViewType == ViewTypes.TrackInsights)
            {
                GeneralAppHelpers.GetMainWindow.GoBackOrDefault();
            }

            GeneralAppHelpers.TransitioningToView = ViewTypes.None;

            return;
        }

        _vm.Album = album;
        // The picture control's menu commands act on this id.
        AlbumImageUserControl.AlbumId = album.AlbumId;

        await _vm.RefreshAsync(album);

        // KeepSelection stays true across the detail update and goes back to false at the end.
        _vm.KeepSelection = true;
        HeliumGlobal.Instance.LastAlbumId = _vm.Album.AlbumId;
        // Options must be read before SetAlbumDetailDetails, which picks the background mode from
        // them.
        _options = AlbumViewBusiness.GetBackgroundPictureOptions(_vm.Album.AlbumId);

        try
        {
            // The mapping runs on the calling thread; only the control updates are marshalled to
            // the UI thread.
            var artistDetailItems = MapDetailItemsAndCommands();
            GeneralAppHelpers.InvokeOnUiThread(() => { SetAlbumDetailDetails(artistDetailItems); });
        }
        catch (Exception e)
        {
            Log.Warning(
                $"Unable to update album details: {e.Message}" + $"\nStack:{e.StackTrace}");
        }

        _vm.KeepSelection = false;
    }

    private void UpdateAlbumImage()
    {
        if (_vm.Album is not null)
        {
            AlbumImageUserControl.Refresh(_vm.Album.AlbumImage);
        }
    }

    /// <summary>
    /// Publishes an event rather than calling AlbumSelected directly, so the reload goes through
    /// OnAlbumSelected (ignored when embedded) and its follow-up rebind; the publish is not
    /// awaited.
    /// </summary>
    public void Refresh()
    {
        if (_vm.Album is not null)
        {
            EventAggregator.PublishAsync(new AlbumSelectedEvent()
            {
                AlbumId = _vm.Album.AlbumId,
            });
        }
    }

    /// <summary>
    /// Always runs on the UI thread; with keepScrollOffset the selected row, if any, is scrolled
    /// back into view after the rebind.
    /// </summary>
    public void Rebind(bool keepScrollOffset = false)
    {
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            GenresLinkControl.Genres = _vm.GenresForAlbum;

            _tracksPage.Rebind(true, true);

            if (keepScrollOffset)
            {
                if (_tracksPage.TracksControl.SelectedItem != null)
                {
                    _tracksPage.TracksControl.ScrollIntoSelectedItem();
                }
            }
        });
    }

    private void Page_Loaded(object sender, RoutedEventArgs e)
    {
        // The track page is attached on each load, because it is not part of the XAML tree until
        // then.
        TracklistContentPresenter.Content = _tracksPage;
        _tracksPage.SetAlbumDetailsMode();
        _tracksPage.InvokeLoadColumns();

        if (!IsEmbedded)
        {
            GlobalViewStates.ActiveViewType = ViewTypes.AlbumDetails;
            EventAggregator.Publish(new ViewChangedEvent());
        }

        // Only on the first load, a 250 ms timer applies CD grouping with the same rules as
        // SetupPostExecution, except that it ignores the global no-grouping setting.
        if (_isFirstStart)
        {
            _isFirstStart = false;
            var timer = new System.Timers.Timer(250);
            timer.Elapsed += (_, _) =>
            {
                GeneralAppHelpers.InvokeOnUiThread(() =>
                {
                    timer.Stop();

                    if (_vm.NumberOfCds > 1)
                    {
                        _tracksPage.RemoveGrouping();
                        _tracksPage.GroupByCd();
                        _tracksPage.TracksControl.ExpandAllGroups();
                    }
                    else
                    {
                        _tracksPage.RemoveGrouping();
                    }
                });
            };
            timer.Start();
        }

        GeneralAppHelpers.TransitioningToView = ViewTypes.None;
    }

    public string SelectFile(string defaultPath)
    {
        return SelectPictureFileHelper.SelectFile(defaultPath);
    }

    public string SelectedFile => _tracksPage.SelectedFile;

    public async Task<IMFileList> SelectedFilesAsync() => await _tracksPage.SelectedFilesAsync();

    public async Task<int> SelectedFilesCountAsync() => await _tracksPage.SelectedFilesCountAsync();

    public void SyncSongPositionBar()
    {
    }

    /// <summary>
    /// Always reports that the view has files, whatever the track list holds.
    /// </summary>
    public async Task<bool> ViewHasFilesAsync()
    {
        await Task.CompletedTask;
        return true;
    }

    public async Task SelectAllFilesIfNoneSelectedAsync()
    {
        await _tracksPage.SelectAllFilesIfNoneSelectedAsync();
    }

    public void ToggleMultiselect()
    {
    }

    public IEnumerable<INeonTrack> SelectedNeonTracks => _tracksPage.SelectedNeonTracks;

    /// <summary>
    /// One-element sequence of the current album, which is null before any album loads.
    /// </summary>
    public IEnumerable<INeonAlbum> SelectedNeonAlbums => new[] { _vm.Album };

    public IEnumerable<INeonArtist> SelectedNeonArtists => [];

    public INeonAlbum SelectedAlbum => _vm.Album;

    public RelayCommand ActiveExecScriptCommand => _tracksPage.ActiveExecScriptCommand;

    public RelayCommand ActiveSetReleaseTypeCommand { get; }

    public IMFileList AllFilesInView => _tracksPage.AllFilesInView;

    public void InvokeSelectColumns()
    {
        _tracksPage.InvokeSelectColumns();
    }

    public async Task<IEnumerable<HeliumAlbum>> SelectedAlbumsAsync()
    {
        return await Task.FromResult(new List<HeliumAlbum> { _vm.Album });
    }

    /// <summary>
    /// Scans the whole tracks cache for this album's tracks and looks up each artist id once.
    /// Example: tracks with artists [1, 2] and [2, 3] look up 1, 2 and 3. An id is recorded before
    /// lookup, so an id missing from the cache is not tried again. ArtistIdSearch is assigned on
    /// the object GetById returned before it is added. Requires a loaded album.
    /// </summary>
    public async Task<IEnumerable<HeliumArtist>> SelectedArtistsAsync()
    {
        var tracks = TracksCache.Data.Values.Where(x => x.AlbumId == _vm.Album.AlbumId);

        var result = new List<HeliumArtist>();
        var addedIds = new List<int>();

        foreach (var track in tracks)
        {
            if (track.Artists is null)
            {
                continue;
            }

            foreach (var item in track.Artists)
            {
                if (addedIds.Contains(item.ArtistId))
                {
                    continue;
                }

                addedIds.Add(item.ArtistId);

                var artist = ArtistCache.GetById(item.ArtistId);
                if (artist is not null)
                {
                    var discogsId = await GeneralAppHelpers.GetDiscogsArtistId(artist.ArtistId);
                    artist.ArtistIdSearch = discogsId;
                    result.Add(artist);
                }
            }
        }

        return result;
    }

    private void InnerBorder_OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Gated by the global background mode, not the per-album _options. Example: resizing every
        // 100 ms for one second produces a single render 500 ms after the last change.
        if (HeliumGlobal.Instance.BackgroundPictureMode != BackgroundPictureModes.None)
        {
            _timer.Stop();
            _timer.Start();
        }
    }

    public string StatusbarText => _tracksPage.GenericStatusbarText;

    public void ToggleQuickTagEditor(bool change = true)
    {
        _tracksPage.ToggleQuickTagEditor(change);
    }

    public void SetFocusToListView()
    {
        ServiceLocator.Instance.Log.Info(nameof(AlbumDetailsUserControl) + ": SetFocusToListView");
        _tracksPage.SetFocusToListView();
    }

    public void SetOwnerHasFocus(bool value)
    {
        _tracksPage.OwnerHasFocus = value;
    }

    public void UnloadContent()
    {
        // Only the view model's track collection is cleared; the album and background stay as they
        // are.
        _vm.Tracks.Clear();
    }

    public string SelectedFolder => string.Empty;

    private void CogImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        var grid = sender as Grid;
        InternalInvokeOptionsMenu(CogMenu, grid);
    }

    /// <summary>
    /// Opens the given menu anchored to the clicked grid; the regular and the expanded header cogs
    /// share this.
    /// </summary>
    private static void InternalInvokeOptionsMenu(Telerik.Windows.Controls.RadContextMenu ctxMenu, Grid grid)
    {
        ctxMenu.PlacementTarget = grid;
        ctxMenu.IsOpen = true;
    }

    private void SelectColumns_Click(object sender, RadRoutedEventArgs e)
    {
        _tracksPage.InvokeSelectColumns();
    }

    private void AutoSizeColumns_Click(object sender, RadRoutedEventArgs e)
    {
        _tracksPage.AutoSizeColumns();
    }

    private void ToggleEditMode_Click(object sender, RadRoutedEventArgs e)
    {
        _tracksPage.ToggleEditMode();
    }

    /// <summary>
    /// The heart stores the album's favourite as the other album hearts do; the album is the cached one, so its
    /// IsFavourite (and this button) follow.
    /// </summary>
    private void FavButton_OnClick(object sender, RoutedEventArgs e)
    {
        // Nothing is stored while party mode stays locked; UnlockPartymode returning false stops
        // the change.
        if (_vm.Album is null || !GeneralAppHelpers.UnlockPartymode())
        {
            return;
        }

        // The click has already toggled IsChecked; an indeterminate null counts as not favourite.
        var isFavourite = FavButton.IsChecked == true;
        AlbumViewBusiness.SetAlbumFavourite(_vm.Album.AlbumId, isFavourite);
        EventAggregator.PublishAsync(new AlbumFavouriteChangedSoftEvent
        {
            AlbumId = _vm.Album.AlbumId,
            IsFavourite = isFavourite
        });
    }

    private async void EditBioButton_OnClick(object sender, RoutedEventArgs e)
    {
        if (_vm.Album is null) return;
        // The review text is replaced only when the edit window reports success, so a cancelled
        // edit keeps the shown text.
        var (review, success) = await NewEditAlbumReviewWindow.EditAlbumReview(_vm.Album.AlbumId);
        if (success) ReviewMarkdown.Markdown = review;
    }

    private void CogImageEx_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        var grid = sender as Grid;
        InternalInvokeOptionsMenu(CogMenuEx, grid);
    }

    public void UndoChanges()
    {
    }

    /// <summary>
    /// Embedded instances ignore the event; after the load, the list is rebound with KeepSelection
    /// set.
    /// </summary>
    private async Task OnAlbumSelected(AlbumSelectedEvent data)
    {
        if (IsEmbedded)
        {
            return;
        }

        await AlbumSelected(data.AlbumId);
        _vm.KeepSelection = true;
        Rebind();
        _vm.KeepSelection = false;
    }

    private void OnBpmUpdated(BpmUpdatedEvent data)
    {
        _tracksPage.UpdateBpmForTrack(data.DetailId);
    }

    private async Task OnRatingChanged(RatingChangedEvent data)
    {
        if (_vm.Album is null)
        {
            return;
        }

        // The album is fetched again so the rating data in _vm.Album is current; if the album is
        // not found, the old one stays but the list is still rebound.
        var album = (await AlbumViewBusiness.GetSpecificAlbum(_vm.Album.AlbumId)).FirstOrDefault();

        if (album is not null)
        {
            _vm.Album = album;
            _vm.UpdateRatingForTrack(data.DetailId);
        }

        _vm.KeepSelection = true;
        Rebind();
        _vm.KeepSelection = false;
    }

    /// <summary>
    /// With an album loaded, this refreshes the release type text, rebinds, re-reads the album's
    /// options and redraws in the matching mode; the track page's options update even with no album
    /// loaded.
    /// </summary>
    private void OnBackgroundOptionsUpdated(BackgroundOptionsUpdatedEvent data)
    {
        if (_vm.Album is not null)
        {
            ReleaseTypeTextBlock.Text = Helium.App.Models.Helpers.TalrofenHelpers.ReleaseTypeToString(
                (ZalreLia.Abstractions.Types.ReleaseTypes)_vm.Album.ReleaseType);

            Rebind();

            if (_vm?.Album != null)
            {
                _options = AlbumViewBusiness.GetBackgroundPictureOptions(_vm.Album.AlbumId);
            }

            if (_options.PictureOptions != BackgroundPictureModes.None)
            {
                CreateBackground();
                RenderBackground();
            }
            else
            {
                ApplyTopBackground();
            }
        }

        _tracksPage.UpdateOptions();
    }

    private void OnPlaycounterUpdated(PlaycounterUpdatedEvent data)
    {
        // Ignores play counts of tracks outside the shown album.
        if (_vm.ContainTrack(data.DetailId))
        {
            _vm.PlayCounterUpdated(data.DetailId, data.Timestamp, data.PlaycounterValue);
            GeneralAppHelpers.InvokeOnUiThread(() => { Rebind(); });
        }
    }

    private void OnAlbumPictureChanged(AlbumPictureChangedEvent data)
    {
        GeneralAppHelpers.InvokeOnUiThread(UpdateAlbumImage);
    }

    private void OnAlbumPictureCleared(AlbumPictureClearedEvent data)
    {
        if (_vm.Album is not null)
        {
            UpdateAlbumImage();
        }
    }

    /// <summary>
    /// Applies the new rating to every loaded track in memory, then refreshes the list and the
    /// album's rating image, but only for the album shown.
    /// </summary>
    private async void OnAlbumTracksRated(AlbumTracksRatedEvent data)
    {
        if (_vm.Album?.AlbumId == data.AlbumId)
        {
            foreach (var track in _vm.Tracks)
            {
                track.Rating = data.NewRating;
            }

            Rebind();

            RatingImage.Source = new BitmapImage(new Uri(_vm.Album.RatingFilename, UriKind.RelativeOrAbsolute));

            _tracksPage.TracksControl.RefreshGridViewItems();
        }
    }

    private async Task OnFileUpdated(FileUpdatedEvent data)
    {
        // The reload runs through the dispatcher and the returned task is awaited.
        await GeneralAppHelpers.CurrentDispatcher.Invoke(async () =>
        {
            if (_vm.Album is not null)
            {
                await AlbumSelected(_vm.Album.AlbumId);
            }
        });
    }

    private void OnAlbumCollectionChanged(AlbumCollectionChangedEvent data)
    {
        AlbumImageUserControl.AssignToolTip();
    }

    private void OnAlbumCollectionChangedUpdatedIdOnly(AlbumCollectionChangedUpdatedIdOnlyEvent data)
    {
        AlbumImageUserControl.AssignToolTip();
    }

    private void OnAlbumCollectionsChanged(AlbumCollectionsChangedEvent data)
    {
        AlbumImageUserControl.AssignToolTip();
    }

    private async Task OnFilesRenamed(FilesRenamedEvent data)
    {
        if (_vm.Album is not null)
        {
            await AlbumSelected(_vm.Album.AlbumId);
        }
    }

    private async Task OnAlbumNameChanged(AlbumNameChangedEvent data)
    {
        if (_vm.Album is not null)
        {
            // An album that can no longer be fetched sends the user back; otherwise the view
            // reloads it.
            var tempAlbum = await AlbumViewBusiness.GetSpecificAlbum(_vm.Album.AlbumId);
            if (tempAlbum is null)
            {
                GeneralAppHelpers.GetMainWindow.GoBackOrDefault();
            }
            else
            {
                await AlbumSelected(_vm.Album.AlbumId);
            }
        }
    }

    private void OnTracksRemoved(TracksRemovedEvent data)
    {
        Rebind();
    }

    private void OnQuickTagEditorChanged(QuickTagEditorChangedEvent data)
    {
        // When album details is not the active view, the editor is toggled with change set to
        // false.
        if (GlobalViewStates.ActiveViewType != ViewTypes.AlbumDetails)
        {
            ToggleQuickTagEditor(false);
        }
    }

    private void OnQuickTagEditorResized(QuickTagEditorResizedEvent data)
    {
        // Applies the shared MyComputerQtWidth to this track page's quick tag column unless the My
        // Computer view is active.
        if (GlobalViewStates.ActiveViewType != ViewTypes.MyComputerView)
        {
            _tracksPage.QtColumnDef.Width = new GridLength(HeliumGlobal.Instance.MyComputerQtWidth);
        }
    }

    private void OnQuickTagEditorTemplateChanged(QuickTagEditorTemplateChangedEvent data)
    {
        _tracksPage.QuickTagUserControl.Populate();
    }

    private void OnUpdateNowPlaying(UpdateNowPlayingEvent data)
    {
        _tracksPage.TracksControl.RefreshGridViewItems();
    }

    /// <summary>
    /// Body tabs; the value is kept in _activeTab between album loads.
    /// </summary>
    private enum ActiveTab
    {
        Tracks,
        AlbumReview,
        Insight,
    }
}
