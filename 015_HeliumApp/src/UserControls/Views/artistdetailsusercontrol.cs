/*
 * Shows one artist in a WPF page: a summary header with picture, rating and favourite button, plus
 * five tabs for the discography, appearances, all tracks (an embedded tracks page), insights and a
 * relations diagram. The constructor gets services from the service locator, builds an
 * ArtistDetailsVm and wires its actions to the page's controls. ArtistSelected loads an artist and
 * reopens the last tab, and the event handlers from SubscribeToEvents reload or refresh it when
 * library data changes. Whether a tab button is selected is the shared record of the current tab,
 * and _options picks between the full background and the top header. Artist info downloads and
 * edits publish ArtistUpdatedEvent, which OnArtistUpdated turns into a full reload of this page.
 */
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Models;
using Helium.Abstractions.Types;
using Helium.App.Classes;
using Helium.App.Dal.Interfaces;
using Helium.App.Dialogs;
using Helium.App.Features.ContextMenuDesigner;
using Helium.App.Features.TagDownloader;
using Helium.App.Helpers;
using Helium.App.Infrastructure;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.ViewModels;
using Helium.Business;
using Helium.Business.Interfaces;
using Helium.Core.Utils;
using BrateRix.Abstractions.Entities;
using NeonScripting;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Helium.App.UserControls.EmbeddedArtistEdit;
using Helium.Downloading;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using GiveFeedbackEventArgs = Telerik.Windows.DragDrop.GiveFeedbackEventArgs;
using EditArtistVm = Helium.App.UserControls.EmbeddedArtistEdit.EditArtistVm;
using Helium.Models;


namespace Helium.App.UserControls.Views
{
  /// <summary>
  /// Interaction logic for ArtistDetailsUserControl.xaml
  /// </summary>
  public partial class ArtistDetailsUserControl : HelpBaseUserControl, ISelectFile, ISelectionPropagator, IActiveView, IActiveVm, IStatusbar, IContentUnloader, IEventAwareControl
  {
    // the view fields
    private BackgroundPictureOptions _options = new BackgroundPictureOptions
    {
      PictureOptions = BackgroundPictureModes.None
    };

    /// <summary>
    /// Last InnerBorder size the background was rendered for. The timer tick compares against it
    /// and skips the render when nothing changed, so starting at 0,0 lets the first real size
    /// trigger one render.
    /// </summary>
    private Point _oldSize = new Point(0, 0);
    /// <summary>
    /// Debounces resizing: every SizeChanged restarts this 500 ms timer, so RenderBackground runs
    /// once after the size stops changing rather than on every layout pass.
    /// </summary>
    private readonly DispatcherTimer _timer;
    /// <summary>
    /// One tracks page is built here and reused for every artist shown. The All tracks tab swaps
    /// its item source rather than creating a new page.
    /// </summary>
    private readonly TracksPageUserControl _tracksPage = new TracksPageUserControl("ArtistDetailsPage");

    /// <summary>
    /// Replaced on each RefreshViewModelAsync call. The previous source is cancelled and disposed
    /// before the new one is made.
    /// </summary>
    private CancellationTokenSource _refreshCts = new CancellationTokenSource();

    // model references
    private IArtistViewBusiness ArtistViewBusiness { get; }

    private IAlbumViewBusiness AlbumViewBusiness { get; }
    private ITrackViewBusiness TrackViewBusiness { get; }
    /// <summary>
    /// Supplies the artist-info scripts for the download button's menu and runs the chosen script
    /// in ArtistDownloadWithScript_OnClick.
    /// </summary>
    private readonly ITagDownloaderEngine _downloaderEngine;
    private IImLog Log { get; }

    // vm reference
    private readonly ArtistDetailsVm _viewModel;
    // The artists page's commands for the artist picture's menu items that act on an artist id.
    private readonly ArtistViewVm _artistVm = new ArtistViewVm();

    private IEventAggregator EventAggregator { get; }

    /// <summary>
    /// Remembers which tab was open so the next artist can reopen it (GetSelectedTab, then
    /// SelectPreferredTab). The view model's ArtistDetailViewMode only tells the two album tabs
    /// apart.
    /// </summary>
    private enum ArtistDetailsTab
    {
      Discography,
      Appearances,
      AllTracks,
      Insights,
      RelationsDiagram,
    }

    public ArtistDetailsUserControl()
    {
      // Must run first, because every named element used below is created by the XAML load.
      InitializeComponent();

      // load classes
      ArtistViewBusiness = ServiceLocator.Instance.ArtistViewBusiness;
      // Services are resolved once per control and kept for its whole lifetime.
      AlbumViewBusiness = ServiceLocator.Instance.AlbumViewBusiness;
      TrackViewBusiness = ServiceLocator.Instance.TrackViewBusiness;
      Log = ServiceLocator.Instance.Log;
      EventAggregator = ServiceLocator.Instance.EventAggregator;
      _downloaderEngine = ServiceLocator.Instance.Resolve<ITagDownloaderEngine>();

      // update model bindings

      _viewModel = new ArtistDetailsVm(this, this);
      // Appending with + keeps any handler the view model already holds. The full background is
      // re-rendered only when a background mode is set; otherwise the top header is left as it is.
      _viewModel.UpdateBackgroundPictureAction = _viewModel.UpdateBackgroundPictureAction + (() =>
      {
        if (_options.PictureOptions != BackgroundPictureModes.None)
        {
          RenderBackground();
        }
      });

      // The view model gets direct references to both album lists so its commands can read their
      // selection.
      _viewModel.DiscographyControl = DiscographyLb;
      _viewModel.ApperancesControl = AppearancesLb;
      // Type-ahead search in either list resolves through OnGetAlbumByExpression, which searches
      // whichever collection matches the current view mode.
      DiscographyLb.GetAlbumByExpression += OnGetAlbumByExpression;
      RebuildDiscographyContextMenu();
      DiscographyLb.IsGrouped = true;

      AppearancesLb.GetAlbumByExpression += OnGetAlbumByExpression;
      RebuildAppearancesContextMenu();
      AppearancesLb.IsGrouped = true;

      // Each tab button calls its Select method. That method clears every button and grid, then
      // turns on only its own tab.
      DiscographyButton.OnSelected += (_, _) => { SelectDiscography(); };
      ApperancesButton.OnSelected += (_, _) => { SelectAppearances(); };
      AllTracksButton.OnSelected += (_, _) => { SelectOtherTracks(); };
      InsightsButton.OnSelected += (_, _) => { SelectInsights(); };
      RelationsDiagramButton.OnSelected += (_, _) => { SelectRelationsDiagram(); };

      // Redrawing the parent refreshes both album lists, whichever tab is visible.
      _viewModel.RedrawParentAction = _viewModel.RedrawParentAction + (() =>
      {
        DiscographyLb.RefreshItems();
        AppearancesLb.RefreshItems();
      });
      // A new picture refreshes the picture control and then redraws the page. With a background
      // mode, SummaryGrid's header brush is cleared first so it does not show beneath the full
      // background; otherwise only the top header is rebuilt.
      _viewModel.UpdateImageSourceAction = _viewModel.UpdateImageSourceAction + (filename =>
      {
        ArtistImageControl.Refresh(filename);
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
      });
      // Both picture actions only forward to the view model's commands, so the same code runs from
      // the picture control and from the view model.
      _viewModel.ChangeSelectedPictureAction = _viewModel.ChangeSelectedPictureAction + (() =>
      {
        _viewModel.ChangeArtistPictureCommand.Execute(null);
      });
      _viewModel.DownloadSelectedPictureAction = _viewModel.DownloadSelectedPictureAction + (() =>
      {
        _viewModel.DownloadArtistPictureCommand.Execute(null);
      });

      // The picture's menu, hover buttons and drop act on the shown artist (Edit as the page's Edit
      // button); a cleared picture reloads it, as the picture key does.
      _artistVm.BindInterfaces(null, this);
      // ArtistImageControl.ArtistId is set at the end of ArtistSelected, so menu actions taken
      // from the artists page's command set reload the artist shown here.
      _artistVm.UpdateItemSourceAction += _ => EventAggregator.Publish(new ArtistUpdatedEvent { ArtistId = ArtistImageControl.ArtistId });
      // Changing and dropping a picture share one command, so a dropped file goes through the same
      // path as a picked one.
      ArtistImageControl.ChangePictureCommand = _viewModel.ChangeArtistPictureCommand;
      ArtistImageControl.DropArtistPictureCommand = _viewModel.ChangeArtistPictureCommand;
      ArtistImageControl.DownloadArtistPictureCommand = _viewModel.DownloadArtistPictureCommand;
      ArtistImageControl.ViewOriginalCommand = _artistVm.ViewOriginalCommand;
      // Reuses the Edit button's click handler; it ignores its sender and arguments, so passing
      // null is enough.
      ArtistImageControl.EditArtistCommand = new RelayCommand(_ => ArtistEditButton_OnClick(null, null));
      ArtistImageControl.ClearArtistPictureCommand = _artistVm.ClearArtistPictureCommand;
      ArtistImageControl.RenameCommand = _artistVm.RenameArtistCommand;
      ArtistImageControl.EnableContextMenu();

      // The rating picture follows the shown artist, as the album details page sets its own.
      _viewModel.PropertyChanged += (_, e) =>
      {
        // Runs only for a non-null artist. While OnArtistUpdated briefly sets Artist to null, the
        // old rating picture stays until the new artist is assigned.
        if (e.PropertyName == nameof(ArtistDetailsVm.Artist) && _viewModel.Artist != null)
        {
          RatingImage.Source = new BitmapImage(new Uri(_viewModel.Artist.RatingFilename, UriKind.RelativeOrAbsolute));
        }
      };

      ArtistEditButton.Visibility = Visibility.Visible;
      ArtistDownloadButton.Visibility = Visibility.Visible;

      // Forces a layout pass on the appearances list once it is loaded.
      AppearancesLb.Loaded += (_, _) =>
      {
        AppearancesLb.UpdateLayout();
      };

      // apply view settings for the tracks page
      _tracksPage.HideFilter(true);
      // The tracks page is configured before it is placed in the presenter, so it first appears
      // already set up.
      _tracksPage.ToggleBackingPanel(true);
      _tracksPage.BackingTrackListControlVisibility(true);
      _tracksPage.NoViewChangeEvent = true;
      TracksContentPresenter.Content = _tracksPage;

      // establish timer
      _timer = new DispatcherTimer
      {
        Interval = TimeSpan.FromMilliseconds(500)
      };
      // The tick stops the timer itself, so each burst of resizing gives at most one render, and
      // an unchanged size gives none.
      _timer.Tick += (_, _) =>
      {
        _timer.Stop();

        var newSize = new Point(InnerBorder.ActualWidth, InnerBorder.ActualHeight);
        if (_oldSize.Equals(newSize))
        {
          return;
        }

        // Point is a struct, so the field is updated in place, component by component.
        _oldSize.X = newSize.X;
        _oldSize.Y = newSize.Y;

        RenderBackground();
      };

      // BindShortCuts clears all input bindings before the view model adds its own.
      // OnOptionsUpdated calls it again, so shortcuts never pile up.
      BindShortCuts();

      // Set after all view model actions are wired, so the bindings see a fully prepared view
      // model.
      DataContext = _viewModel;

      // add drag handlers
      DragDropManager.AddDragInitializeHandler(DiscographyLb, OnDragInit);
      // Both album lists share the same drag handlers. The drag payload is always the selected
      // album's tracks, not the item under the mouse.
      DragDropManager.AddGiveFeedbackHandler(DiscographyLb, OnGiveFeedback);
      DragDropManager.AddDragInitializeHandler(AppearancesLb, OnDragInit);
      DragDropManager.AddGiveFeedbackHandler(AppearancesLb, OnGiveFeedback);

      ApplyTemplates();
    }

