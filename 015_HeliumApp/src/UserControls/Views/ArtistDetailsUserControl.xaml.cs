/*
 * Hosts the artist details page: a header with the artist picture and background, plus five tabs
 * (discography, appearances, all tracks, insights, relations diagram) switched by buttons, with
 * one tab grid visible at a time. The constructor gathers services from the service locator,
 * creates the view model and wires its callback actions, the context menus, drag handlers and a
 * resize timer. SubscribeToEvents must also be called, because it is the only place the event
 * handlers are registered. ArtistSelected is the main entry point: it loads the artist, rebinds
 * the album lists and the embedded tracks page, refreshes the view model, restores the previous
 * tab when it still has data, and applies the background. Download actions fetch artist info
 * through plugins or scripts, store it and publish ArtistUpdatedEvent, which OnArtistUpdated
 * handles by reloading the page.
 */
namespace Helium.App.UserControls.Views;

using Abstractions.Types;
using Classes;
using Classes.ActiveFeatures;
using ContextMenuDesigner;
using Dal.Interfaces;
using Dialogs;
using EmbeddedArtistEdit;
using Features.ContextMenuDesigner;
using Features.TagDownloader;
using Helpers;
using Infrastructure.Bootstrapper;
using Infrastructure.Events;
using Infrastructure.Interfaces;
using Insights;
using Models;
using Models.Helpers;
using Models.Types;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Business;
using Business.Interfaces;
using Dal;
using Helium.Downloading;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.DragDrop;
using ViewModels;
using Filter = Models.Helpers.Filter;
using RelayCommand = Infrastructure.Commands.RelayCommand;
using UserControl = System.Windows.Controls.UserControl;
using ViewTypes = Models.Types.ViewTypes;
using Path = System.IO.Path;
using Control = System.Windows.Controls.Control;
using Clipboard = System.Windows.Clipboard;

public partial class ArtistDetailsUserControl : HelpBaseUserControl, ISelectFile, ISelectionPropagator, IActiveView, IActiveVm, IStatusbar, IContentUnloader, IEventAwareControl
{
    /// <summary>
    /// These services are fetched once from ServiceLocator in the constructor and kept for the
    /// control's lifetime.
    /// </summary>
    private IArtistViewBusiness ArtistViewBusiness { get; }
    private IAlbumViewBusiness AlbumViewBusiness { get; }
    private ITrackViewBusiness TrackViewBusiness { get; }
    private Abstractions.Interfaces.IImLog Log { get; }
    private IEventAggregator EventAggregator { get; }
    /// <summary>
    /// When true, Page_Loaded and ArtistSelected leave the global active view type alone and
    /// publish no ViewChangedEvent, and OnArtistSelected ignores ArtistSelectedEvent.
    /// </summary>
    public bool IsEmbedded { get; set; }
    /// <summary>
    /// Debounces resizes: InnerBorder_OnSizeChanged restarts it, and its tick renders the
    /// background once, and only if InnerBorder's size differs from _oldSize.
    /// </summary>
    private readonly DispatcherTimer _timer;
    private readonly ArtistDetailsVm _viewModel;
    /// <summary>
    /// Background settings for the current artist. They start as None, so nothing is rendered until
    /// ArtistSelected or an options event loads this artist's options.
    /// </summary>
    private BackgroundPictureOptions _options = new() { PictureOptions = BackgroundPictureModes.None };
    /// <summary>
    /// The last InnerBorder size the timer rendered for. It starts at 0,0, so the first tick with a
    /// real size always renders.
    /// </summary>
    private Point _oldSize = new Point(0, 0);
    /// <summary>
    /// The embedded track grid for the all-tracks tab. It is created once and placed into
    /// TracksContentPresenter in the constructor.
    /// </summary>
    private readonly TracksPageUserControl _tracksPage = new TracksPageUserControl("ArtistDetailsPage");
    private readonly ITagDownloaderEngine _downloaderEngine;
    /// <summary>
    /// Replaced on every RefreshViewModelAsync call, after the previous source has been cancelled
    /// and disposed.
    /// </summary>
    private CancellationTokenSource _refreshCts = new();

    /// <summary>
    /// Tab identities used to carry the visible tab across artist changes. GetSelectedTab reads
    /// them from the buttons and SelectPreferredTab restores them.
    /// </summary>
    private enum ArtistDetailsTab
    {
        Discography,
        Appearances,
        AllTracks,
        Insights,
        RelationsDiagram
    }

    /// <summary>
    /// Order matters here. The view model is created before the context menus are built, because
    /// RebuildDiscographyContextMenu and RebuildAppearancesContextMenu read its
    /// ContextMenuHandlerCommand.
    /// </summary>
    public ArtistDetailsUserControl()
    {
        InitializeComponent();

        ArtistViewBusiness = ServiceLocator.Instance.ArtistViewBusiness;
        AlbumViewBusiness = ServiceLocator.Instance.AlbumViewBusiness;
        TrackViewBusiness = ServiceLocator.Instance.TrackViewBusiness;
        Log = ServiceLocator.Instance.Log;
        EventAggregator = ServiceLocator.Instance.EventAggregator;
        _downloaderEngine = ServiceLocator.Instance.Resolve<ITagDownloaderEngine>();

        // The control passes itself as both constructor arguments. The view model calls back into
        // the page through the actions assigned below.
        _viewModel = new ArtistDetailsVm(this, this);
        // Renders only when a background mode is set. With None this action does nothing.
        _viewModel.UpdateBackgroundPictureAction += () =>
        {
            if (_options.PictureOptions != BackgroundPictureModes.None)
                RenderBackground();
        };

        // Gives the view model direct references to both album list controls.
        _viewModel.DiscographyControl = DiscographyLb;
        _viewModel.ApperancesControl = AppearancesLb;

        // Type-to-find in either list goes through OnGetAlbumByExpression, which searches the
        // collection for the current view mode.
        DiscographyLb.GetAlbumByExpression += OnGetAlbumByExpression;
        RebuildDiscographyContextMenu();
        DiscographyLb.IsGrouped = true;

        AppearancesLb.GetAlbumByExpression += OnGetAlbumByExpression;
        RebuildAppearancesContextMenu();
        AppearancesLb.IsGrouped = true;

        // Each tab button routes to its Select method. That method clears all buttons and grids
        // through ClearButtons before showing its own.
        DiscographyButton.OnSelected += (_, _) => SelectDiscography();
        ApperancesButton.OnSelected += (_, _) => SelectAppearances();
        AllTracksButton.OnSelected += (_, _) => SelectOtherTracks();
        InsightsButton.OnSelected += (_, _) => SelectInsights();
        RelationsDiagramButton.OnSelected += (_, _) => SelectRelationsDiagram();

        _viewModel.RedrawParentAction += () =>
        {
            DiscographyLb.RefreshItems();
            AppearancesLb.RefreshItems();
        };
        // With a background mode set, the SummaryGrid header brush is cleared before the full
        // background is created and rendered. With None, ApplyTopBackground draws the header
        // instead.
        _viewModel.UpdateImageSourceAction += (filename) =>
        {
            ArtistImageControl.Refresh(filename);
            if (_options.PictureOptions != BackgroundPictureModes.None)
            {
                this.SummaryGrid.Background = null;
                CreateBackground();
                RenderBackground();
            }
            else
            {
                ApplyTopBackground();
            }
        };
        // Picture change and download requests are forwarded to the view model's own commands with
        // a null parameter.
        _viewModel.ChangeSelectedPictureAction += () =>
        {
            _viewModel.ChangeArtistPictureCommand.Execute(null);
        };

        _viewModel.DownloadSelectedPictureAction += () =>
        {
            _viewModel.DownloadArtistPictureCommand.Execute(null);
        };

        // Turns on the picture's context menu and shows the edit and download buttons on this
        // page.
        this.ArtistImageControl.EnableContextMenu();
        this.ArtistEditButton.Visibility = Visibility.Visible;
        this.ArtistDownloadButton.Visibility = Visibility.Visible;

        // Forces a layout pass on the appearances list once it has loaded.
        AppearancesLb.Loaded += (_, _) =>
        {
            AppearancesLb.UpdateLayout();
        };

        // The tracks page is configured before it is placed in the presenter: filter hidden,
        // backing panel and list shown, and NoViewChangeEvent set to true.
        _tracksPage.HideFilter(true);
        _tracksPage.ToggleBackingPanel(true);
        _tracksPage.BackingTrackListControlVisibility(true);
        _tracksPage.NoViewChangeEvent = true;
        TracksContentPresenter.Content = _tracksPage;

        // The tick stops the timer first, so it fires once per burst of resizes. For example, a
        // drag that ends at 800x600 renders once, 500 ms after the last SizeChanged; a later tick
        // that still sees 800x600 in _oldSize renders nothing.
        _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
        _timer.Tick += (_, _) =>
        {
            _timer.Stop();
            var point = new Point(InnerBorder.ActualWidth, InnerBorder.ActualHeight);
            if (this._oldSize.Equals(point)) return;
            _oldSize.X = point.X;
            _oldSize.Y = point.Y;
            RenderBackground();
        };
        // BindShortCuts clears the existing input bindings first, which lets OnOptionsUpdated call
        // it again without stacking bindings.
        BindShortCuts();
        DataContext = _viewModel;

        // Dragging from either album list carries the selected album's tracks, as set up in
        // OnDragInit.
        DragDropManager.AddDragInitializeHandler(DiscographyLb, OnDragInit);
        DragDropManager.AddGiveFeedbackHandler(DiscographyLb, OnGiveFeedback);
        DragDropManager.AddDragInitializeHandler(AppearancesLb, OnDragInit);
        DragDropManager.AddGiveFeedbackHandler(AppearancesLb, OnGiveFeedback);

        ApplyTemplates();
    }

