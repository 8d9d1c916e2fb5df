/*
 * Code-behind for the play-queue page. The page hosts a Telerik RadGridView whose data context is
 * a PlayQueueVm built around this page. The constructor wires keyboard commands and a row
 * double-click handler. Events arriving through OnEvent refresh the view model and then call
 * Rebind, which renumbers each row's Index and can scroll the active track toward the middle of
 * the grid. Playback goes through the shared PlayQueueBusiness service and BassPlayer. Column
 * layout is stored as JSON in one of two files, chosen by whether the queue is docked, and the
 * reorder and width-change handlers save it again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Helium.Abstractions.Interfaces.Models;
using Helium.App.Classes;
using Helium.App.Helpers;
using ISelectedFile = Helium.App.Interfaces.ISelectedFile;
using Helium.App.Types;
using Helium.App.Dal;
using Helium.App.Dialogs;
using Helium.App.Models.Types;
using Helium.App.ViewModels;
using Helium.Models;
using Helium.Models.Types;
using Newtonsoft.Json;
using NeonScripting;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Helpers;

// ReSharper disable PossibleMultipleEnumeration

namespace Helium.App.Views
{
	/// <summary>
	/// Interaction logic for PlayQueuePage.xaml
	/// </summary>
	public partial class PlayQueuePage : Page, IEventListener, IPlayqueuePage, ISelectedFile, IActiveVm, IStatusbar
    {
        private readonly PlayQueueVm _vm;

	    /// <summary>
	    /// Visible row count measured at the last layout pass. It stays 0 until the first pass, and
	    /// while it is 0 ScrollToActiveTrack does nothing.
	    /// </summary>
	    private int _visibleRows = 0;
	    /// <summary>
	    /// Row height copied at each layout pass and used to turn a track index into a pixel
	    /// offset.
	    /// </summary>
	    private double _rowHeight;

        public PlayQueuePage()
		{
			InitializeComponent();

		    RowReorderBehavior.SetIsEnabled(RadGridView, true, strings =>
            {
                foreach (string s in strings)
                {
                }
            });

		    // The view model must exist before the keyboard provider and shortcuts, because both
		    // take their commands from it.
		    _vm = new PlayQueueVm(this);
            // Arrow-key moves go to the same view-model commands that the context-menu Move Up and
            // Move Down items execute.
            NeonKeyboardCommandProvider provider = new NeonKeyboardCommandProvider(RadGridView);
		    RadGridView.KeyboardCommandProvider = provider;
		    provider.MoveUpCommand = _vm.MoveUpCommand;
            provider.MoveDownCommand = _vm.MoveDownCommand;
		    _vm.GridView = RadGridView;

		    DataContext = _vm;

		    // This runs after _vm is set, because the shortcut dictionary reads its commands.
		    bindShortCuts();

		    // A class handler fires for every GridViewRow in the application, not only rows of
		    // this grid, so OnMouseDoubleClick filters by grid.
		    EventManager.RegisterClassHandler(typeof(GridViewRow), Control.MouseDoubleClickEvent,
		        new RoutedEventHandler(OnMouseDoubleClick));
        }

        /// <summary>
        /// Maps the three tag-editor commands to keys. OnEvent calls this again on OptionsUpdated
        /// so the mapping follows changed options.
        /// </summary>
        private void bindShortCuts()
        {
            var d = new Dictionary<AvailableKeyCommands, RelayCommand>()
            {
                {AvailableKeyCommands.TagEditor, _vm.TeCommand},
                {AvailableKeyCommands.AdvancedTextEditor, _vm.AteCommand}
                ,{AvailableKeyCommands.DefaultTagEditor, _vm.DefaultTagEditorCommand}
            };

            KeyMapper.MapCommandToKeys(RadGridView, d);
        }

	    public void UpdatePlayQueueAfterTrackChange()
	    {
	        _vm.AutoAdjustTracks();
	        Rebind();
	    }

	    /// <summary>
	    /// Numbers items in current grid order from 0, so three rows get Index 0, 1 and 2. It then
	    /// rebinds the grid and, if the option is on, scrolls to the active track.
	    /// </summary>
	    public void Rebind()
	    {
		    int tel = 0;
		    foreach (HeliumTrack track in RadGridView.Items)
		    {
			    track.Index = tel;
			    tel++;
		    }

			RadGridView.Rebind();

            if (HeliumGlobal.Instance.CenterActiveTrackInPlayQueue) ScrollToActiveTrack();
	    }

		/// <summary>
		/// Clearing goes through the view model's RemoveAllCommand with a null parameter.
		/// </summary>
		public void ClearPlayQueue()
        {
            _vm.RemoveAllCommand.Execute(null);
        }


        /// <summary>
        /// Only the listed event types have an effect; any other type, and GenreSelected or
        /// ReleaseTypeSelected, is ignored.
        /// </summary>
        public void OnEvent(EventTypes eventType, int value = -1, string data = "", bool bdata = false, DateTime? date = null, object dataObject = null)
        {
            switch (eventType)
            {
                case EventTypes.RefreshPlayQueueIfActive:
                    // Acts only when the play queue is the active view or is docked. The work is
                    // marshalled synchronously to the UI thread.
                    if (GeneralAppHelpers.ActiveViewType == ViewTypes.PlayQueue || HeliumGlobal.Instance.PlayQueueIsDocked)
                    {
                        Dispatcher.Invoke(() =>
                        {
                            _vm.Refresh();
                            Rebind();
                        });
                    }
                    break;
                // Unlike the case above, this refreshes unconditionally and on the calling thread.
                case EventTypes.RefreshPlayQueue:
                    _vm.Refresh();
                    Rebind();
                    break;
                case EventTypes.DropOperationCompleted:
                    _vm.SavePlayQueue();
                    Rebind();
                    break;
                // For favourite and rating changes, value identifies the track the view model
                // reloads.
                case EventTypes.FavouriteChanged:
                    _vm.RefreshTrack(value);
                    Rebind();
                    break;
                case EventTypes.GenreSelected:
                    break;
                case EventTypes.RatingChanged:

                    _vm.RefreshTrack(value);
                    Rebind();
                    break;
                case EventTypes.ReleaseTypeSelected:
                    break;
                // Refreshes the view model without Rebind, so Index values and scroll position are
                // left as they were.
                case EventTypes.FilesTagged:

                    _vm.Refresh();
                    break;
                case EventTypes.OptionsUpdated:
                    bindShortCuts();
                    break;
                case EventTypes.PlaycounterUpdated:
                    // If data does not parse, pc is 0. date must be supplied, because date.Value
                    // throws when it is null.
                    int pc;
                    int.TryParse(data, out pc);
                    _vm.PlayCounterUpdated(value, date.Value, pc);
                    Dispatcher.Invoke(() => Rebind());
                    break;
            }
        }

        /// <summary>
        /// Columns load before anything else. A docked queue does not claim the active view, but
        /// ViewChanged is broadcast either way.
        /// </summary>
        private void PlayQueuePage_OnLoaded(object sender, RoutedEventArgs e)
        {
            LoadColumns();

            if (!HeliumGlobal.Instance.PlayQueueIsDocked) GeneralAppHelpers.ActiveViewType = ViewTypes.PlayQueue;
            EventBroadcaster.Instance.BroadcastEvent(EventTypes.ViewChanged);

            _vm.Refresh();

            GeneralAppHelpers.GetMainWindow.EnableNavigationButtons(true);
        }

        /// <summary>
        /// Sets the shared active index, plays the track the business layer resolves for it, and
        /// then rebinds so the grid reflects the change.
        /// </summary>
        public void PlayTrackByIndex(int index)
        {
            var s = ServiceLocator.Instance.PlayQueueBusiness;
            s.SetActivePlayQueueIndex(index);


            BassPlayer.Instance.PlayFile(s.ActiveTrack);

            Rebind();
        }

        /// <summary>
        /// Because the handler is class-wide, rows from other grids are rejected here. When
        /// undocked, the queue must also be the active view. Playback uses the selected item's
        /// PlayQueueIndex, not the clicked row or its display Index.
        /// </summary>
        private void OnMouseDoubleClick(object sender, RoutedEventArgs e)
        {
            var row = (GridViewRow)sender;
            RadGridView dataGrid = (RadGridView)row.GridViewDataControl;
            if (dataGrid != null && !dataGrid.Equals(RadGridView)) return;

            if (!HeliumGlobal.Instance.PlayQueueIsDocked)
            {
                if (GeneralAppHelpers.ActiveViewType != ViewTypes.PlayQueue) return;
            }

            var track = (HeliumTrack)RadGridView.SelectedItem;
            if (track != null)
            {
                IPlayQueueBusiness pqb = ServiceLocator.Instance.PlayQueueBusiness;
                pqb.SetActivePlayQueueIndex(track.PlayQueueIndex);

                BassPlayer.Instance.PlayFile(pqb.ActiveTrack);
                Rebind();
            }
        }

        /// <summary>
        /// With Shift held, the right-clicked row is added to the selection. Otherwise it replaces
        /// the selection only if it was not already selected, so right-clicking inside a
        /// multi-selection keeps that selection.
        /// </summary>
        private void RadContextMenu_OnOpened(object sender, RoutedEventArgs e)
        {
            var row = RadContextMenu.GetClickedElement<GridViewRow>();

            if (row != null)
            {
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    RadGridView.SelectedItems.Add(row.Item);
                }
                else if (!RadGridView.SelectedItems.Contains(row.Item))
                {
                    RadGridView.SelectedItem = row.Item;
                }
            }
        }

        private void MoveUpRadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
        {
            _vm.MoveUpCommand.Execute(null);
        }

        private void MoveDownRadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
        {
            _vm.MoveDownCommand.Execute(null);                
        }

        /// <summary>
        /// Positions in _vm.Tracks and UniqueIds are captured before the move. A selection at
        /// positions 3 and 5 is passed as [3, 5]. After the move and Rebind, rows are reselected by
        /// UniqueId because their positions have changed.
        /// </summary>
        public void MoveSelectedUp()
        {
            List<int> movelist = new List<int>();
            List<Guid> ids = new List<Guid>();

            foreach (var item in RadGridView.SelectedItems)
            {
	            movelist.Add(_vm.Tracks.IndexOf(((HeliumTrack)(item))));
                ids.Add(((HeliumTrack)(item)).UniqueId);
            }

            _vm.MoveItemsUp(movelist);

            Rebind();
            foreach (Guid g in ids)
            {
                var track = _vm.Tracks.FirstOrDefault(x => x.UniqueId.Equals(g));
                RadGridView.SelectedItems.Add(track);
            }

            RadGridView.Focus();
        }

        /// <summary>
        /// Mirror of MoveSelectedUp: positions go to MoveItemsDown, then the rows are reselected by
        /// UniqueId.
        /// </summary>
        public void MoveSelectedDown()
        {
            List<int> movelist = new List<int>();
            List<Guid> ids = new List<Guid>();

            foreach (var item in RadGridView.SelectedItems)
            {
               movelist.Add(_vm.Tracks.IndexOf(((HeliumTrack)(item))));
                ids.Add(((HeliumTrack)(item)).UniqueId);
            }

            _vm.MoveItemsDown(movelist);

            Rebind();
            foreach (Guid g in ids)
            {
	            var track = _vm.Tracks.FirstOrDefault(x => x.UniqueId.Equals(g));

                RadGridView.SelectedItems.Add(track);
            }

            RadGridView.Focus();
        }

        /// <summary>
        /// Translates the menu item captions once the menu is initialized.
        /// </summary>
        private void RadContextMenu_OnInitialized(object sender, EventArgs e)
        {
            GeneralAppHelpers.TranslateContextMenu((RadContextMenu) sender);
        }

        /// <summary>
        /// The offset is rowHeight × (active index − (visibleRows/2 − 1)). With 21 visible rows,
        /// height 20 and active index 50, half is 10 − 1 = 9 and the offset is 1000 − 180 = 820,
        /// which puts the active track nine rows below the top.
        /// </summary>
        private void ScrollToActiveTrack()
        {
            if (_visibleRows <= 0) return;

            int tel = HeliumGlobal.Instance.ActivePlayQueueIndex;

            ScrollViewer scrollViewer = RadGridView.ChildrenOfType<ScrollViewer>().FirstOrDefault();
            var half = _visibleRows / 2;
            half--;
            scrollViewer?.ScrollToVerticalOffset(_rowHeight * tel - half * _rowHeight);
        }

        private void RadGridView_OnLayoutUpdated(object sender, EventArgs e)
        {
            // Recomputed on every layout pass, so the value follows grid resizes.
            _visibleRows = RadGridView.ChildrenOfType<GridViewRow>().Count() - 1; //due to columnheader

            _rowHeight = RadGridView.RowHeight;
        }

#region column mamagement

        /// <summary>
        /// Docked and undocked queues keep separate column layouts.
        /// </summary>
        private string ActiveColumnFile
        {
            get
            {
                if (HeliumGlobal.Instance.PlayQueueIsDocked)
                    return TalrofenHelpers.PlayqueueColumnsDockedFile;
                return TalrofenHelpers.PlayqueueColumnsFile;
            }
        }

        public void ReloadColumns()
        {
            LoadColumns();
        }

        private void LoadColumns()
        {
            // Without a saved file, the grid keeps the columns it already has.
            if (!File.Exists(ActiveColumnFile)) return;

            var json = File.ReadAllText(ActiveColumnFile);
            List<ColumnItem> columnItems = JsonConvert.DeserializeObject<List<ColumnItem>>(json);

            GeneralAppHelpers.SetColumns(columnItems, RadGridView, true);
        }

        /// <summary>
        /// Reads the live columns, reindexes them, and overwrites the active layout file.
        /// </summary>
        private void SaveColumns()
        {
            List<ColumnItem> columnItems = GeneralAppHelpers.GetColumns(RadGridView, true);

            GeneralAppHelpers.ReindexColumns(columnItems);
            var json = JsonConvert.SerializeObject(columnItems);
            File.WriteAllText(ActiveColumnFile, json);
        }

        private void SelectColumns_OnClick(object sender, RadRoutedEventArgs e)
        {
            // The current layout is saved first, so a cancelled dialog still leaves the file
            // matching the grid. The result is applied and saved again only on OK.
            SaveColumns();
            SelectColumns dial = new SelectColumns();
            dial.Populate(GeneralAppHelpers.GetColumns(RadGridView, true), false);
            dial.ShowDialog();
            if (dial.DialogResult == true)
            {
                List<ColumnItem> columnItems = dial.GetResult();
                GeneralAppHelpers.SetColumns(columnItems, RadGridView, false);
                SaveColumns();
            }
        }
#endregion


        public string SelectedFile
        {
            // Full filename of the selected item, or an empty string when nothing is selected.
            get { return RadGridView.SelectedItem != null ? ((HeliumTrack)(RadGridView.SelectedItem)).FullFilename : string.Empty; }
        }

        public IMFileList SelectedFiles
        {
            get
            {
                // Builds a new list on every read, adding each selected track's filename and
                // DetailId with the flag true.
                IMFileList fileList = new IMFileList();

                foreach (var item in RadGridView.SelectedItems)
                {
                    var track = (HeliumTrack)item;
                    fileList.AddItem(track.FullFilename,track.DetailId,true);
                }

                return fileList;
            }
        }
        public IEnumerable<INeonTrack> SelectedNeonTracks
        {
            get
            {
	            // A new list on each read, so callers cannot change the grid selection through it.
	            var l = new List<INeonTrack>();

                foreach (var item in RadGridView.SelectedItems)
                {
                    l.Add((HeliumTrack)item);
                }

                return l;
            }
        }

        /// <summary>
        /// Album and artist selections are always new empty lists here.
        /// </summary>
        public IEnumerable<INeonAlbum> SelectedNeonAlbums => new List<HeliumAlbum>();

        public IEnumerable<INeonArtist> SelectedNeonArtists => new List<HeliumArtist>();

        /// <summary>
        /// These getter-only auto-properties are never assigned in this class, so they stay at
        /// their default of null.
        /// </summary>
        public INeonAlbum SelectedAlbum { get; }

        public RelayCommand ActiveExecScriptCommand { get; }
        public RelayCommand ActiveSetReleaseTypeCommand { get; }
        public IMFileList AllFilesInView { get; }

        public void InvokeSelectColumns()
        {
            // Reuses the click handler with a null sender, which the handler does not read.
            this.SelectColumns_OnClick(null, new RadRoutedEventArgs());
        }

        /// <summary>
        /// Returns null, unlike SelectedNeonAlbums, so callers must check for null.
        /// </summary>
        public IEnumerable<HeliumAlbum> SelectedAlbums => null;
        public IEnumerable<HeliumArtist> SelectedArtists { get; }

        public ViewModelBase ViewModel => _vm;

        /// <summary>
        /// Returns null for every key.
        /// </summary>
        public RelayCommand CommandByKey(string key)
        {
            return null;
        }

        /// <summary>
        /// Each column reorder rewrites the layout file.
        /// </summary>
        private void RadGridView_OnColumnReordered(object sender, GridViewColumnEventArgs e)
        {
            SaveColumns();
        }

        /// <summary>
        /// Each width change rewrites the layout file, so one drag can cause several writes.
        /// </summary>
        private void RadGridView_OnColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            SaveColumns();
        }
		
		public void AddFilesToPlayQueueAtPosition(int position, IEnumerable<HeliumTrack> tracks)
		{
        }

		public void ToggleQuickTagEditor(bool change = true)
        {
        }

	    /// <summary>
	    /// Shows the track count followed by the translated words for "tracks" and "shown". It is
	    /// empty while the view model has no track list.
	    /// </summary>
	    public string StatusbarText => _vm.Tracks != null ? $"{_vm.Tracks.Count} {TranslationHelper.GetString("tracks")} {TranslationHelper.GetString("shown")}" : string.Empty;
    }
}