    /// <summary>
    /// Both lists are built from the same album menu file and handler command, but each gets its
    /// own menu instance. OnAlbumViewContextMenuChanged rebuilds both when the menu design changes.
    /// </summary>
    private void RebuildAppearancesContextMenu()
    {
      var ctx = ContextMenuBuilder.Build(
        TalrofenHelpers.AlbumContextMenuFile,
        _viewModel.ContextMenuHandlerCommand,
        ContextMenuTypes.AlbumView,
        AlbumMenuOpeningAction);

      RadContextMenu.SetContextMenu(AppearancesLb.AlbumsListBox, ctx);
    }

    private void RebuildDiscographyContextMenu()
    {
      var ctx = ContextMenuBuilder.Build(
        TalrofenHelpers.AlbumContextMenuFile,
        _viewModel.ContextMenuHandlerCommand,
        ContextMenuTypes.AlbumView,
        AlbumMenuOpeningAction);

      RadContextMenu.SetContextMenu(DiscographyLb.AlbumsListBox, ctx);
    }

    /// <summary>
    /// Runs as the album menu opens. It takes the selected album from the list that matches the
    /// view mode and makes it the view model's SelectedAlbum, so every menu command acts on it.
    /// </summary>
    private void AlbumMenuOpeningAction(RadContextMenu menu)
    {
      var current = (_viewModel.ArtistDetailViewMode == ArtistDetailViewMode.Discography
        ? DiscographyLb.SelectedItem()
        : AppearancesLb.SelectedItem());

      // With nothing selected, the menu is closed at once instead of showing commands with no
      // target.
      if (current == null)
      {
        menu.IsOpen = false;
        return;
      }

      // Set before EnableAlbumItems and the id stamp below, because both read SelectedAlbum.
      _viewModel.SelectedAlbum = current;

      // re-enable part of the menu
      ContextMenuBuilder.EnableAlbumItems(menu, _viewModel.ContextMenuHandlerCommand, _viewModel.SelectedAlbum.AlbumId, false, false);

      // stamp albumid
      menu.StampAlbumId(_viewModel.SelectedAlbum.AlbumId);
    }

    /// <summary>
    /// Returns the first album, in list order, whose name starts with the typed text, ignoring case
    /// under the current culture. For example "ab" matches "Abbey" before "Absolute" when Abbey
    /// comes first. Returns null when nothing matches.
    /// </summary>
    private HeliumAlbum OnGetAlbumByExpression(string expression)
    {
      return _viewModel.ArtistDetailViewMode == ArtistDetailViewMode.Discography
        ? _viewModel.Albums.FirstOrDefault(x =>
          x.AlbumName.StartsWith(expression, true, CultureInfo.CurrentCulture))
        : _viewModel.Apperances.FirstOrDefault(x =>
          x.AlbumName.StartsWith(expression, true, CultureInfo.CurrentCulture));
    }

    /// <summary>
    /// The album argument is not used: the selection is read back from the list for the current
    /// mode. Any other mode keeps the previous SelectedAlbum.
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
    /// Nothing is subscribed in the constructor; the page gets events only after this is called
    /// through IEventAwareControl. Handlers that await business calls are registered with
    /// SubscribeAsync.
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

      // The context menu file can change at run time, so both menus are rebuilt from it rather
      // than patched.
      EventAggregator.Subscribe<AlbumViewContextMenuChangedEvent>(OnAlbumViewContextMenuChanged);
    }

    private void OnAlbumViewContextMenuChanged(AlbumViewContextMenuChangedEvent @event)
    {
      RebuildAppearancesContextMenu();
      RebuildDiscographyContextMenu();
    }

    public void RebindHard()
    {
      _tracksPage.RebindHard(false);
    }

    /// <summary>
    /// Puts back the default colours and effects first. It then clears the header when the artist
    /// has no image, or sets a generated header when the global option is on. With an image but the
    /// option off, SummaryGrid's background is left as it was. Errors are logged as warnings and
    /// never reach the caller.
    /// </summary>
    private void ApplyTopBackground()
    {
      if (_viewModel.Artist == null)
      {
        return;
      }

      try
      {
        // clean up
        RestoreBackground();

        if (_viewModel.Artist != null && string.IsNullOrEmpty(_viewModel.Artist.ArtistImage))
        {
          SummaryGrid.Background = null;
        }
        else if (HeliumGlobal.Instance.ShowTopImageOnDetailPages && _viewModel.Artist != null)
        {
          var fullVb = BackgroundVisualHelper.GenerateTopHeader(_viewModel.Artist.ArtistImage, SummaryGrid);
          SummaryGrid.Background = fullVb;
        }
      }
      catch (Exception e)
      {
        Log.Warning($"Error ApplyTopBackground: {e.Message}");
      }
    }

    /// <summary>
    /// A drag starts only when an album is selected. Its tracks are read from the store at drag
    /// time, and a null result cancels the drag silently.
    /// </summary>
    private void OnDragInit(object sender, DragInitializeEventArgs e)
    {
      if (_viewModel.SelectedAlbum == null)
      {
        return;
      }

      var tracksForAlbum = AlbumViewBusiness.GetTracksForAlbum(_viewModel.SelectedAlbum.AlbumId);
      if (tracksForAlbum == null)
      {
        return;
      }

      GeneralAppHelpers.OnDragInit(e, tracksForAlbum.ToList(), _viewModel.SelectedAlbum.AlbumNameWithArtist);
    }

    private void OnGiveFeedback(object sender, GiveFeedbackEventArgs e)
    {
      GeneralAppHelpers.OnGiveFeedback(e);
    }

    public void PictureUpdated()
    {
      _viewModel.UpdateBackgroundPictureAction();
    }

    /// <summary>
    /// Only a null image is skipped; an empty string is still passed on to UpdateImageSourceAction.
    /// </summary>
    public void ReloadPicture()
    {
      if (_viewModel.Artist == null || _viewModel.Artist.ArtistImage == null)
      {
        return;
      }
      _viewModel.UpdateImageSourceAction(_viewModel.Artist.ArtistImage);
    }

    private void BindShortCuts()
    {
      // Clearing first stops bindings from a previous call from piling up when the options change.
      InputBindings.Clear();
      _viewModel.BindShortcuts(this);
    }

    /// <summary>
    /// Resets all five tabs and hides the relations side panel by collapsing its column to zero
    /// width. Every Select method calls this before showing its own tab.
    /// </summary>
    private void ClearButtons()
    {
      DiscographyButton.IsSelected = false;
      ApperancesButton.IsSelected = false;
      AllTracksButton.IsSelected = false;
      InsightsButton.IsSelected = false;
      RelationsDiagramButton.IsSelected = false;

      DiscographyGrid.Visibility = Visibility.Collapsed;
      ApperancesGrid.Visibility = Visibility.Collapsed;
      AllTracksGrid.Visibility = Visibility.Collapsed;
      InsightsGrid.Visibility = Visibility.Collapsed;
      RelationsDiagramGrid.Visibility = Visibility.Collapsed;
      RelationsSidePanelGrid.Visibility = Visibility.Collapsed;
      SidePanelColumn.Width = new GridLength(0);
    }

