/*
 * Shows a track list in a Telerik RadGridView, plus an album thumbnail list that can replace it.
 * The page forwards user input to a TracksVm created with this page and to an AlbumViewModel
 * shared through the application resources. The view model calls back through actions wired in the
 * constructor, and the page rebinds or refreshes the grid in response. Filtering starts in the
 * filter text box, the rating control or a reset, and goes into the track view model; in album
 * mode it is also copied into the album model. Selected rows are remembered by filename and
 * selected again after the grid reloads. The column layout is stored as JSON in a file chosen by
 * TracklistType, and broadcast events arrive through OnEvent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Helium.App.Classes;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using ISelectedFile = Helium.App.Interfaces.ISelectedFile;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.App.UserControls;
using Helium.App.ViewModels;
using Helium.Models;
using Helium.Models.Types;
using Newtonsoft.Json;
using NHotkey;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using ReleaseTypes = ZalreLia.Abstractions.Types.ReleaseTypes;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Helpers;

namespace Helium.App.Views
{
    public partial class TracksPage : Page, IEventListener, ITracksPage, IMusicExplorerTrackList, ISelectedFile, IRefresh, ISelectFile, IStatusbar
    {
        #region globals
        /// <summary>
        /// Set true after the first refresh in OnLoaded, by InitView and by UpdateItemSource.
        /// SetNeedsRefresh clears it so the next Loaded reloads the data. Only the Tracks branch of
        /// OnLoaded reads it.
        /// </summary>
        private bool _isLoaded;
        /// <summary>
        /// When true, OnLoaded neither sets the active view type nor broadcasts ViewChanged, so the
        /// page can be shown without changing the global view state.
        /// </summary>
        public bool NoViewChangeEvent { get; set; }
        private readonly TracksVm _vm;
        private readonly DispatcherTimer _timer;
        /// <summary>
        /// Progress animation from resources. The view model's SetAnimationState action passes its
        /// flag and this storyboard to GeneralAppHelpers.
        /// </summary>
        private readonly System.Windows.Media.Animation.Storyboard _sb;
        /// <summary>
        /// The same instance as the "AlbumViewModel" application resource, so its selected album
        /// and filter values are shared with anything else that reads that resource.
        /// </summary>
        private readonly AlbumViewModel _albumVm;
        private TracklistType _tracklistType;
        /// <summary>
        /// Read only in the constructor, where it decides whether the quick tag pane is set up or
        /// collapsed.
        /// </summary>
        private string _ownerKey;

        public TracklistType TracklistType
        {
            get { return _tracklistType; }
            set
            {
                // The view model gets every new list type as well, so both sides always agree on
                // the current mode.
                _tracklistType = value;
                _vm.TracklistType = _tracklistType;
            }
        }

        public string SelectFile(string defaultPath)
        {
            // Implements ISelectFile by passing the start path to SelectPictureFileHelper and
            // returning its result.
            return SelectPictureFileHelper.SelectFile(defaultPath);
        }

        public void SetTransparentSelector()
        {
            // An alpha of 2 out of 255 makes the inner grid and the grid almost fully see-through
            // over a dark gray. The row style selector is the dark one unless the light theme flag
            // is set.
            InnerGrid.Background = new SolidColorBrush(Color.FromArgb(2, 30, 30, 30));
            var style = FindResource("TrackBackgroundSelectorBgDark") as StyleSelector;
            if (HeliumGlobal.Instance.UseLightTheme)
                style = FindResource("TrackBackgroundSelectorBgLight") as StyleSelector;
            RadGridView.RowStyleSelector = style;
            RadGridView.Background = new SolidColorBrush(Color.FromArgb(2, 30, 30, 30));
        }

        public void SetOpaqueSelector()
        {
            // Brings back the opaque look: the plain row selector and the palette's MainColor on
            // both the grid and the inner grid.
            var s = FindResource("TrackBackgroundSelector") as StyleSelector;
            RadGridView.RowStyleSelector = s;
            RadGridView.Background =
                new SolidColorBrush(Telerik.Windows.Controls.VisualStudio2013Palette.Palette.MainColor);
            InnerGrid.Background = new SolidColorBrush(Telerik.Windows.Controls.VisualStudio2013Palette.Palette.MainColor);
        }

        #endregion
        static TracksPage()
        {
            // A class handler, so it fires for rows of every RadGridView in the application, not
            // only this page's grid.
            EventManager.RegisterClassHandler(typeof (GridViewRow), MouseDoubleClickEvent, new RoutedEventHandler(OnRowMouseDoubleClick));
        }

        private static void OnRowMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // Finds the TracksPage that contains the clicked row. Rows outside any TracksPage give
            // null and are dropped, so each row reaches only the page it belongs to.
            var page = (sender as GridViewRow)?.ParentOfType<TracksPage>();
            page?.OnMouseDoubleClick(sender, e);
        }

        public TracksPage(string ownerKey)
        {
            // Must run first, because the steps below use the named XAML elements it creates.
            InitializeComponent();
            _ownerKey = ownerKey;
            RowReorderBehavior.SetIsEnabled(RadGridView, true);
            // The view model gets this page and a direct grid reference before any of its actions
            // are subscribed.
            _vm = new TracksVm(this) { GridView = RadGridView };
            _sb = FindResource("ProgressDiscStoryboardTracks") as System.Windows.Media.Animation.Storyboard;
            _vm.SetAnimationState += b => { GeneralAppHelpers.SetAnimationState(b, _sb); };
            // Hard rebind sets ItemsSource to null before assigning it again. The soft variant
            // assigns it directly and then runs Rebind, which renumbers the rows and clears the
            // selection.
            _vm.RebindAction += RebindHard;
            _vm.RebindSoftAction += () =>
            {
                RadGridView.ItemsSource = _vm.Tracks;
                Rebind();
            };
            _vm.RefreshAlbumsAction += () =>
            {
                RefreshWithFilterAlbums();
            };
            // Tracklist mode shows the grid. Any other mode shows the album view, whose album load
            // is awaited. The status bar is cleared in both cases.
            TrackListModeUserControl.ModeChanged += async () =>
            {
                if (TrackListModeUserControl.ViewMode == TracklistViewModes.Tracklist)
                {
                    ShowTrackDetails();
                }
                else
                {
                    await ShowAlbumView();
                }

                GeneralAppHelpers.GetMainWindow.UpdateStatusBar(string.Empty);
            };

            // The page binds to the track view model; AlbumsRoot gets the album model as its own
            // DataContext further down.
            DataContext = _vm;

            // Debounce for the filter box. Each keystroke at three or more characters restarts the
            // timer, so the filter runs only after 650 ms without further typing.
            _timer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(650)
            };
            _timer.Tick += OnTimerTick;
            // Palette is a static Telerik class, so this font size is not limited to this page.
            Telerik.Windows.Controls.VisualStudio2013Palette.Palette.FontSize = StyleHelper.DefaultFontSize;

            // Goes through the property so the view model gets Tracks as well.
            // SetMusicExplorerMode and SetPlaylistMode overwrite it later for those uses.
            TracklistType = TracklistType.Tracks;

            Rating.OnRatingChanged += (sender, args) =>
            {
                // The new rating becomes the view model's filter. The refresh then depends on the
                // mode: the grid is rebound in track details, the album filter is reapplied in
                // album mode, and any other mode gets no refresh.
                _vm.RatingFilter = Rating.Value;
                if (_vm.TrackViewMode == TrackViewModes.TrackDetails)
                {
                    RadGridView.ItemsSource = _vm.Tracks;
                    Rebind();
                }
                else if (_vm.TrackViewMode == TrackViewModes.Albums)
                {
                    RefreshWithFilterAlbums();
                }
            };
            #region keyboard
            // Plugs the view model's move commands into the grid's keyboard handling.
            var keyboardCommandProvider= new NeonKeyboardCommandProvider(this.RadGridView);
            this.RadGridView.KeyboardCommandProvider = keyboardCommandProvider;
            keyboardCommandProvider.MoveUpCommand = _vm.MoveUpCommand;
            keyboardCommandProvider.MoveDownCommand = _vm.MoveDownCommand;
            #endregion
            // The row double click handler is registered once for every GridViewRow, in the static
            // constructor. The checks in OnMouseDoubleClick ignore rows that belong to other grids.
            #region albums
            _albumVm = Application.Current.Resources["AlbumViewModel"] as AlbumViewModel;

            // Album controls bind to the shared album model, not to the page's DataContext.
            AlbumsRoot.DataContext = _albumVm;
            // init drag handlers
            Telerik.Windows.DragDrop.DragDropManager.AddDragInitializeHandler(AlbumsListBox, OnDragInit);
            // Dragging from the album list: OnDragInit supplies the data, and feedback is left to
            // the shared helper.
            Telerik.Windows.DragDrop.DragDropManager.AddGiveFeedbackHandler(AlbumsListBox, OnGiveFeedback);

            #endregion
            // Has to come after _albumVm is assigned, because the second mapping in bindShortCuts
            // reads the album model's commands.
            bindShortCuts();
            // Attached to the whole list box, so a double click anywhere on it acts on the album
            // that is selected at that moment.
            AlbumsListBox.AddHandler(MouseDoubleClickEvent, new RoutedEventHandler(AlbumOnMouseDoubleClick));
            // Lets the view model reach the quick tag control directly.
            _vm.QuickTagUserControl = this.QuickTagUserControl;

            // Every owner key other than "TrackDetailsSimilarTracksPage" gets a populated quick
            // tag control. It stays disabled until rows are selected and is shown or hidden by the
            // stored global flag without flipping it. That owner key gets the splitter and left
            // pane collapsed to zero width.
            if (_ownerKey != "TrackDetailsSimilarTracksPage" && _ownerKey != "TrackDetailsSimilarTracksPage")
            {
                QuickTagUserControl.Populate();
                QuickTagUserControl.EnableControl(false);
                ToggleQuickTagEditor(false);
            }
            else
            {
                GridSplitter.Width = 0;
                this.QtColumnDef.Width = new GridLength(0);
                GridSplitter.Visibility = Visibility.Collapsed;
                LeftPane.Visibility = Visibility.Collapsed;
            }

            // Refreshes the grid's item view in place; ItemsSource stays as it is.
            _vm.UpdateItemSourceAction += () =>
            {
                RadGridView.Items.Refresh();
            };
        }

        private void AlbumOnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            // Nothing happens when no album is selected.
            if(_albumVm.SelectedAlbum!=null)
            GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(_albumVm.SelectedAlbum.AlbumId, true);
        }

        void OnDragInit(object sender, Telerik.Windows.DragDrop.DragInitializeEventArgs e)
        {
            // Cancelling stops the drag when no album is selected. Otherwise all tracks of the
            // selected album come from AlbumViewBusiness and are handed to the helper with the
            // album's display name.
            if (_albumVm.SelectedAlbum == null)
            {
                e.Cancel = true;
                return;
            }
            var bus = ServiceLocator.Instance.AlbumViewBusiness;
            var tracks = bus.GetTracksForAlbum(_albumVm.SelectedAlbum.AlbumId);
            GeneralAppHelpers.OnDragInit(e, tracks.ToList(), _albumVm.SelectedAlbum.AlbumNameWithArtist);
        }
        void OnGiveFeedback(object sender, Telerik.Windows.DragDrop.GiveFeedbackEventArgs e)
        {
            GeneralAppHelpers.OnGiveFeedback(e);
        }

        #region shortcuts
        /// <summary>
        /// Builds two separate key maps. Play exists only on the album list, while AddToPlaylist
        /// and Properties exist only on the grid. OnEvent runs this again on OptionsUpdated so the
        /// mappings follow changed options.
        /// </summary>
        private void bindShortCuts()
        {
            // it's enough to add the dictionary to the DataControl; sets the mapping for executing commands
            // from the corresponding shortcouts

            var dict = new Dictionary<AvailableKeyCommands, RelayCommand>
            {
                {AvailableKeyCommands.TagEditor, _vm.TeCommand},
                {AvailableKeyCommands.Ate, _vm.AteCommand},
                {AvailableKeyCommands.DefaultTagEditor, _vm.DefaultTagEditorCommand},
                {AvailableKeyCommands.EnqueueNext, _vm.EnqueueNextCommand},
                {AvailableKeyCommands.EnqueueLast, _vm.EnqueueLastCommand},
                {AvailableKeyCommands.AddToPlaylist, _vm.AddToPlaylistCommand},
                {AvailableKeyCommands.Properties, _vm.PropertiesCommand}
            };
            KeyMapper.MapCommandToKeys(RadGridView, dict);


            dict = new Dictionary<AvailableKeyCommands, RelayCommand>
            {
                {AvailableKeyCommands.TagEditor, _albumVm.TagEditorCommand},
                {AvailableKeyCommands.Ate, _albumVm.AteCommand},
                {AvailableKeyCommands.DefaultTagEditor, _albumVm.DefaultTagEditorCommand},
                {AvailableKeyCommands.Play, _albumVm.PlayCommand},
                {AvailableKeyCommands.EnqueueNext, _albumVm.EnqueueNextCommand},
                {AvailableKeyCommands.EnqueueLast, _albumVm.EnqueueLastCommand}
            };
            // Same keys as the grid, but bound to the album model's commands, so a shortcut acts
            // on whichever control has focus.
            KeyMapper.MapCommandToKeys(AlbumsListBox, dict);
        }
        #endregion

        #region inherited
        public void HideFilter(bool removeMargin = false)
        {
            // Margins are removed only when asked for; otherwise the layout spacing stays.
            FilterPanel.Visibility = Visibility.Collapsed;
            if (removeMargin)
            {
                Root.Margin = new Thickness(0, 0, 0, 0);
                InnerGrid.Margin = new Thickness(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// this is for use in artists and composers context
        /// </summary>
        public void AdjustFilterForTrackViews(bool hideButtons = true)
        {
            // Removes the outer margins, gives the filter panel a left and bottom margin of 8 and
            // hides the genre filter. The mode switch is hidden unless hideButtons is false.
            Root.Margin = new Thickness(0, 0, 0, 0);
            InnerGrid.Margin = new Thickness(0, 0, 0, 0);
            FilterPanel.Margin = new Thickness(8, 0, 0, 8);
            GenreCombobox.Visibility = Visibility.Collapsed;
            if (hideButtons)
            {
                TrackListModeUserControl.Visibility = Visibility.Collapsed;
            }
        }
        public void SetMusicExplorerMode()
        {
            // Switching to MusicExplorer also means that OnLoaded later only loads columns,
            // because its refresh and broadcast branch runs just for Tracks.
            FilterPanel.Margin = new Thickness(8, 8, 0, 8);
            TrackListModeUserControl.Visibility = Visibility.Visible;
            AddToPlaylistMenuItem.Visibility = Visibility.Visible;
            GenreCombobox.Visibility = Visibility.Collapsed;
            TracklistType = TracklistType.MusicExplorer;
            Root.Margin = new Thickness(0, 0, 0, 0);
            InnerGrid.Margin = new Thickness(0, 0, 0, 0);
        }
        public void SetPlaylistMode()
        {
            // In playlist mode the filter panel is hidden and the grid accepts drops. OnLoaded
            // then only loads columns, as for every type other than Tracks.
            ExtraSplitter.Visibility=Visibility.Collapsed;
            AddToPlaylistMenuItem.Visibility = Visibility.Visible;

            FilterPanel.Visibility = Visibility.Collapsed;
            TracklistType = TracklistType.Playlist;

            RadGridView.AllowDrop = true;
            Root.Margin = new Thickness(0, 0, 0, 0);
            InnerGrid.Margin = new Thickness(0, 0, 0, 0);
        }
        #endregion
        #region implementation ITracksPage
        /// <summary>
        /// Gives playlist callers the view model behind this page.
        /// </summary>
        public IPlaylistTrackView PlaylistTrackView => _vm;

        /// <summary>
        /// set this to make the view refresh on next triggering
        /// </summary>
        public void SetNeedsRefresh()
        {
            // Has an effect only while TracklistType is Tracks, since only that branch of OnLoaded
            // checks the flag.
            _isLoaded = false;
        }
        /// <summary>
        /// Zero when the view model or its track list is missing, so the status bar text never
        /// fails.
        /// </summary>
        public int NumberOfTracks => _vm != null && _vm.Tracks != null ? _vm.Tracks.Count : 0;

        /// <summary>
        /// Zero when the album model or its list is missing.
        /// </summary>
        public int NumberOfAlbums => _albumVm != null && _albumVm.Albums != null ? _albumVm.Albums.Count :0;

        #endregion

        #region workers

        /// <summary>
        /// on loayd event
        /// </summary>
        private async void TracksPage_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Columns load on every Loaded, whatever the list type, from the file chosen by
            // ActiveColumnFile.
            LoadColumns();
            if (TracklistType == TracklistType.Tracks)
            {
                if (!NoViewChangeEvent)
                {
                    GeneralAppHelpers.ActiveViewType = ViewTypes.Tracks;
                    EventBroadcaster.Instance.BroadcastEvent(EventTypes.ViewChanged);
                }
                if (!_isLoaded)
                {
                    // The flag is set before the await, so another Loaded during the refresh does
                    // not start a second refresh.
                    _isLoaded = true;
                    // Rebind has to wait for the refresh so that the numbering and the active
                    // track apply to the new rows.
                    await _vm.Refresh();
                    Rebind();
                }
                // Navigation is enabled on every Loaded of a Tracks list, refreshed or not.
                GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
            }
        }
        private void TracksPage_OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        public void SetIsBusy(bool isBusy)
        {
            // Same effect as ChangeBusy; both only set the view model's busy flag.
            _vm.IsBusy = isBusy;
        }



        public async Task RefreshDataHard()
        {
            // Reloads the data, then runs a soft Rebind; ItemsSource is not reset.
            await _vm.Refresh();
            Rebind();
        }
        public void RebindHard()
        {
            // Assigning the same collection again would not count as a change of the dependency
            // property. Clearing it first makes the grid drop and rebuild its binding even when
            // _vm.Tracks is the same instance.
            RadGridView.ItemsSource = null;
            RadGridView.ItemsSource = _vm.Tracks;
        }
        public void Rebind()
        {
            // Numbers the rows in their displayed order, after sorting and filtering, so Index
            // matches what the user sees. For example, after a sort the top row gets 0, the next
            // 1, and so on. Every item must be a HeliumTrack, or the cast in the loop throws.
            var idx = 0;
            foreach (HeliumTrack trk in RadGridView.Items)
                trk.Index = idx++;
            // The view model takes the global active track id so the playing track can be marked
            // after the rebind.
            _vm.ActiveTrackId = HeliumGlobal.Instance.ActiveTrackId;
            RadGridView.Rebind();
            // A rebind always ends with no selection, and the quick tag editor is disabled to
            // match.
            if (_vm?.SelectedTracks != null)
            {
                _vm.SelectedTracks.Clear();
                QuickTagUserControl?.EnableControl(false);
            }
        }
        #region filtering
        
        private void OnTimerTick(object sender, EventArgs e)
        {
            // Stopped first, so the tick runs once per typing pause.
            _timer.Stop();
            // Skips the refresh when the text has come back to the filter already in use.
            if (FilterTextBox.Text != _vm.FilterString)
            {
                _vm.FilterString = FilterTextBox.Text;
                RefreshWithFilter();
            }
        }
        private void FilterTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // At three characters or more the filter waits for the timer. Below that, an active
            // filter is cleared at once. For example, typing "abc" filters after 650 ms, while
            // deleting back to "ab" removes the filter right away.
            if (FilterTextBox.Text.Length >= 3)
            {
                _timer.Stop();
                _timer.Start();
            }
            else
            {
                if (_vm.FilterString != string.Empty)
                {
                    _vm.FilterString = string.Empty;
                    RefreshWithFilter();
                }
            }
        }
        private void RefreshWithFilter()
        {
            // Details mode refilters the tracks and album mode pushes the filter to the album
            // model; other modes do nothing.
            if (_vm.TrackViewMode == TrackViewModes.TrackDetails)
            {
                _vm.RefreshWithFilter();
            }
            else if (_vm.TrackViewMode == TrackViewModes.Albums)
            {
                RefreshWithFilterAlbums();
            }
        }
        public void ResetFilter()
        {
            // Clears rating, favourite and rating filter first.
            Rating.Value = 0;
            _vm.IsFavourite = false;
            _vm.RatingFilter = 0;
            // AvoidRefresh stays raised while the genre and the filter text are reset, and is
            // lowered just before the single explicit refresh below.
            _vm.AvoidRefresh = true;
            if (_vm.Genres != null)
                _vm.SelectedGenre = _vm.Genres[0];
            FilterTextBox.Text = string.Empty;
            _vm.AvoidRefresh = false;
            // Both the track and the album model are refiltered, so whichever view is shown next
            // is up to date.
            _vm.RefreshWithFilter();
            _albumVm.RefreshWithFilterSimilar();
            Rebind();
        }
        private void ResetButton_Click(object sender, RoutedEventArgs e)
        {
            ResetFilter();
        }
        #endregion
        #region event handlers
        private void OnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            var row = sender as GridViewRow;
            // the sender is the Row that was double clicked
            if (row == null)
                return;
            // assign the grid to a variable so that you can deselect the row
            var gv = row.GridViewDataControl as RadGridView;
            // make sure it is our gridview
            if (gv == null || !gv.Equals(RadGridView))
                return;
            // Edit mode reads the track from the first selected cell, since SelectedItem may not
            // be the row being edited.
            var track = RadGridView.SelectedItem as HeliumTrack;
            
            if (_vm.IsEditing)
                track = RadGridView.SelectedCells.First().Item as HeliumTrack;
            if (track != null)
            {
                try
                {
                    #region standardDoubleClick; menu trigger is prevented
                    var queue = new List<HeliumTrack>();
                    // Queue length depends on how many rows lie from the clicked one to the end.
                    // With 250 rows, a click on index 200 leaves 50 and queues all 50. A click on
                    // index 10 leaves 240, which is over 100, so only the clicked track is queued.
                    var idx = RadGridView.Items.IndexOf(track);
                    var remaining = RadGridView.Items.Count - idx;
                    // max number of tracks enqued
                    if (remaining > 100)
                    {
                        queue.Add((HeliumTrack)RadGridView.Items[idx]);
                    }
                    else
                    {
                        // go through the whole list
                        for (var i = idx; i < RadGridView.Items.Count; i++)
                            queue.Add((HeliumTrack)RadGridView.Items[i]);
                    }
                    // A global option decides whether the double click replaces the play queue or
                    // adds to it.
                    if (HeliumGlobal.Instance.ClearPlayQueueOnDoubleClick)
                        GeneralAppHelpers.GetMainWindow.ClearPlayQueue();
                    var pqBus = ServiceLocator.Instance.PlayQueueBusiness;
                    // The tracks are queued first, the play queue is told to refresh, and only
                    // then is the queue's active track played.
                    pqBus.EnqueueAndPlay(queue);
                    
                    EventBroadcaster.Instance.BroadcastEvent(EventTypes.RefreshPlayQueueIfActive);
                    BassPlayer.Instance.PlayFile(pqBus.ActiveTrack,false);
                    
                    // deselect row, that it can be doubleclicked again
                    RadGridView.Rebind();
                    #endregion
                }
                catch
                {
                }
            }
        }

        private void RadGridView_OnSorted(object sender, GridViewSortedEventArgs e)
        {
            // Sorting changes the displayed order, so the rows are renumbered and the selection is
            // cleared.
            Rebind();
        }

        #endregion workers
        #region inherited
        public void InitView()
        {
            // Loads the startup data and marks the page as loaded, so the next Loaded event does
            // not refresh it again.
            _vm.RefreshStartup();
            _isLoaded = true;
            Rebind();
        }
        #endregion inherited
        private void UpdateColumnNames()
        {
            // Columns named Custom1 to Custom10 take their headers from the user's custom field
            // names; all other columns keep their headers. OnEvent calls this on OptionsUpdated.
            foreach (var col in RadGridView.Columns)
            {
                if (col.UniqueName == "Custom1")
                {
                    col.Header = HeliumGlobal.Instance.CustomFieldName1;
                    continue;
                }
                else if (col.UniqueName == "Custom2")
                {
                    col.Header = HeliumGlobal.Instance.CustomFieldName2;
                    continue;
                }
                else if (col.UniqueName == "Custom3")
                {
                    col.Header = HeliumGlobal.Instance.CustomFieldName3;
                    continue;
                }
                else if (col.UniqueName == "Custom4")
                {
                    col.Header = HeliumGlobal.Instance.CustomFieldName4;
                    continue;
                }
                else if (col.UniqueName == "Custom5")
                {
                    col.Header = HeliumGlobal.Instance.CustomFieldName5;
                    continue;
                }
                else if (col.UniqueName == "Custom6")
                {
                    col.Header = HeliumGlobal.Instance.CustomFieldName6;
                    continue;
                }
                else if (col.UniqueName == "Custom7")
                {
                    col.Header = HeliumGlobal.Instance.CustomFieldName7;
                    continue;
                }
                else if (col.UniqueName == "Custom8")
                {
                    col.Header = HeliumGlobal.Instance.CustomFieldName8;
                    continue;
                }
                else if (col.UniqueName == "Custom9")
                {
                    col.Header = HeliumGlobal.Instance.CustomFieldName9;
                    continue;
                }
                else if (col.UniqueName == "Custom10")
                {
                    col.Header = HeliumGlobal.Instance.CustomFieldName10;
                }
            }

        }
        public async Task GlobalRefresh()
        {
            // Refreshes only the view model; the grid is not rebound here.
            await _vm.Refresh();
        }
        public void SetIsDirty()
        {
            // Only marks the view model dirty; any reload is left to it.
            _vm.IsDirty = true;
        }
        #region update method
        /// <summary>
        /// Filenames of the selected tracks. OnDataLoaded uses them to select the rows again after
        /// the grid reloads.
        /// </summary>
        private List<string> _selectedItems= new List<string>();
        public void RefreshItems()
        {
            // Captured before ItemsSource is set again, because the reload drops the selection.
            // OnDataLoaded then selects rows by FullFilename, the first match for each name.
            _selectedItems = ((ObservableCollection<object>)RadGridView.SelectedItems).Select(x => ((HeliumTrack)x).FullFilename).ToList();
            _vm.RefreshItemsFromCache();
            RadGridView.ItemsSource = _vm.Tracks;
            RadGridView.Items.Refresh();
        }
        #endregion
        /// <summary>
        /// Handles the broadcast events this page uses; any event not listed is ignored.
        /// </summary>
        public async void OnEvent(EventTypes eventType, int value = -1, string data = "", bool bdata = false,
            DateTime? date = null, object dataObject = null)
        {
            switch (eventType)
            {
                case EventTypes.UpdateUserdefinedColumns:
                    _vm.UpdateUserdefinedColumns();
                    break;
                case EventTypes.RedrawAlbumView:
                    {
                        // Applies the thumbnail template, panel and item style from resources to
                        // the album list again.
                        var dt = FindResource("AlbumThumbnailTemplate") as DataTemplate;
                        var ipt = FindResource("AlbumThumbnailsItemsPanelTemplate") as ItemsPanelTemplate;
                        AlbumsListBox.ItemContainerStyle = FindResource("RadListBoxItemStyle") as Style;
                        AlbumsListBox.ItemsPanel = ipt;
                        AlbumsListBox.ItemTemplate = dt;
                        break;
                    }
                case EventTypes.QtResized:
                    // Takes the shared quick tag width only when the active view is not Tracks.
                    var activeView = GeneralAppHelpers.ActiveViewType;
                    if (activeView != ViewTypes.Tracks)
                    {
                        QtColumnDef.Width = new GridLength(HeliumGlobal.Instance.MyComputerQtWidth);
                    }
                    break;
                case EventTypes.QtTemplateChanged:
                    // Rebuilds the quick tag control for the new template.
                    QuickTagUserControl.Populate();
                    break;
                case EventTypes.QuickTagEditorChanged:
                    // Applies the stored hidden flag again without flipping it, unless Tracks is
                    // the active view.
                    if (GeneralAppHelpers.ActiveViewType != ViewTypes.Tracks)
                        ToggleQuickTagEditor(false);
                    break;
                case EventTypes.GenreSelected:
                    // When genres have not been loaded yet, the refresh is awaited first so
                    // SetFilterGenre has a genre list to work with.
                    if (_vm.Genres == null)
                    {
                        await _vm.Refresh();
                        _vm.SetFilterGenre(data);
                        GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
                    }
                    else
                    {
                        _vm.SetFilterGenre(data);
                        GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
                    }

                    break;
                case EventTypes.RatingChanged:
                    // Updates the track whose id is in value, then rebinds through the page's
                    // Dispatcher so the grid is touched on the UI thread.
                    _vm.UpdateRatingForTrack(value);
                    this.Dispatcher.Invoke(() =>
                    {
                        Rebind();
                    });
                    break;
                case EventTypes.FavouriteChanged:
                case EventTypes.TracksRemoved:
                        Rebind();
                    break;
                case EventTypes.PlaycounterUpdated:
                    // Text that is not a number gives a play count of 0. A date must be passed,
                    // because date.Value throws when it is null.
                    var playCount = 0;
                    Int32.TryParse(data, out playCount);
                    _vm.PlayCounterUpdated(value, date.Value, playCount);
                    this.Dispatcher.Invoke(() =>
                    {
                        Rebind();
                    });
                    break;
                case EventTypes.OptionsUpdated:
                    // After options change, the column headers, the filter and the key maps are
                    // all applied again.
                    UpdateColumnNames();
                    _vm.RefreshWithFilter();
                    bindShortCuts();
                    break;
                case EventTypes.FilesTagged:
                    Rebind();
                    break;
                case EventTypes.GlobalFilterChanged:
                    break;
                default:
                    break;
            }
        }
        private void RadContextMenu_OnOpened(object sender, RoutedEventArgs e)
        {
            // On right click: Shift adds the row to the selection. A row outside the selection
            // replaces it. A row already selected keeps the whole multi-selection, so the menu
            // acts on all of it.
            var item = RadContextMenu.GetClickedElement<GridViewRow>();
            if (item != null)
            {
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    ((ObservableCollection<object>)RadGridView.SelectedItems).Add(item.Item);
                }
                else if (!((ObservableCollection<object>)RadGridView.SelectedItems).Contains(item.Item))
                {
                    RadGridView.SelectedItem = item.Item;
                }
            }

            var menu = sender as RadContextMenu;
            // The script and release type submenus are rebuilt on every opening, found by item
            // name. Every item must be a RadMenuItem for this loop.
            foreach (RadMenuItem itm in menu.Items)
            {
                if (itm.Name.Equals("ScriptsItem", StringComparison.InvariantCultureIgnoreCase))
                {
                    MenuBuilder.BuildScriptsMenu(itm, _vm.ExecScriptCommand);
                }
                
                if (itm.Name.Equals("SetReleaseTypeMenu", StringComparison.CurrentCultureIgnoreCase))
                {
                    MenuBuilder.BuildReleaseTypeMenu(itm, _vm.SetReleaseTypeCommand);
                }
            }
            // Headers come from ColumnNames here, while UpdateColumnNames uses the global custom
            // field names.
            ColCustom1.Header = ColumnNames.Custom1;
            ColCustom2.Header = ColumnNames.Custom2;
            ColCustom3.Header = ColumnNames.Custom3;
            ColCustom4.Header = ColumnNames.Custom4;
            ColCustom5.Header = ColumnNames.Custom5;
            ColCustom6.Header = ColumnNames.Custom6;
            ColCustom7.Header = ColumnNames.Custom7;
            ColCustom8.Header = ColumnNames.Custom8;
            ColCustom9.Header = ColumnNames.Custom9;
            ColCustom10.Header = ColumnNames.Custom10;
            ViewModeMenuItem.Header = TranslationHelper.GetString("ViewMode");

        }

        private string ActiveColumnFile
        {
            get
            {
                // MyComputer lists keep their own layout file; every other list type uses the
                // tracks file.
                if (TracklistType == TracklistType.MyComputer)
                    return TalrofenHelpers.MyComputerColumnsFile;
                return TalrofenHelpers.TracksColumnsFile;
            }
        }
        private void LoadColumns()
        {
            // Without a saved file the grid keeps the columns defined in XAML.
            if (!File.Exists(ActiveColumnFile))
                return;
            var json = File.ReadAllText(ActiveColumnFile);
            var cols = JsonConvert.DeserializeObject<List<ColumnItem>>(json);
            GeneralAppHelpers.SetColumns(cols, RadGridView, true);
        }
        private void SaveColumns()
        {
            // Reads the live columns, renumbers them and overwrites the file. Reordering a column,
            // changing its width and the column dialog each save at once.
            var cols = GeneralAppHelpers.GetColumns(RadGridView, true);
            GeneralAppHelpers.ReindexColumns(cols);
            var json = JsonConvert.SerializeObject(cols);
            File.WriteAllText(ActiveColumnFile, json);
        }
        private void SelectColumns_OnClick(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            //Hack to update Columns
            SaveColumns();
            // The dialog starts from the live columns. Only a confirmed result is applied, and it
            // is saved again.
            var dlg = new SelectColumns();
            dlg.Populate(GeneralAppHelpers.GetColumns(RadGridView, true), false);
            dlg.ShowDialog();
            if (dlg.DialogResult is true)
            {
                var cols = dlg.GetResult();
                GeneralAppHelpers.SetColumns(cols, RadGridView, false);
                SaveColumns();
            }
        }
        #endregion

        #region Datagrid row/item stuff
        public void ChangeBusy(bool state)
        {
            _vm.IsBusy = state;
        }
        public void MoveSelectedUp()
        {
            // Indexes in _vm.Tracks drive the move. UniqueIds are kept as well, because Rebind
            // clears the selection. The moved tracks are then selected again by id. For example,
            // selected rows at 3 and 5 pass [3, 5] and stay selected after the move.
            var inxs = new List<int>();
            var keys = new List<Guid>();
            foreach (var item in RadGridView.SelectedItems)
            {
                inxs.Add(_vm.Tracks.IndexOf((HeliumTrack)item));
                keys.Add(((HeliumTrack)item).UniqueId);
            }
            _vm.MoveItemsUp(inxs);
            //need to rebind to persist the new order, for some reason it doesnt do the 
            //databinding automatically
            Rebind();
            foreach (var key in keys)
            {
                var item = _vm.Tracks.FirstOrDefault(x => x.UniqueId.Equals(key));
                ((ObservableCollection<object>)RadGridView.SelectedItems).Add(item);
            }
            RadGridView.Focus();
        }

        public void MoveSelectedDown()
        {
            // Mirrors MoveSelectedUp, with MoveItemsDown doing the move.
            var inxs = new List<int>();
            var keys = new List<Guid>();
            foreach (var item in RadGridView.SelectedItems)
            {
                inxs.Add(_vm.Tracks.IndexOf((HeliumTrack)item));
                keys.Add(((HeliumTrack)item).UniqueId);
            }
            _vm.MoveItemsDown(inxs);
            //need to rebind to persist the new order, for some reason it doesnt do the 
            //databinding automatically
            Rebind();
            foreach (var key in keys)
            {
                var item = _vm.Tracks.FirstOrDefault(x => x.UniqueId.Equals(key));
                ((ObservableCollection<object>)RadGridView.SelectedItems).Add(item);
            }
            RadGridView.Focus();
        }
        private void RadGridView_OnColumnReordered(object sender, GridViewColumnEventArgs e)
        {
            // Every column reorder is written to the layout file at once.
            SaveColumns();
        }
        private void RadGridView_OnColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            // Width changes are saved immediately as well.
            SaveColumns();
        }
        #endregion
        public async void UpdateItemSource(object newSource)
        {
            // A non-null source must be an ObservableCollection<HeliumTrack>, or the cast throws.
            // Null empties the track list and detaches the grid.
            if (newSource != null)
            {
                _isLoaded = true;    // so the view is not refreshed when static navigation method is called

                _vm.SetItemSource((ObservableCollection<HeliumTrack>)newSource);
                RadGridView.ItemsSource = _vm.Tracks;
                RowReorderBehavior.SetIsEnabled(RadGridView, true);
                Rebind();
            }
            else
            {
                if (_vm.Tracks != null)
                    _vm.Tracks.Clear();
                RadGridView.ItemsSource = null;
            }
            // Album mode rebuilds its albums from the new tracks, an empty list included.
            if (_vm.TrackViewMode == TrackViewModes.Albums)
            {
                await UpdateAlbums();
            }
        }
        public void HideViewModeMenu()
        {
            // Hides the view mode entry of the context menu.
            ViewModeMenuItem.Visibility = Visibility.Collapsed;
        }

        private void RadContextMenu_OnInitialized(object sender, EventArgs e)
        {
            // SetReleaseTypeMenu gets its header separately from the general menu translation.
            GeneralAppHelpers.TranslateContextMenu(sender as RadContextMenu);
            #region new translations
            SetReleaseTypeMenu.Header = TranslationHelper.GetString("SetReleaseType");
            #endregion
        }

        /// <summary>
        /// returns the filename of the currently selected item or string.empty if nothing is selected
        /// </summary>
        public string SelectedFile
        {
            get
            {
                // Null selection gives an empty string; any other selection is cast to
                // HeliumTrack.
                if (RadGridView.SelectedItem != null)
                {
                    var trk = (HeliumTrack)RadGridView.SelectedItem;
                    return trk.FullFilename;
                }
                return string.Empty;
            }
        }
        public TrackViewModes TrackViewMode => _vm.TrackViewMode;

        /// <summary>
        /// retrieves a filelisting based on the datagrid selection
        /// </summary>
        public IMFileList SelectedFiles
        {
            get
            {
                var list = new IMFileList();
                try
                {
                    // In album mode every track of the selected album is used, not the grid
                    // selection. With no album selected, reading AlbumId throws and the catch
                    // returns the list empty. A failure part way returns the files added so far.
                    List<HeliumTrack> tracks =
                        _vm.TrackViewMode == TrackViewModes.Albums
                            ? ServiceLocator.Instance.AlbumViewBusiness.GetTracksForAlbum(_albumVm.SelectedAlbum.AlbumId)
                                .ToList()
                            : GeneralAppHelpers.GetSelectedList(RadGridView);
                    foreach (var track in tracks)
                    {
                        list.AddItem(track.FullFilename, track.DetailId, true);

                    }

                }
                catch { }
                return list;
            }
        }
        /// <summary>
        /// retrieves the NameSpace compatible list. Uses the Album Business and therefore returns propoer genres and the correct result for
        /// compilations
        /// </summary>
        public IEnumerable<Helium.Abstractions.Interfaces.Models.INeonTrack> SelectedNeonTracks
        {
            get
            {
                // Album mode with no album selected gives an empty list. Album mode otherwise
                // gives the album's tracks from AlbumViewBusiness, and other modes give the grid
                // selection.
                return _vm.TrackViewMode == TrackViewModes.Albums ? _albumVm.SelectedAlbum != null ? (IEnumerable<NeonScripting.INeonTrack>)ServiceLocator.Instance.AlbumViewBusiness.GetTracksForAlbum(_albumVm.SelectedAlbum.AlbumId) : new List<NeonScripting.INeonTrack>()
                 : GeneralAppHelpers.GetSelectedList(RadGridView); 
            }
        }

        /// <summary>
        /// Album mode returns every album in the list, not just the selected one; other modes
        /// return an empty list.
        /// </summary>
        public IEnumerable<Abstractions.Interfaces.Models.INeonAlbum> SelectedNeonAlbums => _vm.TrackViewMode == TrackViewModes.Albums ? (IEnumerable<Abstractions.Interfaces.Models.INeonAlbum>)_albumVm.Albums
                    : new List<Abstractions.Interfaces.Models.INeonAlbum>();
        /// <summary>
        /// Always an empty artist list.
        /// </summary>
        public IEnumerable<Abstractions.Interfaces.Models.INeonArtist> SelectedNeonArtists => new List<HeliumArtist>();
        /// <summary>
        /// Null outside album mode.
        /// </summary>
        public Abstractions.Interfaces.Models.INeonAlbum SelectedAlbum => _vm.TrackViewMode == TrackViewModes.Albums ? _albumVm.SelectedAlbum : null;

        /// <summary>
        /// TrackDetails uses the track view model's command and every other mode the album model's.
        /// AllFilesInView, in contrast, checks for album mode.
        /// </summary>
        public RelayCommand ActiveSetReleaseTypeCommand => _vm.TrackViewMode == TrackViewModes.TrackDetails ? _vm.SetReleaseTypeCommand : _albumVm.SetReleaseTypeCommand;
        public IMFileList AllFilesInView => _vm.TrackViewMode == TrackViewModes.Albums ? _albumVm.AllFilesInView : _vm.AllFilesInView;
        public void InvokeSelectColumns()
        {
            // SelectColumns_OnClick uses neither argument, so a null sender and blank arguments
            // are enough.
            SelectColumns_OnClick(null, new Telerik.Windows.RadRoutedEventArgs());
        }




        #region IMusicExplorerTrackList
        public RelayCommand ActiveExecScriptCommand => _vm.ExecScriptCommand;

        public IEnumerable<HeliumAlbum> SelectedAlbums
        {
            get
            {
                // Album mode with multi-select on returns the albums flagged IsSelected; with it
                // off, every album in the list. Outside album mode the result is empty.
                return _vm.TrackViewMode == TrackViewModes.Albums ? HeliumGlobal.Instance.MultiSelectAlbums
                    ? _albumVm.Albums.Where(x => x.IsSelected)
                    : _albumVm.Albums : new List<HeliumAlbum>();
            }
        }
        /// <summary>
        /// Get-only with no assignment in this class, so it returns null.
        /// </summary>
        public IEnumerable<HeliumArtist> SelectedArtists { get; }

        private bool CanEditCell(string name)
        {
            // Whitelist of column UniqueNames that can be edited in place, matched
            // case-sensitively. Any other column cannot be edited. The set is built again on every
            // call.
            var current = new HashSet<string>() { "Title", "Subtitle", "Remix", "AlbumArtist", "Custom1", "Custom2",
    "Custom3","Custom4","Custom5","Custom6","Custom7","Custom8","Custom9","Custom10",
    "Popularity","Isrc","Artist","Album","Rating","Genre","RelYear","RecYear","Bpm",
    "InitialKey","Language","Mood","Tempo","Preference","Situation","Composer","Lyricist","ReleaseType",
    "CurrentCd","TotalCds","PartOfSeries", "AlbumVersion" };
            return current.Contains(name);
        }
        private void RadGridView_OnBeginningEdit(object sender, GridViewBeginningEditRoutedEventArgs e)
        {
            var cell = e.Cell;
            var allow = CanEditCell(cell.Column.UniqueName);
            var track = (HeliumTrack)cell.DataContext;
            // A track with more than one artist gets the multiple artist dialog instead of inline
            // editing. The inline edit is cancelled in that case, whether the dialog is confirmed
            // or not. A single artist goes through normal inline editing.
            if (cell.Column.UniqueName == "Artist")
            {
                if (track.Artists.Count > 1)
                {
                    //show the multiple artist editor
                    var dlg = new EditMultipleArtists();
                    var ma = new Abstractions.Models.MultipleArtists();
                    foreach (var el in track.Artists)
                    {
                        ma.AddItem(el.Function, el.Name);
                    }
                    dlg.MultipleArtists=ma;
                    dlg.ShowDialog();
                    if (dlg.DialogResult is true)
                    {
                        var bus = ServiceLocator.Instance.ArtistViewBusiness;
                        // On confirm the artist list is rebuilt from the dialog result.
                        ma = dlg.GetResult;
                        //clear all artists and re-add them to the track

                        track.Artists.Clear();
                        for (var i = 0; i < ma.Count; i++)
                        {
                            var artistItem = ma.GetItem(i);
                            // Each entry's Command becomes the Function and its Artist the Name,
                            // and the id is looked up by name in the artist cache.
                            var ai = new HeliumArtistDetailItem
                            {
                                Function = artistItem.Command,
                                Name = artistItem.Artist,
                                ArtistId = bus.ArtistIdByNameFromCache(artistItem.Artist)
                            };
                            track.Artists.Add(ai);
                        }
                        track.Edited = true;
                        RadGridView.Rebind(); //show changes
                    }
                    allow = false;
                }
            }
            e.Cancel = !allow;
        }
        void RadGridView_OnCellEditEnded(object sender, GridViewCellEditEndedEventArgs e)
        {
            // Every edit that is not cancelled marks the track as edited and the view model as
            // having pending changes. Only combo box editors get more handling below.
            if (e.EditAction != GridViewEditAction.Cancel)
            {
                var track = (HeliumTrack)e.Cell.DataContext;
                var userDef = (string)e.Cell.Column.Tag;
                var column = e.Cell.Column.UniqueName;

                track.SetPropValue("Edited", true);
                _vm.HasPendingChanges = true;

                if (e.EditingElement is RadComboBox)
                {
                    var cb = (RadComboBox)e.EditingElement;
                    // The typed value comes from the combo's inner TextBox, so free text that
                    // matches no item is kept too.
                    var txt = cb.ChildrenOfType<TextBox>().FirstOrDefault();
                    var typed = string.Empty;
                    if (txt != null)
                        typed = txt.Text;
                    //spezialfaelle
                    if (userDef == "TE_RATING")
                    {
                        // Rating, popularity and release type columns are recognised by the column
                        // Tag. They take the selected index or item instead of the typed text and
                        // return early.
                        track.Rating = TalrofenHelpers.UpsizeRating(cb.SelectedIndex);
                        return;
                    }
                    if (userDef == "TE_POPULARITY")
                    {
                        track.Obscure = TalrofenHelpers.UpsizeObscure(cb.SelectedIndex);
                        return;
                    }
                    if (userDef == "TE_RELEASETYPE")
                    {
                        var reltype = (AteReltypeItem)cb.SelectionBoxItem;
                        track.ReleaseType = (ReleaseTypes)(byte)reltype.ReleaseType;
                        return;
                    }
                    // With the capitalizer on, the text is first processed with the capitalization
                    // type set for the column Tag.
                    if (HeliumGlobal.Instance.CapitalizerActive)
                    {
                        var capitalizer = ServiceLocator.Instance.WordReplacerCapitalizer;
                        var capType = CapitalizationFieldSettings.Instance.GetCapitalizationType(userDef);
                        typed = capitalizer.Process(typed, capType);
                    }
                    // The property named after the column UniqueName gets the processed text.
                    track.SetPropValue(column, typed);
                    if (column == "Artist")
                    {
                        // An artist typed inline replaces the whole artist list with one entry.
                        // The id comes from the cache, or is -1 when the name is unknown.
                        track.Artist = typed;
                        var abus = ServiceLocator.Instance.ArtistViewBusiness;
                        var art = abus.GetArtistByNameFromCache(typed);
                        if (art != null)
                        {
                            track.Artists.Clear();
                            track.Artists.Add(new HeliumArtistDetailItem
                            {
                                ArtistId = art.ArtistId,
                                Name = typed
                            });
                        }
                        else
                        {
                            track.Artists.Clear();
                            track.Artists.Add(new HeliumArtistDetailItem
                            {
                                ArtistId = -1,
                                Name = typed
                            });
                        }
                    }
                    if (column == "Genre")
                    {
                        // A typed genre replaces every genre the track had.
                        track.Genres.Clear();
                        track.Genres.Add(typed);
                    }
                }
            }
        }

        private void RadGridView_OnPasted(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            // Pasting into the grid counts as a pending change just like a cell edit.
            _vm.HasPendingChanges = true;
        }
        private void RadMenuItem_OnClick(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            // Adds an ascending group by Artist; existing group descriptors are kept.
            var gd = new GroupDescriptor();
            gd.Member = "Artist";
            gd.SortDirection = ListSortDirection.Ascending;
            RadGridView.GroupDescriptors.Add(gd);
        }
        private void GroupingMenuItem_OnClick(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            //reset all items
            foreach (RadMenuItem rmi in GroupingMenuItem.Items)
            {
                // Only the clicked grouping item stays checked.
                rmi.IsChecked = false;
            }

            var radMenuItem = (RadMenuItem)sender;
            var col = (string)radMenuItem.Tag;
            // Grouping is cleared first, so at most one descriptor is set. The Tag "None" leaves
            // the grid ungrouped. Any other Tag is used as the member name and grouped ascending.
            RadGridView.GroupDescriptors.Clear();
            radMenuItem.IsChecked = true;
            if (col == "None") return;
            var gd = new GroupDescriptor();
            gd.Member = col;
            gd.SortDirection = ListSortDirection.Ascending;
            RadGridView.GroupDescriptors.Add(gd);
        }
        #endregion IMusicExplorerTrackList
        /// <summary>
        /// Takes the current RadGridView and gets the album ids for the currently loaded tracks.
        /// </summary>
        public async Task UpdateAlbums()
        {
            // The HashSet removes duplicates. For example, 12 tracks from 2 albums give 2 ids.
            // When there is no track list, the album model keeps its previous albums, and errors
            // are caught and discarded.
            var albumIds = new HashSet<int>();
            try
            {
                if (_vm != null && _vm.Tracks != null)
                {
                    foreach (var trk in _vm.Tracks)
                    {
                        albumIds.Add(trk.AlbumId);
                    }
                    await _albumVm.GetAbumsFromAlbumIds(albumIds);
                }
            }
            catch { }
        }
        public async Task ShowAlbumView()
        {
            // The page is bound to the album model first. The albums are loaded before the album
            // view is shown and before the mode changes, so until the load finishes the page still
            // reports track details.
            _albumVm.BindInterfaces(this, this);
            await UpdateAlbums();
            TracksGrid.Visibility = Visibility.Collapsed;
            AlbumsRoot.Visibility = Visibility.Visible;
            _vm.TrackViewMode = TrackViewModes.Albums;
        }
        public void ShowTrackDetails()
        {
            TracksGrid.Visibility = Visibility.Visible;
            AlbumsRoot.Visibility = Visibility.Collapsed;
            _vm.TrackViewMode = TrackViewModes.TrackDetails;
            // In album mode only the album model is filtered. The track list is filtered again
            // only when that happened since the last switch.
            if (_filterIsDirty)
                _vm.RefreshWithFilter();
            _filterIsDirty = false;
        }

        public bool IsAlbumsActive => _vm.TrackViewMode == TrackViewModes.Albums;
        private async void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            await ShowAlbumView();
        }
        private void TrkButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            ShowTrackDetails();
        }
        private void Lb_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selecting in the list sets the shared album model's selected album, which the drag,
            // double click, Enter key and file selection members read.
            _albumVm.SelectedAlbum = (HeliumAlbum)AlbumsListBox.SelectedItem;
        }

        private void lb_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void TrackDetails_OnClick(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            ShowTrackDetails();
        }

        private async void ViewAlbums_OnClick(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            await ShowAlbumView();
        }

        private bool _filterIsDirty;

        private void RefreshWithFilterAlbums()
        {
            // Copies the text, favourite and rating filters into the album model and refilters it.
            // FilterActive is copied back so the track view model shows the album filter state,
            // and the track filter is marked stale for ShowTrackDetails.
            var sw = new Stopwatch();
            sw.Start();
            _albumVm.FilterString = _vm.FilterString;
            _albumVm.IsFavourite = _vm.IsFavourite;
            _albumVm.RatingFilter = _vm.RatingFilter;
            _albumVm.RefreshWithFilterSimilar();
            _vm.FilterActive = _albumVm.FilterActive;
            sw.Restart();
            _filterIsDirty = true;
        }


        public void RefreshData()
        {
        }


        private void AlbumsListBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter with none of Ctrl, Alt, Shift or Windows opens the selected album's details
            // and marks the key handled. With a modifier the key goes on to other handlers such as
            // the mapped shortcuts.
            var mod = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control ||
                          (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt ||
                          (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift ||
                          (Keyboard.Modifiers & ModifierKeys.Windows) == ModifierKeys.Windows;
            if (e.Key == Key.Return && !mod)
            {
                e.Handled = true;
                if (_albumVm.SelectedAlbum != null)
                    GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(_albumVm.SelectedAlbum.AlbumId, true);
            }
        }


        public string StatusbarText
        {
            get
            {
                // Counts albums or tracks depending on the mode, with translated words: 42 tracks
                // in details mode gives the count 42 followed by "tracks" and "shown".
                if (TrackViewMode == TrackViewModes.Albums)
                    return $"{NumberOfAlbums} {TranslationHelper.GetString("albums")} {TranslationHelper.GetString("shown")}";
                else
                    return $"{NumberOfTracks} {TranslationHelper.GetString("tracks")} {TranslationHelper.GetString("shown")}";
            }
        }

        private void CopyToFolderRadMenuItem_OnClick(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            var selectedFiles = _vm.SelectedFileList;
            // Does nothing when no files are selected.
            if (selectedFiles.FileList.Count == 0)
                return;
            var folderBrowser = new WPFFolderBrowser
                .WPFFolderBrowserDialog(TranslationHelper.GetString("SelectFolder"));
            var res = folderBrowser.ShowDialog();
            if (res is true)
            {
                foreach (var file in selectedFiles.FileList)
                {
                    // Files are copied flat into the chosen folder by file name. When two selected
                    // files from different folders share a name, only the first in the list is
                    // copied.
                    var name = Path.GetFileName(file.Filename);
                    var target = Path.Combine(folderBrowser.FileName, name);
                    // A file whose name already exists in the target folder is skipped.
                    if (!File.Exists(target)) File.Copy(file.Filename, target);
                }
            }
        }

        private void FrameworkElement_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Saves the quick tag width globally and broadcasts it with the active view type as
            // the value. Pages where Tracks is not the active view apply the width in OnEvent.
            HeliumGlobal.Instance.MyComputerQtWidth = QtColumnDef.ActualWidth;
            EventBroadcaster.Instance.BroadcastEvent(EventTypes.QtResized, (int)GeneralAppHelpers.ActiveViewType);
        }
        public void ToggleQuickTagEditor(bool change = true)
        {
            // With change true the global hidden flag is flipped; with false the stored state is
            // only applied.
            if (change)
                HeliumGlobal.Instance.MyComputerQtHidden = !HeliumGlobal.Instance.MyComputerQtHidden;
            if (HeliumGlobal.Instance.MyComputerQtHidden)
            {
                GridSplitter.Width = 0;
                QtColumnDef.Width = new GridLength(0);
                GridSplitter.Visibility = Visibility.Collapsed;
                LeftPane.Visibility = Visibility.Collapsed;
            }
            else
            {
                GridSplitter.Width = 5;
                var wid = HeliumGlobal.Instance.MyComputerQtWidth;
                // A stored width of 1 or less, such as 0 after a collapse, reopens the pane at
                // 256.
                if(wid <= 1)
                    wid = 256;
                QtColumnDef.Width = new GridLength(wid);

                GridSplitter.Visibility = Visibility.Visible;
                LeftPane.Visibility = Visibility.Visible;
            }

        }

        private void RadGridView_OnSelectionChanged(object sender, Telerik.Windows.Controls.SelectionChangeEventArgs e)
        {
            // Copies the selected rows into a new list shared by the view model and the quick tag
            // editor, which is enabled only when something is selected.
            var cnt = ((ObservableCollection<object>)RadGridView.SelectedItems)?.Count;
            var list = new List<HeliumTrack>();
            foreach (HeliumTrack item in ((ObservableCollection<object>)RadGridView.SelectedItems))
            {
                list.Add(item);
            }
            // Filenames are left as they are while OnDataLoaded restores the selection.
            if(!_avoidSelectionUpdates)
            _selectedItems = ((ObservableCollection<object>) RadGridView.SelectedItems).Select(x => ((HeliumTrack) x).FullFilename).ToList();

            _vm.SelectedTracks = list;
            QuickTagUserControl.SelectedTracks = list;
            QuickTagUserControl.EnableControl(list.Any());
        }
        /// <summary>
        /// the dataLoaded event is raised the whole grid is rebound, making it impossible to remember a selected file
        /// therefore we use the filename list that contains the first filename of the currently selected row
        /// </summary>
        
        private bool _avoidSelectionUpdates { get; set; }
        private void RadGridView_OnDataLoaded(object sender, EventArgs e)
        {
            // is called when the datagrid is fully loaded (after load of all the tracks)
            // we use it to check if there's a selected track left; if there is -> select it

            if (_selectedItems != null && _selectedItems.Count > 0)
            {
                // Without this guard, clearing the selection would raise SelectionChanged and
                // empty the filename list before the loop reads it, so nothing would be restored.
                _avoidSelectionUpdates = true;
                // first clear the current selection
                ((ObservableCollection<object>)RadGridView.SelectedItems).Clear();
                foreach (var item in _selectedItems)
                {
                    // Rows are matched by FullFilename; names no longer in the list are skipped.
                    var track = _vm.Tracks.FirstOrDefault(x => x.FullFilename == item);
                    if (track != null)
                        ((ObservableCollection<object>)RadGridView.SelectedItems).Add(track);
                }
                RadGridView.Focus();
                if (((ObservableCollection<object>) RadGridView.SelectedItems).Any())
                {
                    // The first restored row becomes the current item, so keyboard navigation
                    // starts at the selection.
                    RadGridView.CurrentItem = ((ObservableCollection<object>) RadGridView.SelectedItems)[0];
                }
                _avoidSelectionUpdates = false;
            }
        }
    }

}