    /// <summary>
    /// Builds the same album menu from the album context-menu file as the discography list. Both
    /// are rebuilt when AlbumViewContextMenuChangedEvent arrives.
    /// </summary>
    private void RebuildAppearancesContextMenu()
    {
        var ctx = ContextMenuBuilder.Build(TalrofenHelpers.AlbumContextMenuFile, _viewModel.ContextMenuHandlerCommand, ContextMenuTypes.AlbumView, AlbumMenuOpeningAction);
        RadContextMenu.SetContextMenu(AppearancesLb.AlbumsListBox, ctx);
    }

    private void RebuildDiscographyContextMenu()
    {
        var ctx = ContextMenuBuilder.Build(TalrofenHelpers.AlbumContextMenuFile, _viewModel.ContextMenuHandlerCommand, ContextMenuTypes.AlbumView, AlbumMenuOpeningAction);
        RadContextMenu.SetContextMenu(DiscographyLb.AlbumsListBox, ctx);
    }
    
    /// <summary>
    /// Runs as the menu opens. It takes the selected album from the list that matches the current
    /// view mode and closes the menu if none is selected. Otherwise it stores the album as
    /// SelectedAlbum, enables the album items and stamps the menu with that album's id for the
    /// handler command.
    /// </summary>
    private void AlbumMenuOpeningAction(RadContextMenu menu)
    {
        var album = _viewModel.ArtistDetailViewMode == ArtistDetailViewMode.Discography ? DiscographyLb.SelectedItem() : AppearancesLb.SelectedItem();
        if (album == null) { menu.IsOpen = false; return; }
        _viewModel.SelectedAlbum = album;
        ContextMenuBuilder.EnableAlbumItems(menu, _viewModel.ContextMenuHandlerCommand, _viewModel.SelectedAlbum.AlbumId, false, false);
        menu.StampAlbumId(_viewModel.SelectedAlbum.AlbumId);
    }

    /// <summary>
    /// Matches album names by case-insensitive prefix in the current culture and returns the first
    /// match or null. For example, "ab" finds "Abbey Road" in the discography collection; any mode
    /// other than Discography searches the appearances collection instead.
    /// </summary>
    private HeliumAlbum? OnGetAlbumByExpression(string expression)
    {
        if (_viewModel.ArtistDetailViewMode == ArtistDetailViewMode.Discography)
        {
            return _viewModel.Albums.FirstOrDefault(x =>
                x.AlbumName.StartsWith(expression, true, CultureInfo.CurrentCulture));
        }

        return _viewModel.Apperances.FirstOrDefault(x =>
            x.AlbumName.StartsWith(expression, true, CultureInfo.CurrentCulture));
    }
    
    /// <summary>
    /// The album argument is not read. SelectedAlbum is taken back from the list for the current
    /// mode, and in any other mode it keeps its current value.
    /// </summary>
    private void OnAlbumSelectedAction(HeliumAlbum album)
    {
        _viewModel.SelectedAlbum = _viewModel.ArtistDetailViewMode switch
        {
            ArtistDetailViewMode.Discography => DiscographyLb.SelectedItem(),
            ArtistDetailViewMode.Appearances => AppearancesLb.SelectedItem(),
            _ => _viewModel.SelectedAlbum
        };
    }

    private void ApplyTemplates()
    {
        DiscographyLb.ApplyTemplates();
        AppearancesLb.ApplyTemplates();
    }

    /// <summary>
    /// Registers every handler below with the event aggregator. Handlers that return Task use
    /// SubscribeAsync; the rest use Subscribe.
    /// </summary>
    public void SubscribeToEvents()
    {
        EventAggregator.SubscribeAsync<ArtistSelectedEvent>(OnArtistSelected);
        EventAggregator.Subscribe<BpmUpdatedEvent>(OnBpmUpdated);
        EventAggregator.SubscribeAsync<RatingChangedEvent>(OnRatingChanged);
        EventAggregator.Subscribe<BackgroundOptionsUpdatedEvent>(OnBackgroundOptionsUpdated);
        EventAggregator.Subscribe<OptionsUpdatedEvent>(OnOptionsUpdated);
        EventAggregator.Subscribe<AlbumPictureChangedEvent>(OnAlbumPictureChanged);
        EventAggregator.Subscribe<AlbumTracksRatedEvent>(OnAlbumTracksRated);
        EventAggregator.SubscribeAsync<AlbumDeletedEvent>(OnAlbumDeleted);
        EventAggregator.SubscribeAsync<AlbumsDeletedEvent>(OnAlbumsDeleted);
        EventAggregator.Subscribe<RedrawAlbumViewEvent>(OnRedrawAlbumView);
        EventAggregator.SubscribeAsync<FilesTaggedEvent>(OnFilesTagged);
        EventAggregator.Subscribe<AlbumCollectionChangedEvent>(OnAlbumCollectionChanged);
        EventAggregator.Subscribe<AlbumCollectionChangedUpdatedIdOnlyEvent>(OnAlbumCollectionChangedUpdatedIdOnly);
        EventAggregator.Subscribe<AlbumCollectionsChangedEvent>(OnAlbumCollectionsChanged);
        EventAggregator.SubscribeAsync<ArtistNameChangedEvent>(OnArtistNameChanged);
        EventAggregator.SubscribeAsync<AlbumNameChangedEvent>(OnAlbumNameChanged);
        EventAggregator.SubscribeAsync<TracksRemovedEvent>(OnTracksRemoved);
        EventAggregator.Subscribe<QuickTagEditorChangedEvent>(OnQuickTagEditorChanged);
        EventAggregator.Subscribe<QuickTagEditorResizedEvent>(OnQuickTagEditorResized);
        EventAggregator.Subscribe<QuickTagEditorTemplateChangedEvent>(OnQuickTagEditorTemplateChanged);
        EventAggregator.SubscribeAsync<ArtistUpdatedEvent>(OnArtistUpdated);
        EventAggregator.Subscribe<ArtistInsightsLoadedEvent>(OnArtistInsightsLoaded);
        EventAggregator.Subscribe<AlbumViewContextMenuChangedEvent>(OnAlbumViewContextMenuChanged);
    }

    /// <summary>
    /// Rebuilds both album menus so they pick up the changed context-menu definition.
    /// </summary>
    private void OnAlbumViewContextMenuChanged(AlbumViewContextMenuChangedEvent obj)
    {
        RebuildAppearancesContextMenu();
        RebuildDiscographyContextMenu();
    }

    /// <summary>
    /// Forwards a hard rebind to the embedded tracks page, passing false.
    /// </summary>
    public void RebindHard()
    {
        _tracksPage.RebindHard(false);
    }

    /// <summary>
    /// Needs an artist. It first resets any full background, then clears the header for an artist
    /// with no image, or sets a header brush from the image when ShowTopImageOnDetailPages is on.
    /// Exceptions are logged as warnings and not rethrown.
    /// </summary>
    private void ApplyTopBackground()
    {
        if (_viewModel.Artist == null) return;
        try
        {
            RestoreBackground();
            if (_viewModel.Artist != null && string.IsNullOrEmpty(_viewModel.Artist.ArtistImage))
            {
                this.SummaryGrid.Background = null;
                return;
            }
            if (HeliumGlobal.Instance.ShowTopImageOnDetailPages && _viewModel.Artist != null)
            {
                var brush = BackgroundVisualHelper.GenerateTopHeader(_viewModel.Artist.ArtistImage, SummaryGrid);
                this.SummaryGrid.Background = brush;
            }
        }
        catch (Exception e)
        {
            Log.Warning($"Error ApplyTopBackground: {e.Message}");
        }
    }

    /// <summary>
    /// Loads the selected album's tracks when a drag starts. With no selected album, or a null
    /// track result, no drag data is set up here.
    /// </summary>
    private void OnDragInit(object? sender, DragInitializeEventArgs e)
    {
        if (_viewModel.SelectedAlbum != null)
        {
            var a = AlbumViewBusiness.GetTracksForAlbum(_viewModel.SelectedAlbum.AlbumId);
            if (a != null)
            {
                GeneralAppHelpers.OnDragInit(e, a.ToList(), _viewModel.SelectedAlbum.AlbumNameWithArtist);
            }
        }
    }

    private void OnGiveFeedback(object? sender, GiveFeedbackEventArgs e)
    {
        GeneralAppHelpers.OnGiveFeedback(e);
    }

    /// <summary>
    /// Runs the view model's background action, which renders only when a background mode is set.
    /// </summary>
    public void PictureUpdated()
    {
        _viewModel.UpdateBackgroundPictureAction();
    }

    /// <summary>
    /// Does nothing when there is no artist or the artist has no image. Otherwise it reruns the
    /// image update path wired in the constructor.
    /// </summary>
    public void ReloadPicture()
    {
        if (_viewModel.Artist == null || _viewModel.Artist.ArtistImage == null)
            return;
        _viewModel.UpdateImageSourceAction(_viewModel.Artist.ArtistImage);
    }

    private void BindShortCuts()
    {
        this.InputBindings.Clear();
        this._viewModel.BindShortcuts(this);
    }

    /// <summary>
    /// Deselects every tab button, hides every tab grid and the relations side panel, and collapses
    /// the side column to zero width. Each Select method calls this first and then shows its own
    /// tab.
    /// </summary>
    private void ClearButtons()
    {
        DiscographyButton.IsSelected = false;
        ApperancesButton.IsSelected = false;
        AllTracksButton.IsSelected = false;
        InsightsButton.IsSelected = false;
        RelationsDiagramButton.IsSelected = false;
        this.DiscographyGrid.Visibility = Visibility.Collapsed;
        this.ApperancesGrid.Visibility = Visibility.Collapsed;
        this.AllTracksGrid.Visibility = Visibility.Collapsed;
        this.InsightsGrid.Visibility = Visibility.Collapsed;
        this.RelationsDiagramGrid.Visibility = Visibility.Collapsed;
        this.RelationsSidePanelGrid.Visibility = Visibility.Collapsed;
        this.SidePanelColumn.Width = new GridLength(0);
    }