    /// <summary>
    /// Checks the buttons in a fixed order. When none is selected, such as on the first load, the
    /// result falls back to Discography.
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
    /// Insights is always honoured; the other tabs are used only when the new artist has data for
    /// them. Otherwise the fallback is Discography, Appearances, All tracks, then Insights.
    /// Example: AllTracks was open, and the new artist has no tracks and no albums but has
    /// appearances, so Appearances is chosen.
    /// </summary>
    private void SelectPreferredTab(ArtistDetailsTab preferred)
    {
      // go through all conditions, prefering one, and rollback to a more common tab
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

      // non of the above, or no matching parameters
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
    /// The view mode is set before the list's item source, so mode-dependent handlers such as the
    /// menu opener read the new mode. The source is reset on every selection, so the list always
    /// shows the current collection.
    /// </summary>
    private void SelectDiscography()
    {
      _viewModel.ArtistDetailViewMode = ArtistDetailViewMode.Discography;
      ClearButtons();
      DiscographyButton.IsSelected = true;
      DiscographyGrid.Visibility = Visibility.Visible;
      DiscographyLb.SetItemSource(_viewModel.AlbumsCollection);
      DiscographyLb.BringSelectedToFocus();
      GeneralAppHelpers.GetMainWindow?.UpdateStatusBar(string.Empty);
    }

    private void SelectAppearances()
    {
      _viewModel.ArtistDetailViewMode = ArtistDetailViewMode.Appearances;
      ClearButtons();
      ApperancesButton.IsSelected = true;
      ApperancesGrid.Visibility = Visibility.Visible;
      AppearancesLb.SetItemSource(_viewModel.AppearancesCollection);
      AppearancesLb.BringSelectedToFocus();
      GeneralAppHelpers.GetMainWindow?.UpdateStatusBar(string.Empty);
    }

    /// <summary>
    /// ArtistDetailViewMode is not changed here, so mode checks such as the album menu opener and
    /// OnAlbumCollectionChanged keep following the last album tab opened.
    /// </summary>
    private void SelectOtherTracks()
    {
      ClearButtons();
      AllTracksButton.IsSelected = true;
      AllTracksGrid.Visibility = Visibility.Visible;

      _tracksPage.UpdateItemSource(_viewModel.AllTracksFromArtist);
      _tracksPage.Rebind(true, true);
      GeneralAppHelpers.GetMainWindow.UpdateStatusBar(string.Empty);
    }

    /// <summary>
    /// Shows the biography cached by ArtistSelected or OnArtistUpdated; it does not load it.
    /// </summary>
    private void SelectInsights()
    {
      ClearButtons();
      InsightsButton.IsSelected = true;
      InsightsGrid.Visibility = Visibility.Visible;

      ArtistInsightsControl.SetBiography(_viewModel.CachedBio);
      GeneralAppHelpers.GetMainWindow?.UpdateStatusBar(string.Empty);
    }

    /// <summary>
    /// Opens the 280-pixel side panel next to the diagram. The click handlers are assigned with =,
    /// not +=, so reopening the tab replaces them instead of stacking them. A click first expands
    /// the diagram around that artist, then navigates to the artist's own page.
    /// </summary>
    private void SelectRelationsDiagram()
    {
      ClearButtons();
      RelationsDiagramButton.IsSelected = true;
      RelationsDiagramGrid.Visibility = Visibility.Visible;
      RelationsSidePanelGrid.Visibility = Visibility.Visible;
      SidePanelColumn.Width = new GridLength(280);

      // The expansion is awaited before navigating, so the diagram already shows the clicked
      // artist's relations when its page opens.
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
        // Captures this artist, not the view model's current one, so a late call still draws the
        // artist it was built for. It does nothing while there are no relation groups, and the
        // drawing itself is queued on the dispatcher at Render priority.
        Action diagramReady = () =>
        {
          if (_viewModel.RelationGroups.Count == 0)
          {
            return;
          }

          var center = new ArtistRelationItem
          {
            ArtistId = artist.ArtistId,
            ArtistName = artist.ArtistName,
            ArtistPicturePath = artist.ArtistPicturePath ?? string.Empty
          };

          Dispatcher.InvokeAsync(() =>
          {
            // The dirty flag is read and cleared before the choice, so one rebuild request is used
            // up exactly once.
            var wasDirty = _viewModel.DiagramNeedsRebuild;
            _viewModel.DiagramNeedsRebuild = false;

            // When the diagram is already centred on this artist, a dirty flag rebuilds its node
            // and relations, and otherwise it is only recentred. Any other diagram is replaced
            // with SetData.
            if (ArtistRelationsDiagramControl.ContainsArtist(artist.ArtistId) &&
                ArtistRelationsDiagramControl.CenterArtistId == artist.ArtistId)
            {
              if (wasDirty)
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
          }, System.Windows.Threading.DispatcherPriority.Render);
        };
        // Stored on the view model so the insights loader can call it once the groups arrive. When
        // groups are already there, the callback is cleared and run at once; otherwise a load is
        // started unless one is running. That load is not awaited.
        _viewModel.DiagramReadyCallback = diagramReady;

        if (_viewModel.RelationGroups.Count > 0)
        {
          _viewModel.DiagramReadyCallback = null;
          diagramReady();
        }
        else if (!_viewModel.InsightsLoadInProgress)
        {
          _viewModel.LoadArtistInsightsAsync(artist.ArtistId);
        }
      }

      GeneralAppHelpers.GetMainWindow?.UpdateStatusBar(string.Empty);
    }

    /// <summary>
    /// Fetches relations for the clicked artist and builds one group per relation kind it has, in a
    /// fixed order. Credit groups are appended when that feature is on. Nothing is drawn when there
    /// are no groups, and the diagram and side panel are updated on the UI thread.
    /// </summary>
    private async Task ExpandDiagramForArtistAsync(ArtistRelationItem item)
    {
      var relations = await ArtistViewBusiness.GetRelationsForArtistAsync(item.ArtistId);
      if (relations == null)
      {
        return;
      }

      // Relation kinds are checked in the order listed below, and that order becomes the order of
      // the groups passed to the diagram.
      var relationTypes = new List<(HeliumRelationTypes relationType, string title)>();

      if (relations.HasGroupMembers)
      {
        relationTypes.Add((HeliumRelationTypes.GroupMembers, "GROUP MEMBERS"));
      }

      if (relations.HasMemberOf)
      {
        relationTypes.Add((HeliumRelationTypes.MemberOf, "MEMBER OF"));
      }

      if (relations.HasSimilar)
      {
        relationTypes.Add((HeliumRelationTypes.Similar, "SIMILAR ARTISTS"));
      }

      if (relations.HasAkas)
      {
        relationTypes.Add((HeliumRelationTypes.Aka, "ALSO KNOWN AS"));
      }

      if (relations.HasInfluences)
      {
        relationTypes.Add((HeliumRelationTypes.InfluencedBy, "INFLUENCED BY"));
      }

      if (relations.HasFollowers)
      {
        relationTypes.Add((HeliumRelationTypes.Followers, "FOLLOWERS"));
      }

      if (relations.HasSeeAlso)
      {
        relationTypes.Add((HeliumRelationTypes.SeeAlso, "SEE ALSO"));
      }

      if (relations.HasPerformedSongs)
      {
        relationTypes.Add((HeliumRelationTypes.PerformedSongsBy, "PERFORMED SONGS BY"));
      }

      var groups = new List<ArtistRelationGroup>();
      var artistCache = ServiceLocator.Instance.ArtistCache;

      foreach (var (relationType, title) in relationTypes)
      {
        var relationIds = await ArtistViewBusiness.SimilarIdsAsync(item.ArtistId, relationType);
        // Relation kinds with no ids are skipped, so no empty group reaches the diagram.
        if (relationIds.Count == 0)
          continue;

        // Duplicate ids are dropped. For example, ids 7, 7 and 9 give two items.
        var distinctIds = relationIds.Distinct();
        var group = new List<ArtistRelationItem>();
        foreach (var relatedArtistId in distinctIds)
        {
          var relatedArtist = artistCache.Exists(relatedArtistId)
            ? artistCache.GetById(relatedArtistId)
            : null;
          // An artist counts as in the library only when the cache has it with at least one item.
          // A cached artist with 12 items reads "12 tracks"; one with 0 items, or an id missing
          // from the cache, reads "Not in library".
          var isInLibrary = relatedArtist != null && relatedArtist.TotalItems > 0;

          group.Add(new ArtistRelationItem
          {
            ArtistId = relatedArtistId,
            ArtistName = relatedArtist?.ArtistName ?? $"Unknown ({relatedArtistId})",
            Artist = relatedArtist,
            IsInLibrary = isInLibrary,
            TrackCount = relatedArtist?.TotalItems ?? 0,
            ArtistPicturePath = relatedArtist?.ArtistPicturePath ?? string.Empty,
            Country = relatedArtist?.Country ?? string.Empty,
            StatusText = isInLibrary ? $"{relatedArtist!.TotalItems} tracks" : "Not in library",
            RelationType = relationType
          });
        }

        // Artists in a group are sorted by name, ignoring case, so "abc" and "ABD" sort next to
        // each other.
        groups.Add(new ArtistRelationGroup
        {
          RelationType = relationType,
          Title = title,
          Artists = group.OrderBy(i => i.ArtistName, StringComparer.OrdinalIgnoreCase).ToList()
        });

      }

      if (ActiveFeatures.FeatureTogglerValues.ArtistCreditsEnabled)
      {
        var creditGroups = await _viewModel.BuildCreditGroupsAsync(item.ArtistId, artistCache);
        groups.AddRange(creditGroups);
      }

      // Returns before touching the UI, so an artist with no relations leaves the diagram
      // unchanged.
      if (groups.Count == 0)
      {
        return;
      }

      // Relations and cache lookups are awaited above, so the controls are updated through the UI
      // thread helper.
      GeneralAppHelpers.InvokeOnUiThread(() =>
      {
        ArtistRelationsDiagramControl.ExpandArtist(item.ArtistId, groups);
        ArtistRelationsSidePanelControl.SetData(item.ArtistName, groups);
      });
    }

    #region interface implementation

    #region ISelectFile

    /// <summary>
    /// Only the All tracks tab has a single selected file; the album tabs report an empty string.
    /// </summary>
    public string SelectedFile
    {
      get
      {
        if (!AllTracksButton.IsSelected)
        {
          return string.Empty;
        }

        return _tracksPage.SelectedFile;
      }
    }

    /// <summary>
    /// The All tracks tab asks the tracks page. Every other tab, Insights and Relations included,
    /// asks the view model for its album selection.
    /// </summary>
    public async Task<IMFileList> SelectedFilesAsync()
    {
      if (AllTracksButton.IsSelected)
      {
        return await _tracksPage.SelectedFilesAsync();
      }

      return await _viewModel.SelectedFilesAsync();
    }

    public async Task<int> SelectedFilesCountAsync()
    {
      if (AllTracksButton.IsSelected)
      {
        return await _tracksPage.SelectedFilesCountAsync();
      }

      var filesListSel = await _viewModel.SelectedFilesAsync();
      return filesListSel.FileList.Count;
    }

    public void SyncSongPositionBar()
    {
      // not applicable here.
    }

    /// <summary>
    /// On the tracks tab this is true when any file is in view. On either album tab with
    /// multi-select on, it checks the IsSelected flags in Albums or a current SelectedAlbum;
    /// without multi-select, only SelectedAlbum counts. Insights and Relations return false.
    /// </summary>
    public async Task<bool> ViewHasFilesAsync()
    {
      await Task.CompletedTask;
      if (AllTracksButton.IsSelected)
      {
        return _tracksPage.AllFilesInView.Files.Count > 0;
      }

      if (DiscographyButton.IsSelected || ApperancesButton.IsSelected)
      {
        if (HeliumGlobal.Instance.MultiSelectAlbums)
        {
          return _viewModel.Albums.Any(x => x.IsSelected) || _viewModel.SelectedAlbum != null;
        }

        return _viewModel.SelectedAlbum != null;
      }

      return false;
    }

    /// <summary>
    /// Only the tracks tab selects anything; on other tabs this does nothing.
    /// </summary>
    public async Task SelectAllFilesIfNoneSelectedAsync()
    {
      if (AllTracksButton.IsSelected)
      {
        await _tracksPage.SelectAllFilesIfNoneSelectedAsync();
      }
    }

    /// <summary>
    /// Multi-select applies only to the album tabs.
    /// </summary>
    public void ToggleMultiselect()
    {
      if (DiscographyButton.IsSelected || ApperancesButton.IsSelected)
      {
        _viewModel.ToggleMultiselectCommand.Execute(null);
      }
    }
    #endregion

    #region IContext

    /// <summary>
    /// An embedded instance does not claim the active view type. The album selection handler is
    /// appended to both lists so their selection keeps SelectedAlbum current.
    /// </summary>
    private void Page_Loaded(object sender, RoutedEventArgs e)
    {
      if (!IsEmbedded)
      {
        GlobalViewStates.ActiveViewType = ViewTypes.ArtistDetails;
        EventAggregator.Publish(new ViewChangedEvent());
      }

      this.DiscographyLb.AlbumSelectedAction = this.DiscographyLb.AlbumSelectedAction +
                                               OnAlbumSelectedAction;
      this.AppearancesLb.AlbumSelectedAction = this.AppearancesLb.AlbumSelectedAction + OnAlbumSelectedAction;

      DiscographyLb.DataContext = _viewModel;
    }

    /// <summary>
    /// Stops a pending resize render from running after the page leaves the visual tree.
    /// </summary>
    private void Page_OnUnloaded(object sender, RoutedEventArgs e)
    {
      _timer.Stop();
    }
    #endregion

    #region operational
    /// <summary>
    /// Runs synchronously despite the Task; it searches by artist name, not id, and includes
    /// remixes according to the global option. The artist must be set before calling it.
    /// </summary>
    private async Task<List<HeliumTrack>> UpdateAllTracksFromArtist()
    {
      await Task.CompletedTask;

      return TrackViewBusiness.AllTracksFromArtist(
        _viewModel.Artist.ArtistName,
        HeliumGlobal.Instance.IncludeRemixesInAllTracks,
        true);
    }

    /// <summary>
    /// Reloads the shown artist from the store after deletes and renames. A vanished artist is
    /// cleared and the page goes back. Otherwise the lists, genres, tracks, relations and insights
    /// are rebuilt, and insights are forced to rebuild so the diagram gets fresh groups.
    /// </summary>
    public async Task Rebind()
    {
      if (_viewModel.Artist == null)
      {
        return;
      }

      var artists = await ArtistViewBusiness.GetSpecificArtist(_viewModel.Artist.ArtistId);
      // GetSpecificArtist returns a list; an empty list means the artist no longer exists.
      if (artists.Count == 0)
      {
        // The gone artist is dropped, so a later event of the same removal does not go back again.
        _viewModel.Artist = null;
        GeneralAppHelpers.GetMainWindow.GoBackOrDefault(true);
        return;
      }

      // Old content is unloaded before the refreshed collections are bound.
      AppearancesLb.UnloadContent();
      DiscographyLb.UnloadContent();

      _viewModel.Artist = artists.First();
      await _viewModel.RefreshAsync(_viewModel.Artist);

      GenresLinkControl.Genres = _viewModel.GenresForArtist;

      DiscographyLb.SetItemSource(_viewModel.AlbumsCollection);
      AppearancesLb.SetItemSource(_viewModel.AppearancesCollection);

      var tracks = await UpdateAllTracksFromArtist();
      _viewModel.AllTracksFromArtist = tracks.ToObservableCollection();
      AllTracksButton.Visibility = _viewModel.HasAllTracks ? Visibility.Visible : Visibility.Collapsed;

      // Relations must be reloaded before insights, since the insights load builds the diagram's
      // groups.
      _viewModel.ArtistRelations =
        await ArtistViewBusiness.GetRelationsForArtistAsync(_viewModel.Artist.ArtistId);

      _viewModel.ResetInsightsState();
      await _viewModel.LoadArtistInsightsAsync(_viewModel.Artist.ArtistId, forceRebuild: true);

      RebuildVisibleRelationsDiagram();
    }

    /// <summary>
    /// Rebinds the lists and genres to collections the view model already holds, without reading
    /// the store.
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
    /// Each call cancels the previous token source and makes a new one. OperationCanceledException
    /// is swallowed, while any other exception reaches the caller.
    /// </summary>
    private async Task RefreshViewModelAsync(HeliumArtist artist)
    {

      // Disposing right after Cancel is only safe because nothing else in this class keeps a
      // reference to the old source.
      _refreshCts.Cancel();
      _refreshCts.Dispose();
      _refreshCts = new CancellationTokenSource();

      if (_refreshCts.Token.IsCancellationRequested)
      {
        return;
      }

      try
      {
        await _viewModel.RefreshAsync(artist);
      }
      catch (OperationCanceledException)
      {
        // Expected when overlapping refreshes are canceled.
      }
    }

    /// <summary>
    /// Remembers the open tab, hides the albums area while loading, then resolves the artist from
    /// the cache or as an album artist. An unknown id returns with the area still hidden. Data
    /// loading and tab selection run on the dispatcher, and the background and picture are applied
    /// afterwards.
    /// </summary>
    public async Task ArtistSelected(int artistId)
    {
      var previousTab = GetSelectedTab();
      DiscographyLb.UnloadContent();
      AppearancesLb.UnloadContent();

      var swHard = new Stopwatch();
      swHard.Start();

      var sw = new Stopwatch();
      sw.Start();

      AlbumsRoot.Visibility = Visibility.Collapsed;

      if (!IsEmbedded)
      {
        GlobalViewStates.ActiveViewType = ViewTypes.ArtistDetails;
        await EventAggregator.PublishAsync(new ViewChangedEvent());
      }

      // cached
      var artist = ArtistViewBusiness.GetArtistByIdFromCache(artistId)
                   ?? ArtistViewBusiness.GetSpecificAlbumArtist(artistId);
      // An unknown id returns before any view model state changes, so the previous artist's data
      // stays in place.
      if (artist == null)
      {
        return;
      }

      // If loading the background options fails, _options keeps the previous artist's value.
      try
      {
        if (artist != null)
        {
          _options = ArtistViewBusiness.GetBackgroundPictureOptions(artist.ArtistId);
        }
      }
      catch (Exception ex)
      {
        Log.Warning("ArtistDetailsGetBackgroundPicture: " + ex.Message + ", st:" + ex.StackTrace);
      }

      // Stored globally, so the last visited artist can be found again elsewhere.
      _viewModel.Artist = artist;
      HeliumGlobal.Instance.LastArtistId = artistId;

      // Tracks are loaded before the dispatcher block, which hands them to the tracks page.
      var tracks = await UpdateAllTracksFromArtist();
      _viewModel.AllTracksFromArtist = tracks.ToObservableCollection();

      sw.Restart();

      // InvokeAsync with a Task-returning lambda yields an operation whose result is that Task.
      // The first await gets the Task, and the second waits until the lambda's own awaits have
      // finished.
      await await GeneralAppHelpers.CurrentDispatcher.InvokeAsync<Task>(async () =>
      {
        _tracksPage.UpdateItemSource(_viewModel.AllTracksFromArtist);
        _tracksPage.Rebind(true, true);

        // Relations are set before RefreshViewModelAsync so the view model's relation flags are
        // current when SelectPreferredTab runs.
        _viewModel.ArtistRelations = await ArtistViewBusiness.GetRelationsForArtistAsync(artistId);

        _viewModel.ResetInsightsState();
        // The biography comes from stored data, so the Insights tab can show it without waiting
        // for the insights load.
        _viewModel.CachedBio = ArtistViewBusiness.GetBiography(artist.ArtistId, false);
        _viewModel.HasBiography = !string.IsNullOrEmpty(_viewModel.CachedBio);

        await RefreshViewModelAsync(artist);

        // Not awaited, so the tab is chosen without waiting. SelectRelationsDiagram relies on
        // DiagramReadyCallback to draw once the load finishes.
        _viewModel.LoadArtistInsightsAsync(artistId);

        // Runs after the refresh so the Has flags describe the new artist, not the previous one.
        SelectPreferredTab(previousTab);

        GenresLinkControl.Genres = _viewModel.GenresForArtist;

        FavButton.Visibility = Visibility.Visible;
        AllTracksButton.Visibility = _viewModel.HasAllTracks ? Visibility.Visible : Visibility.Collapsed;
        SplitterRect.Opacity = 0.35;
      });

      // Set again after the dispatcher block with the same genres, once the refresh has completed.
      GenresLinkControl.Genres = _viewModel.GenresForArtist;

      sw.Restart();

      AlbumsRoot.Visibility = Visibility.Visible;
      GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);

      // Same choice as UpdateImageSourceAction: the full background when a mode is set, otherwise
      // the top header.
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

      // The id is set before the source so picture commands and the ArtistUpdatedEvent publish in
      // the constructor act on this artist.
      ArtistImageControl.ArtistId = _viewModel.Artist.ArtistId;
      ArtistImageControl.Source = _viewModel.Artist.ArtistImage;
      AllTracksButton.Visibility = _viewModel.HasAllTracks ? Visibility.Visible : Visibility.Collapsed;

      if (HeliumGlobal.Instance.AutoDownloadArtistInfo)
      {
        // Fire and forget; the method catches and logs its own failures, so page loading never
        // waits on the network.
        _ = AutoDownloadArtistInfoIfNeededAsync(artistId);
      }
    }

