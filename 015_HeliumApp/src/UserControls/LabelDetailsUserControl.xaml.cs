/*
 * Shows one record label's details in four tabs (discography, all tracks, biography and
 * sublabels), switched by four buttons that each select themselves, show one grid and hide the
 * other three. A LabelSelected broadcast loads the label through the label business service and
 * refreshes LabelDetailsVm. It then pushes the resulting albums, tracks and sublabels into the
 * album view model, the embedded tracks page and the two list boxes. Other broadcasts reload the
 * label's tracks, adjust the quick tag editor or redraw the album list. The interface members the
 * main window calls route to the tracks page while All Tracks is active, and otherwise to the
 * album view model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.Abstractions.Types;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.App.ViewModels;
using Helium.Business.Interfaces;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using GiveFeedbackEventArgs = Telerik.Windows.DragDrop.GiveFeedbackEventArgs;
using EventTypes = Helium.App.Types.EventTypes;
using Helium.Models;


namespace Helium.App.UserControls
{
    public partial class LabelDetailsUserControl : HelpBaseUserControl, IEventListener, ISelectionPropagator, ISelectFile,
        IActiveView, IStatusbar, IActiveVm, IContentUnloader
    {
        /// <summary>
        /// Drives the discography grid and all album commands; it receives the label's album
        /// collection on every load or rebind.
        /// </summary>
        private readonly AlbumViewModel _albumVm;
        /// <summary>
        /// Shared instance taken from application resources; it backs the sublabels grid and
        /// receives the label's sublabel collection.
        /// </summary>
        private readonly LabelViewVm _labelViewVm;
        /// <summary>
        /// Page-level view model and DataContext; it holds the loaded label, its albums, tracks and
        /// sublabels, and the current album and sublabel selection.
        /// </summary>
        private readonly LabelDetailsVm _vm;
        /// <summary>
        /// Created with the field, before the constructor body runs, so it already exists when the
        /// constructor configures it and places it in TracksContentPresenter.
        /// </summary>
        private readonly TracksPageUserControl _tracksPage = new("ArtistDetailsPage");

        public LabelDetailsUserControl()
        {
            InitializeComponent();

            // The control passes itself for both constructor arguments of the view model.
            _vm = new LabelDetailsVm(this, this);

            // Each of the four handlers keeps the same rule: exactly one button selected and only
            // its grid visible. Hidden rather than Collapsed keeps the other grids' layout space.
            // The status bar is refreshed last because StatusbarText depends on which button is
            // selected.
            DiscographyButton.OnSelected += (sender, args) =>
            {
                DiscographyButton.IsSelected = true;
                AllTracksButton.IsSelected = false;
                BiographyButton.IsSelected = false;
                SublabelsButton.IsSelected = false;
                DiscographyGrid.Visibility = Visibility.Visible;
                AllTracksGrid.Visibility = Visibility.Hidden;
                BiographyGrid.Visibility = Visibility.Hidden;
                SublabelsGrid.Visibility = Visibility.Hidden;
                GeneralAppHelpers.GetMainWindow.UpdateStatusBar();
            };

            AllTracksButton.OnSelected += (sender, args) =>
            {
                DiscographyButton.IsSelected = false;
                AllTracksButton.IsSelected = true;
                BiographyButton.IsSelected = false;
                SublabelsButton.IsSelected = false;
                DiscographyGrid.Visibility = Visibility.Hidden;
                AllTracksGrid.Visibility = Visibility.Visible;
                BiographyGrid.Visibility = Visibility.Hidden;
                SublabelsGrid.Visibility = Visibility.Hidden;
                GeneralAppHelpers.GetMainWindow.UpdateStatusBar();
            };

            BiographyButton.OnSelected += (sender, args) =>
            {
                DiscographyButton.IsSelected = false;
                AllTracksButton.IsSelected = false;
                BiographyButton.IsSelected = true;
                SublabelsButton.IsSelected = false;
                DiscographyGrid.Visibility = Visibility.Hidden;
                AllTracksGrid.Visibility = Visibility.Hidden;
                BiographyGrid.Visibility = Visibility.Visible;
                SublabelsGrid.Visibility = Visibility.Hidden;
                GeneralAppHelpers.GetMainWindow.UpdateStatusBar();
            };
            SublabelsButton.OnSelected += (sender, args) =>
            {
                DiscographyButton.IsSelected = false;
                AllTracksButton.IsSelected = false;
                BiographyButton.IsSelected = false;
                SublabelsButton.IsSelected = true;
                DiscographyGrid.Visibility = Visibility.Hidden;
                AllTracksGrid.Visibility = Visibility.Hidden;
                BiographyGrid.Visibility = Visibility.Hidden;
                SublabelsGrid.Visibility = Visibility.Visible;
                GeneralAppHelpers.GetMainWindow.UpdateStatusBar();
            };

            // Set after the tab handlers are wired; the discography and sublabels grids get their
            // own DataContexts below, overriding this inherited one.
            DataContext = _vm;

            _albumVm = new AlbumViewModel();
            // The album id passed in is ignored; the whole album list is redrawn.
            _albumVm.RedrawParentAction += id => { lb.Items.Refresh(); };
            // UpdateLayout runs first so that a container for the selected album has been
            // generated. If ContainerFromItem still returns nothing, the pattern test fails and
            // focus is left unchanged.
            _albumVm.SetFocusToListBoxAction += () =>
            {
                lb.UpdateLayout();
                if (lb.ItemContainerGenerator.ContainerFromItem(lb.SelectedItem) is RadListBoxItem listBoxItem)
                {
                    _ = listBoxItem.Focus();
                }
            };
            DiscographyGrid.DataContext = _albumVm;
            // The album view model is bound to this control as its second interface argument, with
            // null for the first.
            _albumVm.BindInterfaces(null, this);

            // The resource is cast with as and used on the next line without a null check, so it
            // must be registered before this control is constructed.
            _labelViewVm = Application.Current.Resources[nameof(LabelViewVm)] as LabelViewVm;
            SublabelsGrid.DataContext = _labelViewVm;
            _labelViewVm.BindInterfaces(null, this);

            ImageUserControl.EnableContextMenu();
            _vm.UpdateImageAction += s => { ImageUserControl.Refresh(s); };

            // The tracks page is configured here once, before it is placed into the presenter, and
            // none of these settings is changed again in this control.
            _tracksPage.HideFilter(true);
            _tracksPage.ToggleBackingPanel();
            _tracksPage.NoViewChangeEvent = true;
            _tracksPage.BackingTrackListControlVisibility();

            TracksContentPresenter.Content = _tracksPage;
            // Shortcuts are bound to the album list box; OptionsUpdated calls this again so that
            // changed key mappings take effect.
            BindShortCuts();

            // Both list boxes share the same drag handlers, and OnDragInit builds its payload from
            // _vm.SelectedAlbum whichever list the drag starts in.
            DragDropManager.AddDragInitializeHandler(lb, OnDragInit);
            DragDropManager.AddGiveFeedbackHandler(lb, OnGiveFeedback);
            DragDropManager.AddDragInitializeHandler(lbLabels, OnDragInit);
            DragDropManager.AddGiveFeedbackHandler(lbLabels, OnGiveFeedback);
        }

        /// <summary>
        /// Forwards straight to the embedded tracks page; nothing on this control is rebound.
        /// </summary>
        public void RebindHard() => _tracksPage.RebindHard();

        /// <summary>
        /// Starts a drag with every track of the selected album, looked up synchronously by album
        /// id. With no album selected, the event is marked handled and no payload is built. The
        /// helper receives a new list copy of the tracks together with the album name including its
        /// artist.
        /// </summary>
        private void OnDragInit(object sender, DragInitializeEventArgs e)
        {
            IAlbumViewBusiness avb = ServiceLocator.Instance.AlbumViewBusiness;

            if (_vm.SelectedAlbum == null)
            {
                e.Handled = true;
                return;
            }

            List<HeliumTrack> tracks = avb.GetTracksForAlbum(_vm.SelectedAlbum.AlbumId);
            GeneralAppHelpers.OnDragInit(e, tracks.ToList(), _vm.SelectedAlbum.AlbumNameWithArtist);
        }

        /// <summary>
        /// Drag feedback is left entirely to the shared helper.
        /// </summary>
        private void OnGiveFeedback(object sender, GiveFeedbackEventArgs e) => GeneralAppHelpers.OnGiveFeedback(e);

        private void BindShortCuts()
        {
            // Maps each shortcut action to the matching album view model command; the mapper's
            // return value is discarded.
            var commandList = new Dictionary<AvailableKeyCommands, RelayCommand>
            {
                { AvailableKeyCommands.OpenTagEditor, _albumVm.TagEditorCommand },
                { AvailableKeyCommands.OpenAte, _albumVm.AteCommand },
                { AvailableKeyCommands.OpenDefaultTagEditor, _albumVm.DefaultTagEditorCommand },
                { AvailableKeyCommands.PlaySelected, _albumVm.PlayCommand },
                { AvailableKeyCommands.EnqueueNext, _albumVm.EnqueueNextCommand },
                { AvailableKeyCommands.EnqueueLast, _albumVm.EnqueueLastCommand },
                { AvailableKeyCommands.ChangeAlbumPicture, _albumVm.ChangeSelectedPictureCommand },
                { AvailableKeyCommands.DownloadAlbumPicture, _albumVm.DownloadSelectedAlbumPictureCommand }
            };

            _ = KeyMapper.MapCommandToKeys(lb, commandList);
        }

        /// <summary>
        /// Reacts to application-wide broadcasts. Because this is async void, an exception escaping
        /// it would go to the synchronization context, so the whole switch is wrapped and failures
        /// are only logged with the event name attached. For LabelSelected and the album collection
        /// events, value carries an id.
        /// </summary>
        public async void OnEvent(EventTypes eventType, int value = -1, string data = "",
            bool bdata = false, DateTime? date = null, object dataObject = null)
        {
            try
            {
                switch (eventType)
                {
                    // Root stays hidden while the label loads, so stale or partial content is not
                    // shown. It is made visible again at the end even when no label was found. The
                    // tab is always reset to Discography, matching the DiscographyButton handler.
                    case EventTypes.LabelSelected:
                        {
                            Root.Visibility = Visibility.Hidden;
                            GeneralAppHelpers.ActiveViewType = ViewTypes.Labels;
                            EventBroadcaster.Instance.BroadcastEvent(EventTypes.ViewChanged);

                            DiscographyButton.IsSelected = true;
                            AllTracksButton.IsSelected = false;
                            BiographyButton.IsSelected = false;
                            SublabelsButton.IsSelected = false;

                            DiscographyGrid.Visibility = Visibility.Visible;
                            AllTracksGrid.Visibility = Visibility.Hidden;
                            BiographyGrid.Visibility = Visibility.Hidden;
                            SublabelsGrid.Visibility = Visibility.Hidden;

                            ILabelViewBusiness lbu = ServiceLocator.Instance.LabelViewBusiness;

                            // A null result fails the property pattern just as an empty one does,
                            // so both cases fall back to GetLabelOnly for the same id.
                            ObservableCollection<HeliumLabel> labels = await lbu.GetSpecificLabel(value);
                            if (labels is { Count: > 0 })
                            {
                                _vm.Label = labels.First();
                            }
                            else
                            {
                                _vm.Label = await lbu.GetLabelOnly(value);
                            }

                            // When neither lookup returns a label, the lists keep whatever they
                            // showed before.
                            if (_vm.Label != null)
                            {
                                _vm.Profile = _vm.Label.Profile;
                                // The refresh is awaited before FormattedBio, AllTracks, Albums
                                // and SubLabelss are read below.
                                await _vm.RefreshAsync(_vm.Label);
                                HeliumGlobal.Instance.LastLabelId = _vm.Label.LabelId;
                                TbBio.Text = _vm.FormattedBio;

                                _tracksPage.UpdateItemSource(_vm.AllTracks);
                                // The returned task is discarded, so the album and sublabel lists
                                // are assigned without waiting for the tracks page to finish
                                // rebinding.
                                _ = _tracksPage.Rebind(true, true);

                                // The same collection goes to the album view model and to the list
                                // box, so both refer to one list.
                                _albumVm.Albums = _vm.Albums;
                                lb.ItemsSource = _vm.Albums;

                                _labelViewVm.Labels = _vm.SubLabelss;
                                lbLabels.ItemsSource = _vm.SubLabelss;
                            }

                            Root.Visibility = Visibility.Visible;
                            GeneralAppHelpers.GetMainWindow.UpdateStatusBar();
                            GeneralAppHelpers.GetMainWindow.EnableNavigationButtons();
                            break;
                        }
                    case EventTypes.FilesTagged:
                        {
                            // The track list is replaced with a new collection rather than edited
                            // in place, and the tracks page receives it before rebinding.
                            ITrackViewBusiness tvb = ServiceLocator.Instance.TrackViewBusiness;
                            // Tracks are reloaded for the label currently shown. When no label is
                            // loaded, nothing is reloaded.
                            if (_vm.Label != null)
                            {
                                List<HeliumTrack> allTracks =
                                    await tvb.AllTracksForLabelAsync(_vm.Label.LabelId);
                                _vm.AllTracks = allTracks.ToObservableCollection();

                                _tracksPage.UpdateItemSource(_vm.AllTracks);
                                _ = _tracksPage.Rebind(true, true);
                            }

                            break;
                        }
                    case EventTypes.QtResized:
                        // The global quick tag width is applied to the embedded page only while
                        // the main Tracks view is not the active one.
                        if (GeneralAppHelpers.ActiveViewType != ViewTypes.Tracks)
                        {
                            _tracksPage.QtColumnDef.Width = new GridLength(HeliumGlobal.Instance.MyComputerQtWidth);
                        }

                        break;
                    case EventTypes.QtTemplateChanged:
                        _tracksPage.QuickTagUserControl.Populate();
                        break;
                    case EventTypes.QuickTagEditorChanged:
                        // Passes false for the change argument and only acts when the active view
                        // is not Tracks.
                        if (GeneralAppHelpers.ActiveViewType != ViewTypes.Tracks)
                        {
                            ToggleQuickTagEditor(false);
                        }

                        break;
                    case EventTypes.RedrawAlbumView:
                        lb.Items.Refresh();
                        break;
                    case EventTypes.OptionsUpdated:
                        _tracksPage.UpdateOptions();
                        BindShortCuts();
                        break;
                    // Only albums belonging to the shown label are affected. The id is looked up
                    // in _vm.Albums, assigned back to itself, and the list is redrawn; an unknown
                    // id does nothing.
                    case EventTypes.AlbumCollectionChanged:
                        {
                            HeliumAlbum album = _vm.Albums.FirstOrDefault(x => x.AlbumId == value);
                            if (album != null)
                            {
                                album.AlbumId = album.AlbumId;
                                lb.Items.Refresh();
                            }
                            break;
                        }
                    // Same lookup and reassignment as above, but the list is not redrawn.
                    case EventTypes.AlbumCollectionChangedUpdateIdOnly:
                        {
                            HeliumAlbum album = _vm.Albums.FirstOrDefault(x => x.AlbumId == value);
                            if (album != null)
                            {
                                album.AlbumId = album.AlbumId;
                            }
                            break;
                        }
                    // Redraws the album list unconditionally, with no id lookup.
                    case EventTypes.AlbumCollectionsChanged:
                        lb.Items.Refresh();
                        break;
                }
            }
            catch (Exception e)
            {
                Dictionary<string, string> extra = new() { { "Event", eventType.ToString() } };
                ServiceLocator.Instance.Log.Error($"Error on event: {eventType}", e, extra);
            }
        }

        /// <summary>
        /// Reloads the current label's albums; it does nothing when no label is loaded. If the
        /// label lookup comes back empty, the main window switches to the albums view with default
        /// filter arguments. Otherwise the view model is refreshed and only the album list is
        /// reassigned; tracks, biography and sublabels are left as they were. UI work is marshalled
        /// through the dispatcher.
        /// </summary>
        public async void Rebind()
        {
            if (_vm.Label == null)
            {
                return;
            }

            ObservableCollection<HeliumLabel> labels =
                await ServiceLocator.Instance.LabelViewBusiness.GetSpecificLabel(_vm.Label.LabelId);
            if (!labels.Any())
            {
                GeneralAppHelpers.CurrentDispatcher.Invoke(() =>
                {
                    GeneralAppHelpers.GetMainWindow.ShowAlbumsView(new NavFilterArguments());
                });
            }
            else
            {
                _vm.Label = labels.First();
                await _vm.RefreshAsync(_vm.Label);
                GeneralAppHelpers.CurrentDispatcher.Invoke(() =>
                {
                    _albumVm.Albums = _vm.Albums;
                    lb.ItemsSource = _vm.Albums;
                });
            }
        }

        /// <summary>
        /// Keeps both view models pointing at the same album; a cleared selection casts to null and
        /// clears both.
        /// </summary>
        private void Lb_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _vm.SelectedAlbum = (HeliumAlbum)lb.SelectedItem;
            _albumVm.SelectedAlbum = (HeliumAlbum)lb.SelectedItem;
        }

        /// <summary>
        /// Opens the album details view for the selected album; returns silently when nothing is
        /// selected.
        /// </summary>
        private void ShowSelectedAlbum()
        {
            HeliumAlbum ha = (HeliumAlbum)lb.SelectedItem;
            if (ha == null)
            {
                return;
            }

            GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(ha.AlbumId);
        }

        /// <summary>
        /// Shared by both list boxes: the active tab, not the sender, decides whether an album or a
        /// sublabel is opened.
        /// </summary>
        private void OnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            if (DiscographyButton.IsSelected)
            {
                if (lb.SelectedItem != null)
                {
                    ShowSelectedAlbum();
                }
            }
            else if (SublabelsButton.IsSelected)
            {
                if (lbLabels.SelectedItem != null)
                {
                    ShowSelectedLabel();
                }
            }
        }

        /// <summary>
        /// Selects only the first album whose id matches; with no match the selection stays empty.
        /// Every item is cast to HeliumAlbum, so the list must hold only albums.
        /// </summary>
        public void PerformProgrammaticSelect(int id)
        {
            lb.SelectedItems.Clear();
            foreach (object item in lb.Items)
            {
                HeliumAlbum album = (HeliumAlbum)item;
                if (album.AlbumId == id)
                {
                    lb.SelectedItems.Add(item);
                    break;
                }
            }
        }

        public string SelectFile(string defaultPath) => SelectPictureFileHelper.SelectFile(defaultPath);

        /// <summary>
        /// Runs on every load, so the double-click handlers are added here and removed again on
        /// unload to keep them from stacking.
        /// </summary>
        private void LabelDetailsPage_OnLoaded(object sender, RoutedEventArgs e)
        {
            GeneralAppHelpers.ActiveViewType = ViewTypes.Labels;
            lb.AddHandler(MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));
            lbLabels.AddHandler(MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));
            EventBroadcaster.Instance.BroadcastEvent(EventTypes.ViewChanged);
        }

        private void Page_OnUnloaded(object sender, RoutedEventArgs e)
        {
            // A new delegate still removes the earlier one because delegates for the same method
            // and target compare equal.
            lb.RemoveHandler(MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));
            lbLabels.RemoveHandler(MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));
        }

        private void Lb_OnKeyDown(object sender, KeyEventArgs e)
        {
            // True when any of Ctrl, Alt, Shift or the Windows key is held. For example,
            // Shift+Enter is left unhandled, while a plain Enter opens the album and is marked
            // handled.
            bool control = ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) ||
                ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt) ||
                ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) ||
                ((Keyboard.Modifiers & ModifierKeys.Windows) == ModifierKeys.Windows);

            if (e.Key == Key.Enter)
                if (!control)
                {
                    e.Handled = true;
                    ShowSelectedAlbum();
                }
        }

        /// <summary>
        /// While the All Tracks tab is active, the tracks page supplies the selection; in every
        /// other tab the view model does.
        /// </summary>
        public async Task<IMFileList> SelectedFilesAsync()
        {
            if (AllTracksButton.IsSelected)
            {
                return await _tracksPage.SelectedFilesAsync();
            }

            return await _vm.SelectedFilesAsync();
        }

        public async Task<int> SelectedFilesCountAsync()
        {
            if (AllTracksButton.IsSelected)
            {
                return await _tracksPage.SelectedFilesCountAsync();
            }

            // Outside All Tracks, the full file list is built and only its count is returned.
            IMFileList imFileList = await _vm.SelectedFilesAsync();
            return imFileList.FileList.Count;
        }

        public void SyncSongPositionBar() => _tracksPage.RadGridView.Items.Refresh();

        /// <summary>
        /// The awaited completed task only makes the method asynchronous; it never waits. Biography
        /// and Sublabels always report false. Discography reports true when any album is flagged as
        /// selected or a current album is set.
        /// </summary>
        public async Task<bool> ViewHasFilesAsync()
        {
            await Task.CompletedTask;

            if (AllTracksButton.IsSelected)
            {
                return _tracksPage.RadGridView.Items.Count > 0;
            }

            return DiscographyButton.IsSelected
                && (_albumVm.Albums.Any(x => x.IsSelected) || _albumVm.SelectedAlbum != null);
        }

        /// <summary>
        /// Outside All Tracks, this does nothing.
        /// </summary>
        public async Task SelectAllFilesIfNoneSelectedAsync()
        {
            if (AllTracksButton.IsSelected)
            {
                await _tracksPage.SelectAllFilesIfNoneSelectedAsync();
            }
        }

        public void ToggleMultiselect() => _albumVm.ToggleMultiselectCommand.Execute(null);
        /// <summary>
        /// Outside All Tracks, this is always empty.
        /// </summary>
        public string SelectedFile => AllTracksButton.IsSelected ? _tracksPage.SelectedFile : string.Empty;

        public IEnumerable<Abstractions.Interfaces.Models.INeonTrack> SelectedNeonTracks =>
            AllTracksButton.IsSelected ? _tracksPage.SelectedNeonTracks : _albumVm.SelectedNeonTracks;

        /// <summary>
        /// Returns every album of the album view model, flagged as selected or not.
        /// </summary>
        public IEnumerable<Abstractions.Interfaces.Models.INeonAlbum> SelectedNeonAlbums => _albumVm.Albums;

        /// <summary>
        /// A new empty list is returned on each read.
        /// </summary>
        public IEnumerable<Abstractions.Interfaces.Models.INeonArtist> SelectedNeonArtists => new List<HeliumArtist>();

        public Abstractions.Interfaces.Models.INeonAlbum SelectedAlbum => _vm.SelectedAlbum;

        public RelayCommand ActiveExecScriptCommand => _albumVm.ExecScriptCommand;

        public RelayCommand ActiveSetReleaseTypeCommand => _albumVm.SetReleaseTypeCommand;

        public IMFileList AllFilesInView => _albumVm.AllFilesInView;

        public void InvokeSelectColumns()
        {
            if (AllTracksButton.IsSelected)
            {
                _tracksPage.InvokeSelectColumns();
            }
        }

        /// <summary>
        /// With multi-select enabled, only flagged albums are returned; otherwise every album of
        /// the label is. For example, with five albums of which two are flagged, the result is two
        /// albums or five. The Where query is lazy, so flags are read when the caller enumerates
        /// it.
        /// </summary>
        public IEnumerable<HeliumAlbum> SelectedAlbums
        {
            get
            {
                if (HeliumGlobal.Instance.MultiSelectAlbums)
                {
                    return _vm.Albums.Where(x => x.IsSelected);
                }

                return _vm.Albums;
            }
        }

        public IEnumerable<HeliumArtist> SelectedArtists { get; }

        /// <summary>
        /// Mirrors the album handler for sublabels, keeping the page view model and the shared
        /// label view model on the same item.
        /// </summary>
        private void LbLabels_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _vm.SelectedLabel = (HeliumLabel)lbLabels.SelectedItem;
            _labelViewVm.SelectedLabel = (HeliumLabel)lbLabels.SelectedItem;
        }

        /// <summary>
        /// Same modifier rule as the album list: only a plain Enter opens the selected sublabel.
        /// </summary>
        private void LbLabels_OnKeyDown(object sender, KeyEventArgs e)
        {
            bool control = ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) ||
                ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt) ||
                ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) ||
                ((Keyboard.Modifiers & ModifierKeys.Windows) == ModifierKeys.Windows);

            if (e.Key == Key.Enter)
                if (!control)
                {
                    e.Handled = true;
                    ShowSelectedLabel();
                }
        }

        /// <summary>
        /// Navigates to the details of the selected sublabel; returns silently when nothing is
        /// selected.
        /// </summary>
        private void ShowSelectedLabel()
        {
            HeliumLabel hl = (HeliumLabel)lbLabels.SelectedItem;
            if (hl == null)
            {
                return;
            }

            GeneralAppHelpers.GetMainWindow.ShowLabelDetails(hl.LabelId);
        }

        /// <summary>
        /// Discography reports the album count. All Tracks reports the grid together with the total
        /// track count and the total and selected durations. Biography and Sublabels show empty
        /// text.
        /// </summary>
        public string StatusbarText
        {
            get
            {
                if (DiscographyButton.IsSelected)
                {
                    return GeneralAppHelpers.GenericAlbumStatus(_albumVm.Albums.Count);
                }

                if (AllTracksButton.IsSelected)
                {
                    return GeneralAppHelpers.GenericTracklistStatus(
                        _tracksPage.RadGridView,
                        _vm.AllTracks.Count,
                        _tracksPage.GetTotalDuration,
                        _tracksPage.GetSelectedDuration);
                }

                return string.Empty;
            }
        }

        public ViewModelBase ViewModel => _vm;

        /// <summary>
        /// The lookup table is rebuilt on every call. Most keys are command property names produced
        /// by nameof, for example "TagEditorCommand", plus the two literal keys "AssignToVolume"
        /// and "ResetVolume". An unknown key returns null.
        /// </summary>
        public RelayCommand CommandByKey(string key)
        {
            Dictionary<string, RelayCommand> dict = new()
            {
                { nameof(_albumVm.EnqueueNextCommand), _albumVm.EnqueueNextCommand },
                { nameof(_albumVm.EnqueueLastCommand), _albumVm.EnqueueLastCommand },
                { nameof(_albumVm.AddToPlaylistCommand), _albumVm.AddToPlaylistCommand },
                { nameof(_albumVm.TagEditorCommand), _albumVm.TagEditorCommand },
                { nameof(_albumVm.RenameAlbumCommand), _albumVm.RenameAlbumCommand },
                { nameof(_albumVm.ChangePictureCommand), _albumVm.ChangePictureCommand },
                { nameof(_albumVm.DownloadAlbumPictureCommand), _albumVm.DownloadAlbumPictureCommand },
                { nameof(_albumVm.ClearPictureCommand), _albumVm.ClearPictureCommand },
                { nameof(_albumVm.ViewOriginalCommand), _albumVm.ViewOriginalCommand },
                { nameof(_albumVm.SaveAlbumPictureToTagsCommand), _albumVm.SaveAlbumPictureToTagsCommand },
                { nameof(_albumVm.ExploreFolderCommand), _albumVm.ExploreFolderCommand },
                { nameof(_albumVm.BrowseFolderInMeCommand), _albumVm.BrowseFolderInMeCommand },
                { nameof(_albumVm.DeleteCommand), _albumVm.DeleteCommand },
                { nameof(_albumVm.EditReviewCommand), _albumVm.EditReviewCommand },
                { "AssignToVolume", _albumVm.AssignAlbumToVolumeCommand },
                { "ResetVolume", _albumVm.ResetAlbumVolumeCommand }
            };

            return dict.ContainsKey(key) ? dict[key] : null;
        }

        public void ToggleQuickTagEditor(bool change = true) => _tracksPage.ToggleQuickTagEditor(change);

        /// <summary>
        /// In Discography, the album list is made a focus scope and then focused. In All Tracks,
        /// focus is delegated to the tracks page. Other tabs do nothing.
        /// </summary>
        public void SetFocusToListView()
        {
            if (DiscographyButton.IsSelected)
            {
                FocusManager.SetIsFocusScope(lb, true);
                _ = lb.Focus();
            }
            else if (AllTracksButton.IsSelected)
            {
                _tracksPage.SetFocusToListView();
            }
        }

        public void ChangePicture() { }

        public void DownloadPicture() { }

        /// <summary>
        /// Detaches the album list from its collection and unloads the tracks page content.
        /// </summary>
        public void UnloadContent()
        {
            lb.ItemsSource = null;
            _tracksPage.UnloadContent();
        }

        /// <summary>
        /// Resolves the clicked menu item's Tag through an id-to-command table rebuilt on each
        /// click, where ids 6 and 24 map to null. It passes the table to the shared helper together
        /// with the current album's id.
        /// </summary>
        private async void MenuClickHandler(object sender, RadRoutedEventArgs e)
        {
            Dictionary<int, RelayCommand> commandDict = new()
            {
                { 0, _albumVm.EnqueueNextCommand },
                { 1, _albumVm.EnqueueLastCommand },
                { 2, _albumVm.AteCommand },
                { 3, _albumVm.ChangePictureCommand },
                { 4, _albumVm.ViewOriginalCommand },
                { 5, _albumVm.DeleteCommand },
                { 6, null },
                { 7, _albumVm.AddToPlaylistCommand },
                { 8, _albumVm.DownloadAlbumPictureCommand },
                { 9, _albumVm.BrowseFolderInMeCommand },
                { 10, _albumVm.ClearPictureCommand },
                { 11, _albumVm.RenameAlbumCommand },
                { 12, _albumVm.SaveAlbumPictureToTagsCommand },
                { 13, _albumVm.NewCollectionCommand },
                { 14, _albumVm.EditReviewCommand },
                { 15, _albumVm.ToggleMultiselectCommand },
                { 16, _albumVm.SelectAllCommand },
                { 17, _albumVm.SelectNoneCommand },
                { 18, _albumVm.LoadAlbumPictureFromTagsCommand },
                { 19, _albumVm.AssignAlbumToVolumeCommand },
                { 20, _albumVm.ResetAlbumVolumeCommand },
                { 21, _albumVm.FileSyncCommand },
                { 22, _albumVm.ExecScriptCommand },
                { 24, null }
            };

            int id = _vm.SelectedAlbum.AlbumId;
            await GeneralAppHelpers.HandleAlbumMenu((sender as FrameworkElement).Tag, id, commandDict);
        }

        /// <summary>
        /// Only acts when the event source is a RadContextMenu and an album is selected. The page
        /// selection is synced from the list box before the album menu is built for that album's
        /// id. A TargetInvocationException raised while building is caught and ignored.
        /// </summary>
        private void RadContextMenuEx_OnOpening(object sender, RadRoutedEventArgs e)
        {
            if (e.Source is not RadContextMenu contextMenu)
            {
                return;
            }

            try
            {
                if (lb.SelectedItem == null)
                {
                    return;
                }

                _vm.SelectedAlbum = (HeliumAlbum)lb.SelectedItem;

                MenuBuilder.BuildAlbumsMenu(
                    contextMenu,
                    _albumVm.DeleteCommand,
                    MenuClickHandler,
                    _vm.SelectedAlbum.AlbumId,
                    _albumVm.EditReviewCommand);
            }
            catch (System.Reflection.TargetInvocationException)
            {
            }
        }

        public void UndoChanges() { }

        /// <summary>
        /// This view never reports a folder, so the value is always empty.
        /// </summary>
        public string SelectedFolder => string.Empty;
    }
}