    /// <summary>
    /// Checks the buttons in a fixed order and falls back to Discography when none of the others is
    /// selected, so a fresh control reports Discography.
    /// </summary>
    private ArtistDetailsTab GetSelectedTab()
    {
        if (InsightsButton.IsSelected) return ArtistDetailsTab.Insights;
        if (RelationsDiagramButton.IsSelected) return ArtistDetailsTab.RelationsDiagram;
        if (AllTracksButton.IsSelected) return ArtistDetailsTab.AllTracks;
        if (ApperancesButton.IsSelected) return ArtistDetailsTab.Appearances;
        return ArtistDetailsTab.Discography;
    }

    /// <summary>
    /// Tries the preferred tab first but skips it when it has no data; Insights is always accepted.
    /// The fallback order is discography, appearances, all tracks, then insights. Example: if the
    /// previous tab was AllTracks and the new artist has no all-tracks, no albums but some
    /// appearances, Appearances is shown.
    /// </summary>
    private void SelectPreferredTab(ArtistDetailsTab preferred)
    {
        switch (preferred)
        {
            case ArtistDetailsTab.Insights:
                SelectInsights();
                return;
            case ArtistDetailsTab.RelationsDiagram:
                if (_viewModel.ArtistRelations.HasRelations)
                {
                    SelectRelationsDiagram();
                    return;
                }
                break;
            case ArtistDetailsTab.AllTracks:
                if (_viewModel.HasAllTracks)
                {
                    SelectOtherTracks();
                    return;
                }
                break;
            case ArtistDetailsTab.Appearances:
                if (_viewModel.HasAppearances)
                {
                    SelectAppearances();
                    return;
                }
                break;
            case ArtistDetailsTab.Discography:
                if (_viewModel.HasAlbums)
                {
                    SelectDiscography();
                    return;
                }
                break;
        }

        if (_viewModel.HasAlbums)
        {
            SelectDiscography();
            return;
        }
        if (_viewModel.HasAppearances)
        {
            SelectAppearances();
            return;
        }
        if (_viewModel.HasAllTracks)
        {
            SelectOtherTracks();
            return;
        }
        SelectInsights();
    }

    /// <summary>
    /// Sets the view mode before binding, so the context menu, type-to-find and SelectedAlbum reads
    /// target this list. It then binds AlbumsCollection, brings the selection into view and clears
    /// the status bar.
    /// </summary>
    private void SelectDiscography()
    {
        _viewModel.ArtistDetailViewMode = ArtistDetailViewMode.Discography;
        ClearButtons();
        DiscographyButton.IsSelected = true;
        DiscographyGrid.Visibility = Visibility.Visible;
        DiscographyLb.SetItemSource(_viewModel.AlbumsCollection);
        DiscographyLb.BringSelectedToFocus();
        GeneralAppHelpers.GetMainWindow?.UpdateStatusBar("");
    }

    /// <summary>
    /// Mirrors SelectDiscography for the appearances list and AppearancesCollection.
    /// </summary>
    private void SelectAppearances()
    {
        _viewModel.ArtistDetailViewMode = ArtistDetailViewMode.Appearances;
        ClearButtons();
        ApperancesButton.IsSelected = true;
        ApperancesGrid.Visibility = Visibility.Visible;
        AppearancesLb.SetItemSource(_viewModel.AppearancesCollection);
        AppearancesLb.BringSelectedToFocus();
        GeneralAppHelpers.GetMainWindow?.UpdateStatusBar("");
    }

    /// <summary>
    /// Leaves ArtistDetailViewMode unchanged, so the last album mode stays in force. It pushes
    /// AllTracksFromArtist into the tracks page and rebinds it, bypassing the tab check.
    /// </summary>
    private void SelectOtherTracks()
    {
        ClearButtons();
        AllTracksButton.IsSelected = true;
        AllTracksGrid.Visibility = Visibility.Visible;
        _tracksPage.UpdateItemSource(_viewModel.AllTracksFromArtist);
        _tracksPage.Rebind(byPassTabCheck: true);
        GeneralAppHelpers.GetMainWindow.UpdateStatusBar("");
    }

    /// <summary>
    /// Shows the biography that ArtistSelected or OnArtistUpdated cached in the view model.
    /// </summary>
    private void SelectInsights()
    {
        ClearButtons();
        InsightsButton.IsSelected = true;
        InsightsGrid.Visibility = Visibility.Visible;
        ArtistInsightsControl.SetBiography(_viewModel.CachedBio);
        GeneralAppHelpers.GetMainWindow?.UpdateStatusBar("");
    }

    /// <summary>
    /// Opens the side panel at 280 pixels and wires node and side-panel clicks to expand the
    /// diagram and then open that artist's details. It draws the diagram now if relation groups are
    /// loaded, or defers drawing through DiagramReadyCallback.
    /// </summary>
    private void SelectRelationsDiagram()
    {
        ClearButtons();
        RelationsDiagramButton.IsSelected = true;
        RelationsDiagramGrid.Visibility = Visibility.Visible;
        RelationsSidePanelGrid.Visibility = Visibility.Visible;
        SidePanelColumn.Width = new GridLength(280);

        ArtistRelationsDiagramControl.OnNodeClicked = async item =>
        {
            await ExpandDiagramForArtistAsync(item);
            GeneralAppHelpers.GetMainWindow?.ShowArtistDetails(item.ArtistId, true);
        };
        ArtistRelationsSidePanelControl.OnArtistClicked = async item =>
        {
            await ExpandDiagramForArtistAsync(item);
            GeneralAppHelpers.GetMainWindow?.ShowArtistDetails(item.ArtistId, true);
        };

        if (_viewModel.Artist != null)
        {
            var artist = _viewModel.Artist;
            // Drawing is queued at Background dispatcher priority. If the diagram is already
            // centred on this artist, it updates and re-expands the centre node when
            // DiagramNeedsRebuild was set, or otherwise just recentres. In any other case it
            // replaces all diagram data. The flag is cleared on each run.
            Action onDiagramReady = () =>
            {
                if (_viewModel.RelationGroups.Count == 0) return;

                var center = new ArtistRelationItem
                {
                    ArtistId = artist.ArtistId,
                    ArtistName = artist.ArtistName,
                    ArtistPicturePath = artist.ArtistPicturePath ?? string.Empty
                };
                _ = Dispatcher.InvokeAsync(() =>
                {
                    var needsRebuild = _viewModel.DiagramNeedsRebuild;
                    _viewModel.DiagramNeedsRebuild = false;

                    if (ArtistRelationsDiagramControl.ContainsArtist(artist.ArtistId) &&
                        ArtistRelationsDiagramControl.CenterArtistId == artist.ArtistId)
                    {
                        if (needsRebuild)
                        {
                            ArtistRelationsDiagramControl.UpdateNodeItem(artist.ArtistId, center);
                            ArtistRelationsDiagramControl.ExpandArtist(artist.ArtistId, _viewModel.RelationGroups.ToList());
                        }
                        else
                        {
                            ArtistRelationsDiagramControl.RecenterOn(artist.ArtistId);
                        }
                    }
                    else
                    {
                        ArtistRelationsDiagramControl.SetData(_viewModel.RelationGroups, center);
                    }

                    ArtistRelationsSidePanelControl.SetData(artist.ArtistName, _viewModel.RelationGroups.ToList());
                }, DispatcherPriority.Background);
            };
            // Stored so the view model can trigger drawing once insights load. When groups already
            // exist, the callback is cleared and the drawing runs directly instead.
            _viewModel.DiagramReadyCallback = onDiagramReady;

            if (_viewModel.RelationGroups.Count > 0)
            {
                _viewModel.DiagramReadyCallback = null;
                onDiagramReady();
            }
            else if (!_viewModel.InsightsLoadInProgress)
            {
                _viewModel.LoadArtistInsightsAsync(artist.ArtistId);
            }
        }

        GeneralAppHelpers.GetMainWindow?.UpdateStatusBar("");
    }