    public void PerformProgrammaticSelect(int id)
    {
      AppearancesLb.SelectById(id);
    }

    public string SelectFile(string defaultPath)
    {
      return SelectPictureFileHelper.SelectFile(defaultPath);
    }
    #endregion

    public ViewModelBase ViewModel => _viewModel;

    /// <summary>
    /// The dictionary is rebuilt on each call, so it always returns the view model's current
    /// command instances.
    /// </summary>
    public RelayCommand CommandByKey(string key)
    {
      var dict = new Dictionary<string, RelayCommand>
      {
        {"EnqueueNextCommand", _viewModel.EnqueueNextCommand},
        {"EnqueueLastCommand", _viewModel.EnqueueLastCommand},
        {"AddToPlaylistCommand", _viewModel.AddToPlaylistCommand},
        {"TagEditorCommand", _viewModel.TagEditorCommand},
        {"RenameAlbumCommand", _viewModel.RenameAlbumCommand},
        {"ChangePictureCommand", _viewModel.ChangePictureCommand},
        {"DownloadAlbumPictureCommand", _viewModel.DownloadAlbumPictureCommand},
        {"ClearPictureCommand", _viewModel.ClearPictureCommand},
        {"ViewOriginalCommand", _viewModel.ViewOriginalCommand},
        {"SaveAlbumPictureToTagsCommand", _viewModel.SaveAlbumPictureToTagsCommand},
        {"ExploreFolderCommand", _viewModel.ExploreFolderCommand},
        {"BrowseFolderInMeCommand", _viewModel.BrowseFolderInMeCommand},
        {"DeleteCommand", _viewModel.DeleteCommand},
        {"EditReviewCommand", _viewModel.EditReviewCommand},
        {"ToggleMultiselectCommand", _viewModel.ToggleMultiselectCommand},
        {"SelectAllCommand", _viewModel.SelectAllCommand},
        {"SelectNoneCommand", _viewModel.SelectNoneCommand},
        {"LoadAlbumPictureFromTags", _viewModel.LoadAlbumPictureFromTagsCommand},
        {"AssignToVolume", _viewModel.AssignAlbumToVolumeCommand},
        {"ResetVolume", _viewModel.ResetAlbumVolumeCommand},
        {"SetAlbumRatingCommand", _viewModel.SetAlbumRatingCommand}
      };

      // An unknown key returns null. Some keys differ from the command names, such as
      // "AssignToVolume".
      return dict.TryGetValue(key, out var command) ? command : null;
    }

    /// <summary>
    /// Tracks come from the tracks page on the All tracks tab and from the view model on every
    /// other tab.
    /// </summary>
    public IEnumerable<INeonTrack> SelectedNeonTracks
    {
      get
      {
        if (!AllTracksButton.IsSelected)
        {
          return _viewModel.SelectedNeonTracks;
        }
        return _tracksPage.SelectedNeonTracks;
      }
    }

    /// <summary>
    /// Returns the whole album list of the open tab, not just the selected albums. Every tab except
    /// Appearances gives the discography.
    /// </summary>
    public IEnumerable<INeonAlbum> SelectedNeonAlbums
    {
      get
      {
        return ApperancesButton.IsSelected
          ? _viewModel.Apperances
          : _viewModel.Albums;
      }
    }

    /// <summary>
    /// A one-item list of the shown artist, which is null when no artist is loaded.
    /// </summary>
    public IEnumerable<INeonArtist> SelectedNeonArtists
    {
      get { return new List<HeliumArtist> { _viewModel.Artist }; }
    }

    public INeonAlbum SelectedAlbum => _viewModel.SelectedAlbum;
    public RelayCommand ActiveExecScriptCommand => _viewModel.ExecScriptCommand;
    public RelayCommand ActiveSetReleaseTypeCommand => _viewModel.SetReleaseTypeCommand;
    public bool IsEmbedded { get; set; }

    /// <summary>
    /// Built fresh on each read. The album tabs query the store once per album, so the cost grows
    /// with the number of albums, while Insights and Relations return an empty list.
    /// </summary>
    public IMFileList AllFilesInView
    {
      get
      {
        var fileTupleList = new IMFileList();

        if (ApperancesButton.IsSelected)
        {
          foreach (var album in _viewModel.Apperances)
          {
            // Reading tracks from the store gives every track of each album, not only the ones
            // shown in the list.
            var tracks = AlbumViewBusiness.GetTracksForAlbum(album.AlbumId);
            foreach (var track in tracks)
            {
              fileTupleList.AddItem(track.FullFilename, track.DetailId, true);
            }
          }
        }
        else if (DiscographyButton.IsSelected)
        {
          foreach (var album in _viewModel.Albums)
          {
            var tracks = AlbumViewBusiness.GetTracksForAlbum(album.AlbumId);
            foreach (var track in tracks)
            {
              fileTupleList.AddItem(track.FullFilename, track.DetailId, true);
            }
          }
        }
        else if (AllTracksButton.IsSelected)
        {
          foreach (var track in _viewModel.AllTracksFromArtist)
          {
            fileTupleList.AddItem(track.FullFilename, track.DetailId, true);
          }
        }
        return fileTupleList;
      }
    }

    public bool CanSelectColumns()
    {
      return AllTracksButton.IsSelected;
    }

    public void InvokeSelectColumns()
    {
      if (AllTracksButton.IsSelected)
      {
        _tracksPage.InvokeSelectColumns();
      }
    }

    /// <summary>
    /// With multi-select on and at least one album flagged, returns the flagged albums from both
    /// lists. Otherwise returns every album of both lists: for example, 3 albums and 2 appearances
    /// with none flagged give 5.
    /// </summary>
    public async Task<IEnumerable<HeliumAlbum>> SelectedAlbumsAsync()
    {
      var albums = new List<HeliumAlbum>();

      // The flagged albums are added only in multi-select mode, so without it the selection flags
      // are ignored.
      if (HeliumGlobal.Instance.MultiSelectAlbums)
      {
        albums.AddRange(_viewModel.Albums.Where(x => x.IsSelected));
        albums.AddRange(_viewModel.Apperances.Where(x => x.IsSelected));
        if (albums.Count > 0)
        {
          return albums;
        }
      }

      foreach (var album in _viewModel.Albums)
      {
        albums.Add(album);
      }
      foreach (var album in _viewModel.Apperances)
      {
        albums.Add(album);
      }

      return await Task.FromResult(albums);
    }

    public async Task<IEnumerable<HeliumArtist>> SelectedArtistsAsync()
    {
      return await Task.FromResult(new List<HeliumArtist>
      {
        _viewModel.Artist
      });
    }

    #region visual operations
    /// <summary>
    /// Needs an artist and a background mode other than None. The brush is made for InnerBorder's
    /// current size, which is why the resize timer calls this again.
    /// </summary>
    private void RenderBackground()
    {
      if (_viewModel?.Artist == null)
      {
        return;
      }

      if (_options.PictureOptions == BackgroundPictureModes.None)
      {
        return;
      }

      var vb = BackgroundVisualHelper.GetBackgroundBrush(
        _viewModel.Artist.ArtistPicturePath,
        _viewModel.Artist.ArtistImage,
        InnerBorder,
        _options);

      InnerBorder.Background = vb;
      // HasBackgroundImage becomes false when the helper returns no brush, for example when there
      // is no picture to use.
      _viewModel.HasBackgroundImage = vb != null;
    }

    /// <summary>
    /// Makes the page and album root transparent so InnerBorder's picture shows through.
    /// RestoreBackground undoes exactly these steps, so an element added to one list also needs
    /// adding to the other.
    /// </summary>
    private void CreateBackground()
    {
      // set transparency of some main structures
      PageRoot.Background = new SolidColorBrush(Colors.Transparent);
      AlbumsRoot.Background = new SolidColorBrush(Colors.Transparent);
      var mainColor = Telerik.Windows.Controls.VisualStudio2013Palette.Palette.MainColor;
      // Alpha 0x33 is 51 of 255, about 20 percent, so the lists get a faint tint of the theme
      // colour over the picture.
      var bgColor = Color.FromArgb(0x33, mainColor.R, mainColor.G, mainColor.B);
      DiscographyLb.Background = new SolidColorBrush(bgColor);
      AppearancesLb.Background = new SolidColorBrush(bgColor);

      // Text-like elements and the picture get different effects, so they stay readable over the
      // background.
      var dropEffectText = BackgroundVisualHelper.GetDropEffectTextualElements;
      var dropEffectImage = BackgroundVisualHelper.GetDropEffectImageElements;
      RatingImage.Effect = dropEffectText;
      FavButton.Effect = dropEffectText;
      SimilarButton.Effect = dropEffectText;
      AkaButton.Effect = dropEffectText;
      InfluencedByButton.Effect = dropEffectText;
      FollowersButton.Effect = dropEffectText;
      SeeAlsoButton.Effect = dropEffectText;
      PerformedSongsByButton.Effect = dropEffectText;
      GroupMembersButton.Effect = dropEffectText;
      MemberOfButton.Effect = dropEffectText;
      DiscographyButton.Effect = dropEffectText;
      ApperancesButton.Effect = dropEffectText;
      AllTracksButton.Effect = dropEffectText;
      InsightsButton.Effect = dropEffectText;
      ArtistImageControl.Effect = dropEffectImage;
      OptContainer.Effect = dropEffectText;
      ToggleHeaderButton.Effect = dropEffectText;
      OptContainerEx.Effect = dropEffectText;
      ToggleHeaderButtonExp.Effect = dropEffectText;

      // The tracks page switches its row selector to the transparent style to match.
      _tracksPage.SetTransparentSelector();
    }