    /// <summary>
    /// Builds relation groups for a clicked artist: one section per relation kind the artist has,
    /// each filled from SimilarIdsAsync and resolved through the artist cache. Sections with no ids
    /// are dropped, and credit groups are appended when ArtistCreditsEnabled is on. If no group
    /// results, nothing on screen changes.
    /// </summary>
    private async Task ExpandDiagramForArtistAsync(ArtistRelationItem item)
    {
        var relations = await ArtistViewBusiness.GetRelationsForArtistAsync(item.ArtistId);
        if (relations == null)
            return;

        var artistCache = ServiceLocator.Instance.ArtistCache;
        var groups = new List<ArtistRelationGroup>();

        // The order of these checks is the order in which the groups reach the diagram and the
        // side panel.
        var sections = new List<(HeliumRelationTypes RelationType, string Title)>();
        if (relations.HasGroupMembers) sections.Add((HeliumRelationTypes.GroupMembers, "GROUP MEMBERS"));
        if (relations.HasMemberOf) sections.Add((HeliumRelationTypes.MemberOf, "MEMBER OF"));
        if (relations.HasSimilar) sections.Add((HeliumRelationTypes.Similar, "SIMILAR ARTISTS"));
        if (relations.HasAkas) sections.Add((HeliumRelationTypes.Aka, "ALSO KNOWN AS"));
        if (relations.HasInfluences) sections.Add((HeliumRelationTypes.Influences, "INFLUENCED BY"));
        if (relations.HasFollowers) sections.Add((HeliumRelationTypes.Followers, "FOLLOWERS"));
        if (relations.HasSeeAlso) sections.Add((HeliumRelationTypes.SeeAlso, "SEE ALSO"));
        if (relations.HasPerformedSongs) sections.Add((HeliumRelationTypes.PerformedSongs, "PERFORMED SONGS BY"));

        foreach (var (relationType, title) in sections)
        {
            var ids = await ArtistViewBusiness.SimilarIdsAsync(item.ArtistId, relationType);
            if (ids.Count == 0) continue;

            var artistItems = new List<ArtistRelationItem>();
            // Duplicate ids are collapsed. An id missing from the cache still produces an item
            // named "Unknown (id)" and marked as not in the library. Example: a cached artist with
            // 12 items shows "12 tracks"; a cached artist with 0 items shows "Not in library".
            foreach (var artistId in ids.Distinct())
            {
                var artist = artistCache.Exists(artistId) ? artistCache.GetById(artistId) : null;
                var inLibrary = artist != null && artist.TotalItems > 0;
                artistItems.Add(new ArtistRelationItem
                {
                    ArtistId = artistId,
                    ArtistName = artist?.ArtistName ?? $"Unknown ({artistId})",
                    Artist = artist,
                    IsInLibrary = inLibrary,
                    TrackCount = artist?.TotalItems ?? 0,
                    ArtistPicturePath = artist?.ArtistPicturePath ?? string.Empty,
                    Country = artist?.Country ?? string.Empty,
                    StatusText = inLibrary ? $"{artist.TotalItems} tracks" : "Not in library",
                    RelationType = relationType
                });
            }

            // Artists within each group are sorted by name, ignoring case.
            groups.Add(new ArtistRelationGroup
            {
                RelationType = relationType,
                Title = title,
                Artists = artistItems.OrderBy(i => i.ArtistName, StringComparer.OrdinalIgnoreCase).ToList()
            });
        }

        if (FeatureTogglerValues.ArtistCreditsEnabled)
            groups.AddRange(await _viewModel.BuildCreditGroupsAsync(item.ArtistId, artistCache));

        if (groups.Count == 0) return;
        
        // The diagram and side panel are UI elements, so this update is marshalled to the UI
        // thread after the awaits above.
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            ArtistRelationsDiagramControl.ExpandArtist(item.ArtistId, groups);
            ArtistRelationsSidePanelControl.SetData(item.ArtistName, groups);
        });
    }

    /// <summary>
    /// Only the all-tracks tab reports a single selected file; every other tab returns an empty
    /// string.
    /// </summary>
    public string SelectedFile
    {
        get
        {
            if (AllTracksButton.IsSelected)
                return _tracksPage.SelectedFile;

            return string.Empty;
        }
    }

    /// <summary>
    /// The all-tracks tab delegates to the tracks page; every other tab asks the view model.
    /// </summary>
    public async Task<IMFileList> SelectedFilesAsync()
    {
        if (AllTracksButton.IsSelected)
            return await _tracksPage.SelectedFilesAsync();

        return await _viewModel.SelectedFilesAsync();
    }

    public async Task<int> SelectedFilesCountAsync()
    {
        if (AllTracksButton.IsSelected)
            return await _tracksPage.SelectedFilesCountAsync();

        // On non-track tabs the count comes from building the full selection and reading its
        // FileList count.
        return (await _viewModel.SelectedFilesAsync()).FileList.Count;
    }

    public void SyncSongPositionBar()
    {
    }

    /// <summary>
    /// Album tabs have files when an album is selected or, in multi-select mode, when any album in
    /// Albums has IsSelected set. Insights and diagram tabs return false.
    /// </summary>
    public async Task<bool> ViewHasFilesAsync()
    {
        await Task.CompletedTask;
        if (AllTracksButton.IsSelected)
            return _tracksPage.AllFilesInView.Files.Count > 0;

        if (DiscographyButton.IsSelected || ApperancesButton.IsSelected)
        {
            if (HeliumGlobal.Instance.MultiSelectAlbums)
                return _viewModel.Albums.Any(x => x.IsSelected) || _viewModel.SelectedAlbum != null;
            return _viewModel.SelectedAlbum != null;
        }
        return false;
    }

    /// <summary>
    /// Only the all-tracks tab acts; every other tab does nothing here.
    /// </summary>
    public async Task SelectAllFilesIfNoneSelectedAsync()
    {
        if (this.AllTracksButton.IsSelected)
            await _tracksPage.SelectAllFilesIfNoneSelectedAsync();
    }

    /// <summary>
    /// Multi-select toggling applies only to the two album tabs.
    /// </summary>
    public void ToggleMultiselect()
    {
        if (DiscographyButton.IsSelected || ApperancesButton.IsSelected)
            _viewModel.ToggleMultiselectCommand.Execute(null);
    }

    /// <summary>
    /// When not embedded, marks the artist details view as active and publishes ViewChangedEvent.
    /// It then hooks both lists' selection callbacks and sets DiscographyLb's DataContext.
    /// </summary>
    private void Page_Loaded(object sender, RoutedEventArgs e)
    {
        if (IsEmbedded == false)
        {
            GlobalViewStates.ActiveViewType = ViewTypes.ArtistDetails;
            EventAggregator.Publish(new ViewChangedEvent()); // Le vue change!.
        }

        DiscographyLb.AlbumSelectedAction += OnAlbumSelectedAction;
        AppearancesLb.AlbumSelectedAction += OnAlbumSelectedAction;
        DiscographyLb.DataContext = _viewModel;
    }

    /// <summary>
    /// Stops any pending resize render.
    /// </summary>
    private void Page_OnUnloaded(object sender, RoutedEventArgs e)
    {
        _timer.Stop();
    }

    /// <summary>
    /// A synchronous lookup wrapped in a Task. _viewModel.Artist must be set first, because its
    /// name is read here; the global remix setting is passed through.
    /// </summary>
    private async Task<List<HeliumTrack>> UpdateAllTracksFromArtist()
    {
        await Task.CompletedTask;
        return TrackViewBusiness.AllTracksFromArtist(_viewModel.Artist.ArtistName, HeliumGlobal.Instance.IncludeRemixesInAllTracks);
    }

    /// <summary>
    /// Reloads the current artist from the business layer. If the artist no longer exists, the main
    /// window navigates back and nothing else runs. Otherwise the lists are unloaded and rebound;
    /// tracks, relations and insights are reloaded with a forced rebuild; and a visible diagram is
    /// redrawn.
    /// </summary>
    public async Task Rebind()
    {
        if (_viewModel.Artist == null)
            return;
        var artist = await ArtistViewBusiness.GetSpecificArtist(_viewModel.Artist.ArtistId);
        if (artist.Count == 0)
        {
            GeneralAppHelpers.GetMainWindow.GoBackOrDefault(true);
            return;
        }
        AppearancesLb.UnloadContent();
        DiscographyLb.UnloadContent();
        _viewModel.Artist = artist.First();
        await _viewModel.RefreshAsync(_viewModel.Artist);
        GenresLinkControl.Genres = _viewModel.GenresForArtist;
        DiscographyLb.SetItemSource(_viewModel.AlbumsCollection);
        AppearancesLb.SetItemSource(_viewModel.AppearancesCollection);
        var tracks = await UpdateAllTracksFromArtist();
        _viewModel.AllTracksFromArtist = tracks.ToObservableCollection();
        // The all-tracks button is hidden whenever the reloaded artist has no tracks outside its
        // albums view.
        AllTracksButton.Visibility = _viewModel.HasAllTracks ? Visibility.Visible : Visibility.Collapsed;
        _viewModel.ArtistRelations = await ArtistViewBusiness.GetRelationsForArtistAsync(_viewModel.Artist.ArtistId);
        _viewModel.ResetInsightsState();
        await _viewModel.LoadArtistInsightsAsync(_viewModel.Artist.ArtistId, forceRebuild: true);
        RebuildVisibleRelationsDiagram();
    }

    /// <summary>
    /// Rebinds both lists and the genres from the view model's current collections, without
    /// reloading any data.
    /// </summary>
    public void RebindDataSources()
    {
        AppearancesLb.UnloadContent();
        DiscographyLb.UnloadContent();
        GenresLinkControl.Genres = _viewModel.GenresForArtist;
        DiscographyLb.SetItemSource(_viewModel.AlbumsCollection);
        AppearancesLb.SetItemSource(_viewModel.AppearancesCollection);
    }

    /// <summary>
    /// Cancels and disposes the previous token source before creating a new one. An
    /// OperationCanceledException from the refresh ends the method quietly.
    /// </summary>
    private async Task RefreshViewModelAsync(HeliumArtist artist)
    {
        _refreshCts.Cancel();
        _refreshCts.Dispose();
        _refreshCts = new CancellationTokenSource();

        if (_refreshCts.Token.IsCancellationRequested)
            return;

        try
        {
            await _viewModel.RefreshAsync(artist);
        }
        catch (OperationCanceledException)
        {
            return;
        }
    }

    /// <summary>
    /// The main entry point when an artist is chosen. It remembers the current tab, unloads both
    /// lists and hides AlbumsRoot while loading. The artist is taken from the cache first, then
    /// from the album-artist lookup; if neither finds it, the method returns with AlbumsRoot still
    /// hidden.
    /// </summary>
    public async Task ArtistSelected(int artistId)
    {
        var previousTab = GetSelectedTab();

        DiscographyLb.UnloadContent();
        AppearancesLb.UnloadContent();
        var sw = Stopwatch.StartNew();
        
        var sw2 = Stopwatch.StartNew();

        this.AlbumsRoot.Visibility = Visibility.Collapsed;
        if (IsEmbedded == false)
        {
            GlobalViewStates.ActiveViewType = ViewTypes.ArtistDetails;
            await EventAggregator.PublishAsync(new ViewChangedEvent());
        }

        
        var artist = ArtistViewBusiness.GetArtistByIdFromCache(artistId) ?? ArtistViewBusiness.GetSpecificAlbumArtist(artistId);
        if (artist == null)
            return;
        // If reading the background options fails, the failure is logged and the previous _options
        // stay in force.
        try
        {
            // Reads background options for the newly selected artist, before it is assigned to
            // the view model below.
            if (null != artist)
                _options = ArtistViewBusiness.GetBackgroundPictureOptions(artist.ArtistId);
        }
        catch (Exception e)
        {
            Log.Warning($"ArtistDetailsGetBackgroundPicture: {e.Message}, st:{e.StackTrace}");
        }
        
        // Must be set before UpdateAllTracksFromArtist runs, because that method reads the
        // artist's name.
        _viewModel.Artist = artist;
        HeliumGlobal.Instance.LastArtistId = artistId;
        var tracks = await UpdateAllTracksFromArtist();
        _viewModel.AllTracksFromArtist = tracks.ToObservableCollection();

        // UI‐bound work — marshalled to the UI thread via Dispatcher.InvokeAsync
        sw2.Restart();
        // The outer await waits for the dispatcher operation and the inner await for the async
        // lambda it returns. Everything inside therefore finishes before the background and image
        // steps below.
        await await GeneralAppHelpers.CurrentDispatcher.InvokeAsync(async () =>
        {
            // Update track list on the UI thread
            _tracksPage.UpdateItemSource(_viewModel.AllTracksFromArtist);
            _tracksPage.Rebind(byPassTabCheck: true);

            // Relations and the biography are loaded and the insights state is reset before
            // RefreshViewModelAsync runs. The insights load that follows is not awaited.
            _viewModel.ArtistRelations = await ArtistViewBusiness.GetRelationsForArtistAsync(artistId);
            _viewModel.ResetInsightsState();
            _viewModel.CachedBio = ArtistViewBusiness.GetBiography(artist.ArtistId, false);
            _viewModel.HasBiography = !string.IsNullOrEmpty(_viewModel.CachedBio);

            await RefreshViewModelAsync(artist);

            _ = _viewModel.LoadArtistInsightsAsync(artistId);

            // Restores the tab shown before the switch, using the new artist's data to decide
            // whether that tab is still available.
            SelectPreferredTab(previousTab);

            GenresLinkControl.Genres = _viewModel.GenresForArtist;

            this.FavButton.Visibility = Visibility.Visible;
            this.AllTracksButton.Visibility = this._viewModel.HasAllTracks ? Visibility.Visible : Visibility.Collapsed;
            this.SplitterRect.Opacity = 0.35;
        });

        GenresLinkControl.Genres = _viewModel.GenresForArtist;
        sw2.Restart();
        this.AlbumsRoot.Visibility = Visibility.Visible;
        GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
        // Makes the same background choice as the image update action: the full background when a
        // mode is set, the top header otherwise.
        if (_options.PictureOptions != BackgroundPictureModes.None)
        {
            this.SummaryGrid.Background = null;
            CreateBackground();
            RenderBackground();
        }
        else
        {
            ApplyTopBackground();
        }
        
        this.ArtistImageControl.Source = _viewModel.Artist.ArtistImage;
        this.AllTracksButton.Visibility = this._viewModel.HasAllTracks ? Visibility.Visible : Visibility.Collapsed;

        // Background download — runs independently, never blocks the UI
        if (HeliumGlobal.Instance.AutoDownloadArtistInfo)
            _ = AutoDownloadArtistInfoIfNeededAsync(artistId);
    }

    /// <summary>
    /// Selects by id in the appearances list only.
    /// </summary>
    public void PerformProgrammaticSelect(int id)
    {
        AppearancesLb.SelectById(id);
    }

    public string SelectFile(string defaultPath)
    {
        return SelectPictureFileHelper.SelectFile(defaultPath);
    }

    public ViewModelBase ViewModel => _viewModel;

    /// <summary>
    /// Maps command names to the view model's commands, and returns null for an unknown key. The
    /// dictionary is rebuilt on every call.
    /// </summary>
    public RelayCommand? CommandByKey(string key)
    {
        var d = new Dictionary<string, RelayCommand>
        {
            { "EnqueueNextCommand", _viewModel.EnqueueNextCommand },
            { "EnqueueLastCommand", _viewModel.EnqueueLastCommand },
            { "AddToPlaylistCommand", _viewModel.AddToPlaylistCommand },
            { "TagEditorCommand", _viewModel.TagEditorCommand },
            { "RenameAlbumCommand", _viewModel.RenameAlbumCommand },
            { "ChangePictureCommand", _viewModel.ChangePictureCommand },
            { "DownloadAlbumPictureCommand", _viewModel.DownloadAlbumPictureCommand },
            { "ClearPictureCommand", _viewModel.ClearPictureCommand },
            { "ViewOriginalCommand", _viewModel.ViewOriginalCommand },
            { "SaveAlbumPictureToTagsCommand", _viewModel.SaveAlbumPictureToTagsCommand },
            { "ExploreFolderCommand", _viewModel.ExploreFolderCommand },
            { "BrowseFolderInMeCommand", _viewModel.BrowseFolderInMeCommand },
            { "DeleteCommand", _viewModel.DeleteCommand },
            { "EditReviewCommand", _viewModel.EditReviewCommand },
            { "ToggleMultiselectCommand", _viewModel.ToggleMultiselectCommand },
            { "SelectAllCommand", _viewModel.SelectAllCommand },
            { "SelectNoneCommand", _viewModel.SelectNoneCommand },
            { "LoadAlbumPictureFromTags", _viewModel.LoadAlbumPictureFromTagsCommand },
            { "AssignToVolume", _viewModel.AssignAlbumToVolumeCommand },
            { "ResetVolume", _viewModel.ResetAlbumVolumeCommand },
            { "SetAlbumRatingCommand", _viewModel.SetAlbumRatingCommand }
        };
        return d.TryGetValue(key, out var c) ? c : null;
    }

    /// <summary>
    /// Tracks come from the tracks page on the all-tracks tab and from the view model on every
    /// other tab.
    /// </summary>
    public IEnumerable<Abstractions.Interfaces.Models.INeonTrack>? SelectedNeonTracks
    {
        get
        {
            return AllTracksButton.IsSelected ? _tracksPage.SelectedNeonTracks : _viewModel.SelectedNeonTracks;
        }
    }

    /// <summary>
    /// Returns the appearances only on the appearances tab; every other tab, including insights,
    /// returns the discography albums. Neither list is filtered by selection.
    /// </summary>
    public IEnumerable<Abstractions.Interfaces.Models.INeonAlbum>? SelectedNeonAlbums
    {
        get
        {
            return ApperancesButton.IsSelected == false ? _viewModel.Albums : _viewModel.Apperances;
        }
    }

    /// <summary>
    /// Always a one-item list holding the current artist.
    /// </summary>
    public IEnumerable<Abstractions.Interfaces.Models.INeonArtist>? SelectedNeonArtists
    {
        get
        {
            var list = new List<HeliumArtist>
            {
                _viewModel.Artist 
            };
            return list;
        }
    }

    public Abstractions.Interfaces.Models.INeonAlbum? SelectedAlbum => _viewModel.SelectedAlbum;
    public RelayCommand? ActiveExecScriptCommand => _viewModel.ExecScriptCommand;
    public RelayCommand? ActiveSetReleaseTypeCommand => _viewModel.SetReleaseTypeCommand;

    /// <summary>
    /// Rebuilt on every read. Album tabs load tracks album by album through the business layer, the
    /// all-tracks tab reads the cached collection, and other tabs return an empty list.
    /// </summary>
    public IMFileList AllFilesInView
    {
        get
        {
            var fileList = new IMFileList();
            if (ApperancesButton.IsSelected)
            {
                foreach (var album in _viewModel.Apperances)
                {
                    var tracks = AlbumViewBusiness.GetTracksForAlbum(album.AlbumId);
                    foreach (var t in tracks)
                        fileList.AddItem(t.FullFilename, t.DetailId);
                }
            }
            else if (DiscographyButton.IsSelected)
            {
                foreach (var album in _viewModel.Albums)
                {
                    var tracks = AlbumViewBusiness.GetTracksForAlbum(album.AlbumId);
                    foreach (var t in tracks)
                        fileList.AddItem(t.FullFilename, t.DetailId);
                }
            }
            else if (AllTracksButton.IsSelected)
            {
                foreach (var t in _viewModel.AllTracksFromArtist)
                    fileList.AddItem(t.FullFilename, t.DetailId);
            }

            return fileList;
        }
    }

    public bool CanSelectColumns() => AllTracksButton.IsSelected;

    public void InvokeSelectColumns()
    {
        if (AllTracksButton.IsSelected)
            _tracksPage.InvokeSelectColumns();
    }

    /// <summary>
    /// In multi-select mode, the flagged albums from both lists are returned when any are flagged.
    /// Otherwise, or when none are flagged, every album in both lists is returned, discography
    /// first.
    /// </summary>
    public async Task<IEnumerable<HeliumAlbum>> SelectedAlbumsAsync()
    {
        var list = new List<HeliumAlbum>();
        if (HeliumGlobal.Instance.MultiSelectAlbums)
        {
            list.AddRange(_viewModel.Albums.Where(x => x.IsSelected == true));
            list.AddRange(_viewModel.Apperances.Where(x => x.IsSelected == true));
            if (list.Count > 0)
                return list;
        }

        foreach (var album in _viewModel.Albums)
        {
            list.Add(album);
        }

        foreach (var album in _viewModel.Apperances)
        {
            list.Add(album);
        }
        return await Task.FromResult(list);
    }

    public async Task<IEnumerable<HeliumArtist>> SelectedArtistsAsync()
    {
        // Always a one-item list holding the current artist.
        return await Task.FromResult(new List<HeliumArtist>() { _viewModel.Artist });
    }

    /// <summary>
    /// Needs an artist and a background mode. The brush is built from the picture path and image
    /// for InnerBorder with the current options, and HasBackgroundImage records whether a brush
    /// came back.
    /// </summary>
    private void RenderBackground()
    {
        if (_viewModel?.Artist == null) return;
        if (_options.PictureOptions == BackgroundPictureModes.None) return;

        var brush = BackgroundVisualHelper.GetBackgroundBrush(_viewModel.Artist.ArtistPicturePath,
            _viewModel.Artist.ArtistImage,
            this.InnerBorder, _options);
        this.InnerBorder.Background = brush;
        _viewModel.HasBackgroundImage = brush != null;
    }

    /// <summary>
    /// Makes the page and album roots transparent and tints both lists with the palette's main
    /// colour at alpha 51 of 255, which is 20 percent. It also adds drop effects to the header
    /// controls and the picture, and switches the tracks page to a transparent selector.
    /// </summary>
    private void CreateBackground()
    {
        this.PageRoot.Background = new SolidColorBrush(Colors.Transparent);
        this.AlbumsRoot.Background = new SolidColorBrush(Colors.Transparent);

        var c = VisualStudio2013Palette.Palette.MainColor;
        var c2 = Color.FromArgb(51, c.R, c.G, c.B);
        this.DiscographyLb.Background = new SolidColorBrush(c2);
        this.AppearancesLb.Background = new SolidColorBrush(c2);

        var effect = BackgroundVisualHelper.GetDropEffectTextualElements;
        var effect2 = BackgroundVisualHelper.GetDropEffectImageElements;

        this.RatingImage.Effect = effect;
        this.FavButton.Effect = effect;
        this.SimilarButton.Effect = effect;
        this.AkaButton.Effect = effect;
        this.InfluencedByButton.Effect = effect;
        this.FollowersButton.Effect = effect;
        this.SeeAlsoButton.Effect = effect;
        this.PerformedSongsByButton.Effect = effect;
        this.GroupMembersButton.Effect = effect;
        this.MemberOfButton.Effect = effect;
        this.DiscographyButton.Effect = effect;
        this.ApperancesButton.Effect = effect;
        this.AllTracksButton.Effect = effect;
        this.InsightsButton.Effect = effect;
        this.ArtistImageControl.Effect = effect2;
        this.OptContainer.Effect = effect;
        this.ToggleHeaderButton.Effect = effect;

        this.OptContainerEx.Effect = effect;
        this.ToggleHeaderButtonExp.Effect = effect;

        _tracksPage.SetTransparentSelector();
    }

    /// <summary>
    /// Reverses CreateBackground: clears the InnerBorder image and HasBackgroundImage, restores
    /// opaque palette backgrounds, removes the effects and switches the tracks page back to an
    /// opaque selector.
    /// </summary>
    private void RestoreBackground()
    {
        InnerBorder.Background = null;
        if (_viewModel is not null)
            _viewModel.HasBackgroundImage = false;
        this.PageRoot.Background = new SolidColorBrush(VisualStudio2013Palette.Palette.MainColor);
        this.AlbumsRoot.Background = new SolidColorBrush(VisualStudio2013Palette.Palette.MainColor);
        var c2 = VisualStudio2013Palette.Palette.MainColor;
        this.DiscographyLb.Background = new SolidColorBrush(c2);
        this.AppearancesLb.Background = new SolidColorBrush(c2);
        this.RatingImage.Effect = null;
        this.FavButton.Effect = null;
        this.SimilarButton.Effect = null;
        this.AkaButton.Effect = null;
        this.InfluencedByButton.Effect = null;
        this.FollowersButton.Effect = null;
        this.SeeAlsoButton.Effect = null;
        this.PerformedSongsByButton.Effect = null;
        this.GroupMembersButton.Effect = null;
        this.MemberOfButton.Effect = null;
        this.DiscographyButton.Effect = null;
        this.ApperancesButton.Effect = null;
        this.AllTracksButton.Effect = null;
        this.InsightsButton.Effect = null;
        this.ArtistImageControl.Effect = null;
        this.OptContainer.Effect = null;
        this.ToggleHeaderButton.Effect = null;

        this.OptContainerEx.Effect = null;
        this.ToggleHeaderButtonExp.Effect = null;

        _tracksPage.SetOpaqueSelector();
    }

    /// <summary>
    /// Reads the global BackgroundPictureMode rather than this artist's _options. It records the
    /// discography width and restarts the debounce timer, so rendering waits 500 ms after the last
    /// size change.
    /// </summary>
    private void InnerBorder_OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (HeliumGlobal.Instance.BackgroundPictureMode != BackgroundPictureModes.None)
        {
            _viewModel.ActiveWidth = this.DiscographyGrid.ActualWidth;
            _timer.Stop();
            _timer.Start();
        }
    }

    /// <summary>
    /// The status text follows the selected tab; insights and the diagram show an empty string.
    /// </summary>
    public string StatusbarText
    {
        get
        {
            if (DiscographyButton.IsSelected)
                return GeneralAppHelpers.GenericAlbumStatus(_viewModel.Albums.Count);
            if (ApperancesButton.IsSelected)
                return GeneralAppHelpers.GenericAlbumStatus(_viewModel.Apperances.Count);
            if (AllTracksButton.IsSelected)
                return GeneralAppHelpers.GenericTracklistStatus(_tracksPage.TracksControl.RadGridView,
                    _viewModel.AllTracksFromArtist.Count, _tracksPage.GetTotalDuration, _tracksPage.GetSelectedDuration);

            return string.Empty;
        }
    }

    /// <summary>
    /// Forwards to the embedded tracks page, which owns the quick tag editor.
    /// </summary>
    public void ToggleQuickTagEditor(bool change = true)
    {
        _tracksPage.ToggleQuickTagEditor(change);
    }

    /// <summary>
    /// Makes the visible album list a focus scope before focusing it; the all-tracks tab delegates
    /// to the tracks page.
    /// </summary>
    public void SetFocusToListView()
    {
        ServiceLocator.Instance.Log.Info("ArtistDetailsControl: SetFocusToListView");
        if (ApperancesButton.IsSelected)
        {
            FocusManager.SetIsFocusScope(AppearancesLb, true);
            AppearancesLb.Focus();
        }
        else if (DiscographyButton.IsSelected)
        {
            FocusManager.SetIsFocusScope(DiscographyLb, true);
            DiscographyLb.Focus();
        }
        else if (AllTracksButton.IsSelected)
        {
            _tracksPage.SetFocusToListView();
        }
    }

    /// <summary>
    /// Unloads both lists and the tracks page and empties the appearances collection.
    /// </summary>
    public void UnloadContent()
    {
        this.AppearancesLb.UnloadContent();
        this.DiscographyLb.UnloadContent();
        _viewModel.Apperances.Clear();
        _tracksPage.UnloadContent();
    }

    public void UndoChanges()
    {
    }

    public string? SelectedFolder => string.Empty;

    /// <summary>
    /// Rebuilt on every opening, so the plugin and script lists reflect current state. Item Tag
    /// values are 0 for all plugins, the plugin's position for a plugin, and the script key for a
    /// script.
    /// </summary>
    private void ArtistDownloadButton_DropDownOpening(object sender, RoutedEventArgs e)
    {
        // Build a context menu: "All plugins" first, then individual plugins, then scripts
        var ctx = new RadContextMenu { StaysOpen = false };

        var menuItem = new RadMenuItem { Header = TranslationHelper.GetString("AllPlugins"), Tag = 0 };
        menuItem.Click += (_, _) => _ = ExecuteDownloadArtistInfoAsync(null);
        ctx.Items.Add(menuItem);

        menuItem = AddArtistDownloadPluginsToContextMenu(ctx, menuItem);
        AddArtistDownloadScriptsToContextMenu(ctx, menuItem);

        this.ArtistDownloadButton.DropDownContent = ctx;
    }

    /// <summary>
    /// Adds a separator and one item for each plugin that supports artist information. nr counts
    /// every plugin, supported or not, so Tag is the plugin's 1-based position in AvailablePlugins.
    /// For example, with plugins A (unsupported) and B (supported), B gets Tag 2. Returns the last
    /// item added, or the passed-in item if none was added.
    /// </summary>
    private RadMenuItem AddArtistDownloadPluginsToContextMenu(RadContextMenu ctx, RadMenuItem menuItem)
    {
        var engine = ServiceLocator.Instance.HeliumDownloadPluginEngine;
        var nr = 1;
        
        var artistIndexPlugins = engine.AvailablePlugins.Where(x => x.SupportsArtistInformation);
        if (artistIndexPlugins.Any())
        {
            ctx.Items.Add(new RadMenuSeparatorItem());
            foreach (var plugin in engine.AvailablePlugins)
            {
                if (plugin.SupportsArtistInformation)
                {
                    menuItem = new RadMenuItem { Header = plugin.PluginName, Tag = nr };
                    menuItem.Click += (_, _) => _ = ExecuteDownloadArtistInfoAsync(plugin.PluginName);
                    ctx.Items.Add(menuItem);
                }

                nr++;
            }
        }

        return menuItem;
    }

    /// <summary>
    /// Adds scripts only when PictureDownloadMode is 0 or 2 and at least one artist-info script
    /// exists. Each item's Tag is the script key and its header is the dictionary value for that
    /// key; the click handler reads the Tag back.
    /// </summary>
    private RadMenuItem AddArtistDownloadScriptsToContextMenu(RadContextMenu ctx, RadMenuItem menuItem)
    {
        if (HeliumGlobal.Instance.PictureDownloadMode == 0 ||
            HeliumGlobal.Instance.PictureDownloadMode == 2)
        {
            var scripts = _downloaderEngine.GetAllScripts(ScriptType.ScriptTypeArtistInfo, false);
            var scriptCount = scripts.Count;

            if (scriptCount > 0)
            {
                ctx.Items.Add(new RadMenuSeparatorItem());
                foreach (var script in scripts.Keys)
                {
                    menuItem = new RadMenuItem { Header = scripts[script], Tag = script };
                    menuItem.Click += ArtistDownloadWithScript_OnClick;
                    ctx.Items.Add(menuItem);
                }
            }
        }

        return menuItem;
    }

    /// <summary>
    /// An async void handler, so every failure is caught here, logged, and shown in an error box on
    /// the UI thread. The script runs synchronously through the downloader engine, and a non-null
    /// result is saved through ApplyAndSaveDownloadedArtistInfoAsync.
    /// </summary>
    private async void ArtistDownloadWithScript_OnClick(object sender, RoutedEventArgs e)
    {
        if (_viewModel.Artist == null) return;
        try
        {
            var artistName = _viewModel.Artist.ArtistName;
            var script = (string)((RadMenuItem)sender).Tag!;
            var payload = new ArtistInfoPayload(artistName, false);
            
            var res = _downloaderEngine.GetArtistInfo(payload, script);
            if (res != null)
                await ApplyAndSaveDownloadedArtistInfoAsync(res);
            else
                ServiceLocator.Instance.Log.Warning($"ArtistDownloadWithScript_OnClick: script returned no result for '{artistName}'");
        }
        catch (Exception ex2)
        {
            ServiceLocator.Instance.Log.Error($"ArtistDownloadWithScript_OnClick: {ex2.Message}\n{ex2.StackTrace}");
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                MessageBoxWindow.ShowErrorMessage("ArtistDownloadWithScript_OnClick", ex2);
            });
        }
    }

    /// <summary>
    /// A second request while IsArtistDownloading is set returns at once, and the finally block
    /// clears the flag on every exit, including early returns. With a null name the plugin engine
    /// runs the globally selected plugins; otherwise only the named plugin runs, and an unknown
    /// name ends quietly.
    /// </summary>
    private async Task ExecuteDownloadArtistInfoAsync(string? specificPluginName)
    {
        if (_viewModel.Artist == null) return;
        if (_viewModel.IsArtistDownloading) return;
        
        try
        {
            _viewModel.IsArtistDownloading = true;
            var pe = ServiceLocator.Instance.HeliumDownloadPluginEngine;

            // A fresh edit view model loads the stored artist, so the downloaded data is merged
            // into it and StoreChanges persists the result.
            var vm = new EditArtistVm();
            await vm.Populate(_viewModel.Artist.ArtistId);
            if (vm.Artist == null)
            {
                ServiceLocator.Instance.Log.Warning($"ExecuteDownloadArtistInfoAsync: artist {_viewModel.Artist.ArtistId} could not be loaded.");
                return;
            }

            BrateRix.Abstractions.Entities.PluginArtist? res;
            if (specificPluginName == null)
            {
                var pluginArtist = new BrateRix.Abstractions.Entities.PluginArtist
                {
                    Name = vm.Artist.ArtistName,
                    DiscogsArtistId = vm.DiscogsArtistId
                };
                res = await pe.DownloadArtistInformation(pluginArtist, HeliumGlobal.SelectedArtistInfoPlugins!);
            }
            else
            {
                var plugin = pe.AvailablePlugins.FirstOrDefault(x => x.PluginName == specificPluginName);
                if (plugin == null) return;
                var pluginArtist = new BrateRix.Abstractions.Entities.PluginArtist
                {
                    Name = vm.Artist.ArtistName,
                    DiscogsArtistId = vm.DiscogsArtistId
                };
                res = await plugin.DownloadArtistInformation(pluginArtist, CancellationToken.None);
            }

            if (res == null)
            {
                ServiceLocator.Instance.Log.Warning($"ExecuteDownloadArtistInfoAsync: no result returned for '{vm.Artist.ArtistName}'");
                return;
            }
            await vm.SetDownloadedDataAsync(res);
            await vm.StoreChanges();

            // Publishing this event lets OnArtistUpdated reload the page for the same artist id.
            await EventAggregator.PublishAsync(new ArtistUpdatedEvent
            {
                ArtistId = _viewModel.Artist.ArtistId
            });
        }
        catch (Exception ex1)
        {
            ServiceLocator.Instance.Log.Error($"ExecuteDownloadArtistInfoAsync: {ex1.Message}\n{ex1.StackTrace}");
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                MessageBoxWindow.ShowErrorMessage("ExecuteDownloadArtistInfoAsync", ex1);
            });
        }
        finally
        {
            _viewModel.IsArtistDownloading = false;
        }
    }

    /// <summary>
    /// Reuses the same path as executing "Download info", but with data from script that's executed
    /// </summary>
    private async Task ApplyAndSaveDownloadedArtistInfoAsync(BrateRix.Abstractions.Entities.PluginArtist res)
    {
        // Returns without saving while another download holds the flag, so a script result that
        // arrives then is dropped.
        if (_viewModel.Artist == null) return;
        if (_viewModel.IsArtistDownloading) return;

        try
        {
            _viewModel.IsArtistDownloading = true;
        
            var vm = new EditArtistVm();
            await vm.Populate(_viewModel.Artist.ArtistId);
        
            await vm.SetDownloadedDataAsync(res);
            await vm.StoreChanges();

            await EventAggregator.PublishAsync(new ArtistUpdatedEvent
            {
                ArtistId = _viewModel.Artist.ArtistId
            });
        }
        catch (Exception e)
        {
            ServiceLocator.Instance.Log.Error($"ApplyAndSaveDownloadedArtistInfoAsync: {e.Message}\n{e.StackTrace}");
            GeneralAppHelpers.InvokeOnUiThread(() =>
            {
                MessageBoxWindow.ShowErrorMessage("ApplyAndSaveDownloadedArtistInfoAsync", e);
            });
        }
        finally
        {
            _viewModel.IsArtistDownloading = false;
        }
    }

    /// <summary>
    /// Runs only when no download is active and the id lookup for this artist returns an empty
    /// value. It then downloads through the plugin named exactly "Discogs plug-in", stores the
    /// result and publishes ArtistUpdatedEvent. Errors are only logged as warnings and never shown
    /// to the user.
    /// </summary>
    private async Task AutoDownloadArtistInfoIfNeededAsync(int artistId)
    {
        if (_viewModel.IsArtistDownloading) return;
        try
        {
            var idFromGenerator = ServiceLocator.Instance.Resolve<Core.Utils.IFromGenerator>();
            var existingDiscogsId = await Business.GeneralBusiness.GeneralBusinessFactory(ServiceLocator.Instance.Resolve<Abstractions.Interfaces.IConnectionProps>(), Log, idFromGenerator)
                .GetIdItemAsync(11, artistId);
            if (!string.IsNullOrEmpty(existingDiscogsId)) return;

            // The flag is set before the plugin lookup; the finally block clears it even when one
            // of the checks below returns early.
            _viewModel.IsArtistDownloading = true;
            var pe = ServiceLocator.Instance.HeliumDownloadPluginEngine;
            var discogsPlugin = pe.AvailablePlugins.FirstOrDefault(x => x.PluginName == "Discogs plug-in");
            if (discogsPlugin == null) return;

            var vm = new EditArtistVm();
            await vm.Populate(artistId);
            if (vm.Artist == null) return;

            var pluginArtist = new BrateRix.Abstractions.Entities.PluginArtist
            {
                Name = vm.Artist.ArtistName,
                DiscogsArtistId = vm.DiscogsArtistId
            };
            var res = await discogsPlugin.DownloadArtistInformation(pluginArtist, CancellationToken.None);
            if (res == null) return;

            await vm.SetDownloadedDataAsync(res);
            await vm.StoreChanges();

            await EventAggregator.PublishAsync(new ArtistUpdatedEvent { ArtistId = artistId });
        }
        catch (Exception ex)
        {
            Log.Warning($"AutoDownloadArtistInfoIfNeededAsync: {ex.Message}");
        }
        finally
        {
            _viewModel.IsArtistDownloading = false;
        }
    }

    /// <summary>
    /// Both cog images open the same background configuration command.
    /// </summary>
    private void CogImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        _viewModel.ConfigureBgCommand.Execute(null);
    }

    private void CogImageEx_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        _viewModel.ConfigureBgCommand.Execute(null);
    }

    private async Task OnArtistSelected(ArtistSelectedEvent data)
    {
        // In embedded mode, we don't respond to artist selection events from the main view—let them be handled in the embedded NavigationFrame directly.
        if (IsEmbedded)
            return;
        // The full load runs only for the main, non-embedded page.
        await this.ArtistSelected(data.ArtistId);
    }

    private void OnBpmUpdated(BpmUpdatedEvent data)
    {
        _tracksPage.UpdateBpmForTrack(data.DetailId);
    }

    /// <summary>
    /// Reloads the artist from the business layer and rebinds both album lists after the view model
    /// refresh. Events are ignored when no artist is shown or the artist cannot be found.
    /// </summary>
    private async Task OnRatingChanged(RatingChangedEvent data)
    {
        if (_viewModel.Artist == null)
            return;
        var artist = await ArtistViewBusiness.GetSpecificArtist(_viewModel.Artist.ArtistId);
        if (artist == null || artist.Count == 0)
            return;
        if (artist.First() == null)
            return;
        _viewModel.Artist = artist.First();
        await RefreshViewModelAsync(_viewModel.Artist);
        DiscographyLb.SetItemSource(_viewModel.AlbumsCollection);
        AppearancesLb.SetItemSource(_viewModel.AppearancesCollection);
    }

    /// <summary>
    /// Re-reads this artist's background options, then either rebuilds the full background or falls
    /// back to the top header.
    /// </summary>
    private void OnBackgroundOptionsUpdated(BackgroundOptionsUpdatedEvent data)
    {
        _tracksPage.UpdateOptions();
        if (_viewModel?.Artist != null)
            _options = ArtistViewBusiness.GetBackgroundPictureOptions(_viewModel.Artist.ArtistId);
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

    /// <summary>
    /// Does the same as OnBackgroundOptionsUpdated and also rebinds the shortcuts, which may have
    /// changed with the options.
    /// </summary>
    private void OnOptionsUpdated(OptionsUpdatedEvent data)
    {
        _tracksPage.UpdateOptions();
        this.BindShortCuts();
        if (_viewModel?.Artist != null)
            _options = ArtistViewBusiness.GetBackgroundPictureOptions(_viewModel.Artist.ArtistId);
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

    /// <summary>
    /// The list refreshes are marshalled to the UI thread.
    /// </summary>
    private void OnAlbumPictureChanged(AlbumPictureChangedEvent data)
    {
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            DiscographyLb.RefreshItems();
            AppearancesLb.RefreshItems();
        });
    }

    private void OnAlbumTracksRated(AlbumTracksRatedEvent data)
    {
    }

    /// <summary>
    /// Deleting an album reloads the whole page through Rebind; nothing happens when no artist is
    /// shown.
    /// </summary>
    private async Task OnAlbumDeleted(AlbumDeletedEvent data)
    {
        if (_viewModel.Artist != null)
            await Rebind();
    }

    private async Task OnAlbumsDeleted(AlbumsDeletedEvent data)
    {
        if (_viewModel.Artist != null)
            await Rebind();
    }

    private void OnRedrawAlbumView(RedrawAlbumViewEvent data)
    {
        DiscographyLb.RefreshItems();
        AppearancesLb.RefreshItems();
    }

    /// <summary>
    /// The track lookup runs on the calling thread; only the tracks page update is marshalled to
    /// the UI thread.
    /// </summary>
    private async Task OnFilesTagged(FilesTaggedEvent data)
    {
        if (_viewModel.Artist == null)
            return;
        var tracks = await UpdateAllTracksFromArtist();
        _viewModel.AllTracksFromArtist = tracks.ToObservableCollection();
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
            _tracksPage.UpdateItemSource(_viewModel.AllTracksFromArtist);
            _tracksPage.Rebind(byPassTabCheck: true);
        });
    }

    /// <summary>
    /// Refreshes only the list for the current mode; no other mode refreshes anything.
    /// </summary>
    private void OnAlbumCollectionChanged(AlbumCollectionChangedEvent data)
    {
        switch (_viewModel.ArtistDetailViewMode)
        {
            case ArtistDetailViewMode.Discography:
                DiscographyLb.RefreshItems();
                break;
            case ArtistDetailViewMode.Appearances:
                AppearancesLb.RefreshItems();
                break;
        }
    }

    /// <summary>
    /// Looks the album up by id in the discography collection only; appearances are not searched.
    /// </summary>
    private void OnAlbumCollectionChangedUpdatedIdOnly(AlbumCollectionChangedUpdatedIdOnlyEvent data)
    {
        var album = _viewModel.Albums.FirstOrDefault(x => x.AlbumId == data.AlbumId);
        if (album != null)
        {
            album.AlbumId = album.AlbumId; // Trigger property changed to refresh the grid
        }
    }

    private void OnAlbumCollectionsChanged(AlbumCollectionsChangedEvent data)
    {
        switch (_viewModel.ArtistDetailViewMode)
        {
            case ArtistDetailViewMode.Discography:
                DiscographyLb.RefreshItems();
                break;
            case ArtistDetailViewMode.Appearances:
                AppearancesLb.RefreshItems();
                break;
        }
    }

    /// <summary>
    /// A renamed artist, renamed album or removed tracks all go through the same full Rebind.
    /// </summary>
    private async Task OnArtistNameChanged(ArtistNameChangedEvent data)
    {
        if (_viewModel.Artist != null)
            await Rebind();
    }

    private async Task OnAlbumNameChanged(AlbumNameChangedEvent data)
    {
        if (_viewModel.Artist != null)
            await Rebind();
    }

    private async Task OnTracksRemoved(TracksRemovedEvent data)
    {
        if (_viewModel.Artist != null)
            await Rebind();
    }

    /// <summary>
    /// Calls ToggleQuickTagEditor(false) on the tracks page whenever another view type is active.
    /// </summary>
    private void OnQuickTagEditorChanged(QuickTagEditorChangedEvent data)
    {
        if (GlobalViewStates.ActiveViewType != ViewTypes.ArtistDetails)
        {
            ToggleQuickTagEditor(false);
        }
    }

    /// <summary>
    /// Copies the global quick tag editor width into the tracks page column whenever another view
    /// type is active.
    /// </summary>
    private void OnQuickTagEditorResized(QuickTagEditorResizedEvent data)
    {
        if (GlobalViewStates.ActiveViewType != ViewTypes.ArtistDetails)
        {
            _tracksPage.QtColumnDef.Width = new GridLength(HeliumGlobal.Instance.MyComputerQtWidth);
        }
    }

    /// <summary>
    /// Repopulates the tracks page's quick tag editor after its template changes.
    /// </summary>
    private void OnQuickTagEditorTemplateChanged(QuickTagEditorTemplateChangedEvent data)
    {
        _tracksPage.QuickTagUserControl.Populate();
    }

    /// <summary>
    /// Redraws only for non-forced loads of the current artist while the diagram tab is visible and
    /// groups exist. Forced loads are drawn by RebuildVisibleRelationsDiagram, which Rebind and
    /// OnArtistUpdated call after awaiting them.
    /// </summary>
    private void OnArtistInsightsLoaded(ArtistInsightsLoadedEvent data)
    {
        if (data.ForceRebuild) return;
        if (_viewModel.Artist?.ArtistId != data.ArtistId) return;
        if (RelationsDiagramGrid.Visibility != Visibility.Visible) return;
        if (_viewModel.RelationGroups.Count == 0) return;

        var artist = _viewModel.Artist;
        var center = new ArtistRelationItem
        {
            ArtistId = artist.ArtistId,
            ArtistName = artist.ArtistName,
            ArtistPicturePath = artist.ArtistPicturePath ?? string.Empty
        };

        if (data.ForceRebuild || !ArtistRelationsDiagramControl.ContainsArtist(artist.ArtistId))
            ArtistRelationsDiagramControl.SetData(_viewModel.RelationGroups, center);
        else
            ArtistRelationsDiagramControl.RecenterOn(artist.ArtistId);

        ArtistRelationsSidePanelControl.SetData(artist.ArtistName, _viewModel.RelationGroups.ToList());
    }

    /// <summary>
    /// Ignores updates for other artists. It prefers the artist cache and falls back to the
    /// business lookup. Artist is cleared and then set to the updated instance before the image and
    /// background actions run.
    /// </summary>
    private async Task OnArtistUpdated(ArtistUpdatedEvent data)
    {
        if (_viewModel.Artist == null) return;
        if (data.ArtistId != _viewModel.Artist.ArtistId)
            return;
        var updatedArtist = ServiceLocator.Instance.Resolve<IHeliumArtistCache>().GetById(data.ArtistId);
        if (updatedArtist == null)
        {
            var artistList = await ArtistViewBusiness.GetSpecificArtist(_viewModel.Artist.ArtistId);
            if (artistList == null)
                return;
            if (artistList.Count == 0)
                return;
            if (artistList.First() == null)
                return;
            updatedArtist = artistList.First();
        }
        _viewModel.Artist = null;
        _viewModel.Artist = updatedArtist;
        _viewModel.UpdateImageSourceAction?.Invoke(updatedArtist.ArtistImage ?? string.Empty);
        _viewModel.UpdateBackgroundPictureAction?.Invoke();

        // Relations and the biography reload before the view model refresh. The biography is
        // stored in both Biography and CachedBio, so a later switch to the insights tab shows it.
        _viewModel.ArtistRelations = await ArtistViewBusiness.GetRelationsForArtistAsync(data.ArtistId);
        _viewModel.Biography = ArtistViewBusiness.GetBiography(updatedArtist.ArtistId, false);
        _viewModel.CachedBio = _viewModel.Biography;

        await RefreshViewModelAsync(_viewModel.Artist);

        DiscographyLb.SetItemSource(_viewModel.AlbumsCollection);
        AppearancesLb.SetItemSource(_viewModel.AppearancesCollection);

        ArtistInsightsControl.SetBiography(_viewModel.Biography);

        // Awaited before RebuildVisibleRelationsDiagram, so the rebuild runs only after the forced
        // load completes.
        _viewModel.ResetInsightsState();
        await _viewModel.LoadArtistInsightsAsync(data.ArtistId, forceRebuild: true);

        RebuildVisibleRelationsDiagram();
    }

    /// <summary>
    /// Acts only when the diagram tab is visible, an artist is shown and groups exist. A diagram
    /// that already contains the artist gets its node updated and re-expanded with the fresh
    /// groups; otherwise the data is replaced. Clearing DiagramNeedsRebuild makes the next switch
    /// to this tab recentre instead of rebuilding.
    /// </summary>
    private void RebuildVisibleRelationsDiagram()
    {
        if (RelationsDiagramGrid.Visibility == Visibility.Visible && _viewModel.Artist != null && _viewModel.RelationGroups.Count > 0)
        {
            var artist = _viewModel.Artist;
            var center = new ArtistRelationItem
            {
                ArtistId = artist.ArtistId,
                ArtistName = artist.ArtistName,
                ArtistPicturePath = artist.ArtistPicturePath ?? string.Empty
            };
            if (ArtistRelationsDiagramControl.ContainsArtist(artist.ArtistId))
            {
                ArtistRelationsDiagramControl.UpdateNodeItem(artist.ArtistId, center);
                ArtistRelationsDiagramControl.ExpandArtist(artist.ArtistId, _viewModel.RelationGroups.ToList());
            }
            else
            {
                ArtistRelationsDiagramControl.SetData(_viewModel.RelationGroups, center);
            }
            ArtistRelationsSidePanelControl.SetData(artist.ArtistName, _viewModel.RelationGroups.ToList());
            _viewModel.DiagramNeedsRebuild = false;
        }
    }
}