    /// <summary>
    /// Puts back the opaque theme colours, removes every effect set by CreateBackground and marks
    /// the view model as having no background image.
    /// </summary>
    private void RestoreBackground()
    {
      InnerBorder.Background = null;
      if (_viewModel != null)
      {
        _viewModel.HasBackgroundImage = false;
      }

      PageRoot.Background = new SolidColorBrush(Telerik.Windows.Controls.VisualStudio2013Palette.Palette.MainColor);
      AlbumsRoot.Background = new SolidColorBrush(Telerik.Windows.Controls.VisualStudio2013Palette.Palette.MainColor);
      var bgColor = Telerik.Windows.Controls.VisualStudio2013Palette.Palette.MainColor;
      DiscographyLb.Background = new SolidColorBrush(bgColor);
      AppearancesLb.Background = new SolidColorBrush(bgColor);

      RatingImage.Effect = null;
      FavButton.Effect = null;
      SimilarButton.Effect = null;
      AkaButton.Effect = null;
      InfluencedByButton.Effect = null;
      FollowersButton.Effect = null;
      SeeAlsoButton.Effect = null;
      PerformedSongsByButton.Effect = null;
      GroupMembersButton.Effect = null;
      MemberOfButton.Effect = null;
      DiscographyButton.Effect = null;
      ApperancesButton.Effect = null;
      AllTracksButton.Effect = null;
      InsightsButton.Effect = null;
      ArtistImageControl.Effect = null;
      OptContainer.Effect = null;
      ToggleHeaderButton.Effect = null;
      OptContainerEx.Effect = null;
      ToggleHeaderButtonExp.Effect = null;

      // The tracks page switches back to the opaque selector to match.
      _tracksPage.SetOpaqueSelector();
    }
    #endregion

    #region visual events
    /// <summary>
    /// Tests the global background mode rather than this artist's _options, so it depends on the
    /// global setting alone.
    /// </summary>
    private void InnerBorder_OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
      if (HeliumGlobal.Instance.BackgroundPictureMode == BackgroundPictureModes.None)
      {
        return;
      }

      // The discography grid's width is passed to the view model on every resize, before the
      // render is debounced.
      _viewModel.ActiveWidth = DiscographyGrid.ActualWidth;
      // Stopping before starting restarts the full 500 ms wait on every size change.
      _timer.Stop();
      _timer.Start();
    }
    #endregion

    public string StatusbarText
    {
      get
      {
        if (DiscographyButton.IsSelected)
        {
          return GeneralAppHelpers.GenericAlbumStatus(_viewModel.Albums.Count, null);
        }

        if (ApperancesButton.IsSelected)
        {
          return GeneralAppHelpers.GenericAlbumStatus(_viewModel.Apperances.Count, null);
        }

        if (AllTracksButton.IsSelected)
        {
          // The track status uses the tracks page's grid for the selection and the artist's full
          // track count.
          return GeneralAppHelpers.GenericTracklistStatus(_tracksPage.TracksControl.RadGridView,
            _viewModel.AllTracksFromArtist.Count,
            _tracksPage.GetTotalDuration,
            _tracksPage.GetSelectedDuration);
        }

        return string.Empty;
      }
    }

    public void ToggleQuickTagEditor(bool change = true)
    {
      _tracksPage.ToggleQuickTagEditor(change);
    }

    /// <summary>
    /// Makes the visible list its own focus scope before focusing it, so keyboard focus lands in
    /// the list.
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
    /// Unloads both lists and the tracks page and clears the appearances collection; the
    /// discography collection is not cleared here.
    /// </summary>
    public void UnloadContent()
    {
      AppearancesLb.UnloadContent();
      DiscographyLb.UnloadContent();
      // The appearances are emptied here, and ArtistSelected reloads them through
      // RefreshViewModelAsync.
      _viewModel.Apperances.Clear();
      _tracksPage.UnloadContent();
    }

    public void UndoChanges()
    {
      // not applicable here
    }

    public string SelectedFolder => string.Empty;

    /// <summary>
    /// Rebuilt on every opening, so plugin and script lists are always current. The first item
    /// passes no plugin name, which makes the plugin engine use the globally selected set of
    /// plugins.
    /// </summary>
    private void ArtistDownloadButton_DropDownOpening(object sender, RoutedEventArgs e)
    {
      var ctx = new RadContextMenu { StaysOpen = false };
      var mi = new RadMenuItem
      {
        Header = TranslationHelper.GetString("AllPlugins", StringCasing.Normal),
        Tag = 0
      };
      // Fire and forget; ExecuteDownloadArtistInfoAsync reports its own errors.
      mi.Click += (_, _) =>
      {
        _ = ExecuteDownloadArtistInfoAsync(null);
      };
      ctx.Items.Add(mi);

      // A separator and item are added only when there is something to list after them.
      mi = AddArtistDownloadPluginsToContextMenu(ctx, mi);
      AddArtistDownloadScriptsToContextMenu(ctx, mi);

      this.ArtistDownloadButton.DropDownContent = ctx;
    }

    /// <summary>
    /// Adds one item per plugin that supports artist info. The counter advances for every plugin,
    /// including unsupported ones, so a Tag is the plugin's position starting at 1. For plugins A
    /// (supports), B (does not) and C (supports), the Tags are 1 and 3.
    /// </summary>
    private RadMenuItem AddArtistDownloadPluginsToContextMenu(RadContextMenu ctx, RadMenuItem mi)
    {
      var engine = ServiceLocator.Instance.HeliumDownloadPluginEngine;
      // Starts at 1 because Tag 0 belongs to the all-plugins item.
      int pluginId = 1;

      if (engine.AvailablePlugins.Any(x => x.SupportsArtistInformation))
      {
        ctx.Items.Add(new RadMenuSeparatorItem());

        foreach (var plugin in engine.AvailablePlugins)
        {
          if (plugin.SupportsArtistInformation)
          {
            mi = new RadMenuItem
            {
              Header = plugin.PluginName,
              Tag = pluginId,
            };

            mi.Click += (_, _) =>
            {
              _ = ExecuteDownloadArtistInfoAsync(plugin.PluginName);
            };
            ctx.Items.Add(mi);
          }

          // Advances outside the support check, so Tags keep matching positions in
          // AvailablePlugins.
          pluginId++;
        }
      }

      // Returns the last item added, or the one passed in when none was.
      return mi;
    }

    /// <summary>
    /// Scripts appear only for two picture download modes, 0 and 2. Each item's Tag holds the
    /// script key and its header the script's display name.
    /// </summary>
    private RadMenuItem AddArtistDownloadScriptsToContextMenu(RadContextMenu ctx, RadMenuItem mi)
    {
      if (HeliumGlobal.Instance.PictureDownloadMode == 0 ||
          HeliumGlobal.Instance.PictureDownloadMode == 2)
      {
        // Only artist-info scripts are listed.
        var availableScripts = _downloaderEngine.GetAllScripts(ScriptType.ScriptTypeArtistInfo, false);
        if (availableScripts.Count > 0)
        {
          ctx.Items.Add(new RadMenuSeparatorItem());
          foreach (var scriptKey in availableScripts.Keys)
          {
            mi = new RadMenuItem
            {
              Header = availableScripts[scriptKey],
              Tag = scriptKey
            };
            mi.Click += ArtistDownloadWithScript_OnClick;
            ctx.Items.Add(mi);
          }
        }
      }
      return mi;
    }

    /// <summary>
    /// An async void handler, so every exception is caught here and shown on the UI thread instead
    /// of escaping to the dispatcher.
    /// </summary>
    private async void ArtistDownloadWithScript_OnClick(object sender, RoutedEventArgs e)
    {
      if (_viewModel.Artist == null)
      {
        return;
      }

      try
      {
        var artistTitle = _viewModel.Artist.ArtistName;
        // The Tag set in AddArtistDownloadScriptsToContextMenu is the script key, passed as the
        // script name.
        var scriptName = (string)((RadMenuItem)sender).Tag;
        var payload = new ArtistInfoPayload(artistTitle, false);
        // The script runs synchronously on the calling thread.
        var artistInfo = _downloaderEngine.GetArtistInfo(payload, scriptName);

        if (artistInfo != null)
        {
          await ApplyAndSaveDownloadedArtistInfoAsync(artistInfo);
        }
        else
        {
          Log.Warning($"ArtistDownloadWithScript_OnClick: script returned no result for '{artistTitle}'");
        }
      }
      catch (Exception ex)
      {
        Log.Error($"ArtistDownloadWithScript_OnClick: {ex.Message}\n{ex.StackTrace}");
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
          MessageBoxWindow.ShowErrorMessage("ArtistDownloadWithScript_OnClick", ex);
        });
      }
    }

    /// <summary>
    /// Downloads artist info with one named plugin, or with the globally selected plugins when the
    /// name is null. The result is applied through an edit view model and stored, and
    /// ArtistUpdatedEvent then makes OnArtistUpdated reload this page.
    /// </summary>
    private async Task ExecuteDownloadArtistInfoAsync(string? specificPluginName)
    {
      if (_viewModel.Artist == null)
      {
        return;
      }

      // IsArtistDownloading blocks overlapping downloads; the finally block clears it on every
      // path, including the early returns inside try.
      if (_viewModel.IsArtistDownloading)
      {
        return;
      }

      try
      {
        _viewModel.IsArtistDownloading = true;

        var pe = ServiceLocator.Instance.HeliumDownloadPluginEngine;

        var vm = new EditArtistVm();
        await vm.Populate(_viewModel.Artist.ArtistId);

        if (vm.Artist == null)
        {
          Log.Warning($"ExecuteDownloadArtistInfoAsync: artist {_viewModel.Artist.ArtistId} could not be loaded.");
          return;
        }

        PluginArtist? artist;
        // A null name means all selected plugins; any other name must match a plugin exactly.
        if (specificPluginName == null)
        {
          var pluginArtist = new PluginArtist { Name = vm.Artist.ArtistName, DiscogsArtistId = vm.DiscogsArtistId };
          artist = await pe.DownloadArtistInformation(pluginArtist, HeliumGlobal.SelectedArtistInfoPlugins);
        }
        else
        {
          // An unknown plugin name ends the download without an error.
          var plugin = pe.AvailablePlugins.FirstOrDefault(x => x.PluginName == specificPluginName);
          if (plugin == null)
          {
            return;
          }

          var pluginArtist = new PluginArtist { Name = vm.Artist.ArtistName, DiscogsArtistId = vm.DiscogsArtistId };
          // A single plugin runs without a cancellation token.
          artist = await plugin.DownloadArtistInformation(pluginArtist, CancellationToken.None);
        }

        if (artist == null)
        {
          Log.Warning($"ExecuteDownloadArtistInfoAsync: no result returned for '{vm.Artist.ArtistName}'");
          return;
        }

        // The downloaded data must be set on the edit view model before StoreChanges writes it to
        // the store.
        await vm.SetDownloadedDataAsync(artist);
        await vm.StoreChanges();

        // The event comes after the store write, so the reload reads the saved values.
        await EventAggregator.PublishAsync(new ArtistUpdatedEvent
        {
          ArtistId = _viewModel.Artist.ArtistId
        });
      }
      catch (Exception ex)
      {
        Log.Error($"ExecuteDownloadArtistInfoAsync: {ex.Message}\n{ex.StackTrace}");

        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
          MessageBoxWindow.ShowErrorMessage("ExecuteDownloadArtistInfoAsync", ex);
        });
      }
      finally
      {
        _viewModel.IsArtistDownloading = false;
      }
    }

    /// <summary>
    /// Stores a result the caller has already downloaded, using the same flag and the same reload
    /// event as ExecuteDownloadArtistInfoAsync.
    /// </summary>
    private async Task ApplyAndSaveDownloadedArtistInfoAsync(PluginArtist res)
    {
      if (_viewModel.Artist == null)
      {
        return;
      }

      // When a download is already running, the result passed in is dropped without being stored.
      if (_viewModel.IsArtistDownloading)
      {
        return;
      }

      try
      {
        _viewModel.IsArtistDownloading = true;

        var vm = new EditArtistVm();
        await vm.Populate(_viewModel.Artist.ArtistId);
        await vm.SetDownloadedDataAsync(res);
        await vm.StoreChanges();

        // Trigger a full refresh so the summary tags panel,
        // header image, biography and all summary fields update immediately
        // without the user having to navigate away.
        await EventAggregator.PublishAsync(new ArtistUpdatedEvent
        {
          ArtistId = _viewModel.Artist.ArtistId
        });
      }
      catch (Exception ex)
      {
        Log.Error($"ApplyAndSaveDownloadedArtistInfoAsync: {ex.Message}\n{ex.StackTrace}");
        GeneralAppHelpers.InvokeOnUiThread(() =>
        {
          MessageBoxWindow.ShowErrorMessage("ApplyAndSaveDownloadedArtistInfoAsync", ex);
        });
      }
      finally
      {
        _viewModel.IsArtistDownloading = false;
      }
    }

    /// <summary>
    /// Runs after an artist is selected and only fills in missing info. When the stored item read
    /// below is non-empty, or the plugin or artist is missing, it stops. Failures are logged as
    /// warnings only, without an error dialog.
    /// </summary>
    private async Task AutoDownloadArtistInfoIfNeededAsync(int artistId)
    {
      if (_viewModel.IsArtistDownloading)
      {
        return;
      }

      try
      {
        var iFromGenerator = ServiceLocator.Instance.Resolve<IFromGenerator>();
        // A non-empty stored value for this artist means info was downloaded before, so nothing is
        // fetched.
        var existingProfile = await GeneralBusiness
          .GeneralBusinessFactory(ServiceLocator.Instance.Resolve<IConnectionProps>(), Log, iFromGenerator)
          .GetIdItemAsync(11, artistId);
        if (!string.IsNullOrEmpty(existingProfile))
        {
          return;
        }

        _viewModel.IsArtistDownloading = true;

        var pe = ServiceLocator.Instance.HeliumDownloadPluginEngine;
        // The plugin is found by exact name; if it is not installed, nothing happens.
        var discogsPlugin = pe.AvailablePlugins.FirstOrDefault(x => x.PluginName == "Discogs plug-in");
        if (discogsPlugin == null)
        {
          return;
        }

        var vm = new EditArtistVm();
        await vm.Populate(artistId);
        if (vm.Artist == null)
        {
          return;
        }

        var pluginArtist = new PluginArtist { Name = vm.Artist.ArtistName, DiscogsArtistId = vm.DiscogsArtistId };
        // Runs without a cancellation token, so leaving the page does not stop it.
        var artist = await discogsPlugin.DownloadArtistInformation(pluginArtist, CancellationToken.None);
        if (artist == null)
        {
          return;
        }

        await vm.SetDownloadedDataAsync(artist);
        await vm.StoreChanges();

        await EventAggregator.PublishAsync(new ArtistUpdatedEvent { ArtistId = artistId });
      }
      catch (Exception ex)
      {
        // No dialog here, because the user did not start this download.
        Log.Warning($"AutoDownloadArtistInfoIfNeededAsync: {ex.Message}");
      }
      finally
      {
        _viewModel.IsArtistDownloading = false;
      }
    }

    /// <summary>
    /// Both settings images open the same background configuration command.
    /// </summary>
    private void CogImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      _viewModel.ConfigureBgCommand.Execute(null);
    }

    private void CogImageEx_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      _viewModel.ConfigureBgCommand.Execute(null);
    }

    /// <summary>
    /// Opens the artist editor the artists page opens; once saved, ArtistUpdatedEvent makes OnArtistUpdated
    /// reload this page.
    /// </summary>
    private async void ArtistEditButton_OnClick(object sender, RoutedEventArgs e)
    {
      // Needs a shown artist and UnlockPartymode returning true.
      if (_viewModel.Artist == null || !GeneralAppHelpers.UnlockPartymode())
      {
        return;
      }

      // Captured before the dialog, so the event names the edited artist even if the page changes
      // meanwhile.
      var artistId = _viewModel.Artist.ArtistId;
      var dlg = new Features.EditArtist.NewEditArtistWindow();
      await dlg.Populate(artistId);
      if (dlg.ShowDialog() != true)
      {
        return;
      }

      await EventAggregator.PublishAsync(new ArtistUpdatedEvent { ArtistId = artistId });
    }

    /// <summary>
    /// The heart stores the artist's favourite in the library, as the script call SetArtistAsFavourite does; the
    /// shown and the cached artist follow, so the artists page filters by it.
    /// </summary>
    private void FavButton_OnClick(object sender, RoutedEventArgs e)
    {
      if (_viewModel.Artist == null || !GeneralAppHelpers.UnlockPartymode())
      {
        return;
      }

      // A null IsChecked counts as not favourite.
      var isFavourite = FavButton.IsChecked == true;
      // Written to the store first; the shown object and the cached copy are updated afterwards,
      // so later reads from either agree with it.
      ServiceLocator.Instance.Resolve<IArtistViewDal>().SetArtistFavourite(_viewModel.Artist.ArtistId, isFavourite);
      _viewModel.Artist.IsFavourite = isFavourite;
      var cached = ArtistViewBusiness.GetArtistByIdFromCache(_viewModel.Artist.ArtistId);
      if (cached != null)
      {
        cached.IsFavourite = isFavourite;
      }

      EventAggregator.Publish(new ArtistFavouriteChangedSoftEvent { ArtistId = _viewModel.Artist.ArtistId, IsFavourite = isFavourite });
    }

    /// <summary>
    /// Each relation button (its Tag names the relation) lists the artists so related on the similar-artists page.
    /// </summary>
    private void RelationButton_OnClick(object sender, RoutedEventArgs e)
    {
      if (_viewModel.Artist == null)
      {
        return;
      }

      // The Tag must spell a HeliumRelationTypes member exactly; for example "Similar" gives
      // HeliumRelationTypes.Similar. Enum.Parse throws for any other text.
      var relationType = Enum.Parse<HeliumRelationTypes>((string)((FrameworkElement)sender).Tag);
      GeneralAppHelpers.GetMainWindow.ShowSimilarArtists(_viewModel.Artist.ArtistId, _viewModel.Artist.ArtistName, relationType);
    }
    #endregion

    #region Event handlers
    /// <summary>
    /// Embedded instances ignore global artist selection, so only the main page follows it.
    /// </summary>
    private async Task OnArtistSelected(ArtistSelectedEvent data)
    {
      if (IsEmbedded)
      {
        return;
      }

      await ArtistSelected(data.ArtistId);
    }

    private void OnBpmUpdated(BpmUpdatedEvent data)
    {
      _tracksPage.UpdateBpmForTrack(data.DetailId);
    }

    /// <summary>
    /// Any rating change reloads the shown artist and both album lists, whatever the event names.
    /// </summary>
    private async Task OnRatingChanged(RatingChangedEvent data)
    {
      if (_viewModel.Artist == null)
      {
        return;
      }

      var album = await ArtistViewBusiness.GetSpecificArtist(_viewModel.Artist.ArtistId);

      if (album == null || album.Count == 0)
      {
        return;
      }

      var content = album.First();

      if (content == null)
      {
        return;
      }

      _viewModel.Artist = album.First();
      await RefreshViewModelAsync(_viewModel.Artist);
      DiscographyLb.SetItemSource(_viewModel.AlbumsCollection);
      AppearancesLb.SetItemSource(_viewModel.AppearancesCollection);
    }

    /// <summary>
    /// Reloads this artist's options. Without an artist the previous _options are kept, and the
    /// background is redrawn in the matching style.
    /// </summary>
    private void OnBackgroundOptionsUpdated(BackgroundOptionsUpdatedEvent data)
    {
      _tracksPage.UpdateOptions();

      // The null-conditional check also covers a call before the view model exists.
      if (_viewModel?.Artist != null)
      {
        _options = ArtistViewBusiness.GetBackgroundPictureOptions(_viewModel.Artist.ArtistId);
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

    /// <summary>
    /// Same as OnBackgroundOptionsUpdated, plus a shortcut rebind, since general options may change
    /// key bindings.
    /// </summary>
    private void OnOptionsUpdated(OptionsUpdatedEvent data)
    {
      _tracksPage.UpdateOptions();
      // Must run on every options change, since BindShortCuts clears all bindings first.
      BindShortCuts();

      if (_viewModel?.Artist != null)
      {
        _options = ArtistViewBusiness.GetBackgroundPictureOptions(_viewModel.Artist.ArtistId);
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

    /// <summary>
    /// The event may arrive off the UI thread, so the refresh is moved onto it.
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
    /// Rebind may navigate away when the deletion removed the artist's last items.
    /// </summary>
    private async Task OnAlbumDeleted(AlbumDeletedEvent data)
    {
      if (_viewModel.Artist != null)
      {
        await Rebind();
      }
    }

    private async Task OnAlbumsDeleted(AlbumsDeletedEvent data)
    {
      if (_viewModel.Artist != null)
      {
        await Rebind();
      }
    }

    private void OnRedrawAlbumView(RedrawAlbumViewEvent data)
    {
      DiscographyLb.RefreshItems();
      AppearancesLb.RefreshItems();
    }

    /// <summary>
    /// Only the track list is refreshed; tagging does not rebuild the album lists here.
    /// </summary>
    private async Task OnFilesTagged(FilesTaggedEvent data)
    {
      if (_viewModel.Artist == null)
      {
        return;
      }

      var tracks = await UpdateAllTracksFromArtist();
      _viewModel.AllTracksFromArtist = tracks.ToObservableCollection();
      // The new track list is handed to the tracks page on the UI thread.
      GeneralAppHelpers.InvokeOnUiThread(() =>
      {
        _tracksPage.UpdateItemSource(_viewModel.AllTracksFromArtist);
        _tracksPage.Rebind(true, true);
      });
    }

    /// <summary>
    /// Only the list for the current mode is refreshed. When the All tracks tab is open, the list
    /// of the last album tab opened is still refreshed.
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

    private void OnAlbumCollectionChangedUpdatedIdOnly(AlbumCollectionChangedUpdatedIdOnlyEvent data)
    {
      var album = _viewModel.Albums.FirstOrDefault(x => x.AlbumId == data.AlbumId);
      if (album != null)
      {
        album.AlbumId = album.AlbumId;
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

    private async Task OnArtistNameChanged(ArtistNameChangedEvent data)
    {
      if (_viewModel.Artist != null)
      {
        await Rebind();
      }
    }

    private async Task OnAlbumNameChanged(AlbumNameChangedEvent data)
    {
      if (_viewModel.Artist != null)
      {
        await Rebind();
      }
    }

    private async Task OnTracksRemoved(TracksRemovedEvent data)
    {
      if (_viewModel.Artist != null)
      {
        await Rebind();
      }
    }

    /// <summary>
    /// Applies only when another view is active, so this page's hidden tracks page follows the
    /// change.
    /// </summary>
    private void OnQuickTagEditorChanged(QuickTagEditorChangedEvent data)
    {
      if (GlobalViewStates.ActiveViewType != ViewTypes.ArtistDetails)
      {
        this.ToggleQuickTagEditor(false);
      }
    }

    /// <summary>
    /// Copies the width another view stored globally into the hidden tracks page's quick tag
    /// column.
    /// </summary>
    private void OnQuickTagEditorResized(QuickTagEditorResizedEvent data)
    {
      if (GlobalViewStates.ActiveViewType != ViewTypes.ArtistDetails)
      {
        _tracksPage.QtColumnDef.Width = new GridLength(HeliumGlobal.Instance.MyComputerQtWidth);
      }
    }

    private void OnQuickTagEditorTemplateChanged(QuickTagEditorTemplateChangedEvent data)
    {
      _tracksPage.QuickTagUserControl.Populate();
    }

    /// <summary>
    /// Redraws the diagram when a normal, not forced, insights load finishes for the shown artist,
    /// while the diagram is visible and has groups. Forced loads are skipped, since Rebind and
    /// OnArtistUpdated redraw through RebuildVisibleRelationsDiagram.
    /// </summary>
    private void OnArtistInsightsLoaded(ArtistInsightsLoadedEvent data)
    {
      if (data.ForceRebuild)
      {
        return;
      }

      if (_viewModel.Artist?.ArtistId != data.ArtistId)
      {
        return;
      }

      if (RelationsDiagramGrid.Visibility != Visibility.Visible)
      {
        return;
      }

      if (_viewModel.RelationGroups.Count == 0)
      {
        return;
      }

      // If the diagram does not yet hold this artist, it is filled; otherwise it is only recentred
      // on the artist.
      var artist = _viewModel.Artist;
      var center = new ArtistRelationItem
      {
        ArtistId = artist.ArtistId,
        ArtistName = artist.ArtistName,
        ArtistPicturePath = artist.ArtistPicturePath ?? string.Empty
      };

      if (data.ForceRebuild || !ArtistRelationsDiagramControl.ContainsArtist(artist.ArtistId))
      {
        ArtistRelationsDiagramControl.SetData(_viewModel.RelationGroups, center);
      }
      else
      {
        ArtistRelationsDiagramControl.RecenterOn(artist.ArtistId);
      }

      ArtistRelationsSidePanelControl.SetData(artist.ArtistName, _viewModel.RelationGroups.ToList());
    }

    /// <summary>
    /// Reacts only to the shown artist. It takes the cached copy, or falls back to the store, then
    /// refreshes the picture, background, relations, biography, lists and insights, and redraws a
    /// visible diagram.
    /// </summary>
    private async Task OnArtistUpdated(ArtistUpdatedEvent data)
    {
      if (_viewModel.Artist == null)
      {
        return;
      }

      if (data.ArtistId != _viewModel.Artist.ArtistId)
      {
        return;
      }

      // The cache is tried first; the store is read only when the cache has no entry for this id.
      var updatedArtist = ServiceLocator.Instance.Resolve<IHeliumArtistCache>().GetById(data.ArtistId);
      if (updatedArtist == null)
      {
        var artists = await ArtistViewBusiness.GetSpecificArtist(_viewModel.Artist.ArtistId);

        if (artists == null)
        {
          return;
        }

        if (artists.Count == 0)
        {
          return;
        }

        var db = artists.First();
        if (db == null)
        {
          return;
        }

        updatedArtist = db;
      }

      _viewModel.Artist = null;             // reset first to force a change notification
      _viewModel.Artist = updatedArtist;
      // A null image is passed on as an empty string, so the picture control and backgrounds are
      // always updated.
      _viewModel.UpdateImageSourceAction?.Invoke(updatedArtist.ArtistImage ?? string.Empty);
      _viewModel.UpdateBackgroundPictureAction?.Invoke();
      _viewModel.ArtistRelations = await ArtistViewBusiness.GetRelationsForArtistAsync(data.ArtistId);
      // Both fields get the new text: Biography feeds the insights control below, and CachedBio is
      // what SelectInsights shows later.
      _viewModel.Biography = ArtistViewBusiness.GetBiography(updatedArtist.ArtistId, false);
      _viewModel.CachedBio = _viewModel.Biography;

      // Runs after the artist swap, so the lists are rebuilt from the updated artist.
      await RefreshViewModelAsync(_viewModel.Artist);

      DiscographyLb.SetItemSource(_viewModel.AlbumsCollection);
      AppearancesLb.SetItemSource(_viewModel.AppearancesCollection);

      ArtistInsightsControl.SetBiography(_viewModel.Biography);

      // Insights state is reset before a forced load so the new relation groups replace the old
      // ones.
      _viewModel.ResetInsightsState();
      await _viewModel.LoadArtistInsightsAsync(data.ArtistId, forceRebuild: true);

      RebuildVisibleRelationsDiagram();
    }

    /// <summary>
    /// Acts only while the diagram is visible. An artist already in the diagram gets its node
    /// updated and expanded, and otherwise the diagram is filled anew.
    /// </summary>
    private void RebuildVisibleRelationsDiagram()
    {
      if (RelationsDiagramGrid.Visibility == Visibility.Visible &&
          _viewModel.Artist != null &&
          _viewModel.RelationGroups.Count > 0)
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
        // Cleared only after a redraw. While the diagram is hidden, the flag keeps its value for
        // SelectRelationsDiagram to use up.
        _viewModel.DiagramNeedsRebuild = false;
      }
    }
    #endregion
  }
}
