/*
 * Shows a list of tracks in a Telerik RadGridView next to a QuickTag side pane, and passes grid
 * actions to a MyComputerViewModel. The constructor connects the view model's callbacks, keyboard
 * shortcuts and a class-wide double-click handler. Grid selection goes to the view model and the
 * QuickTag control, and cell edits are written back into each HeliumTrack and flagged as pending
 * changes. Column order and widths are saved to a JSON file and reloaded when the page loads.
 * Broadcast events arrive through OnEvent and trigger reloads or tag-cache updates; the selection,
 * saved by filename beforehand, is restored in RadGridView_OnDataLoaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Helium.App.Classes;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using ISelectedFile = Helium.App.Interfaces.ISelectedFile;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.Models;
using Helium.App.ViewModels;
using NeonScripting;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using WPFFolderBrowser;
using Helium.App.UserControls;
using Helium.Abstractions.Types;
using Helium.Abstractions.Models;
using Helium.Abstractions.Interfaces.Models;
using Helium.Models.Types;
using ZalreLia.Abstractions.Types;
using Newtonsoft.Json;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Helpers;

namespace Helium.App.Views
{
    /// <summary>
    /// Interaction logic for MyComputerPage.xaml
    /// user control extending RadGridView control display for Track Data Editing
    /// </summary>
    public partial class MyComputerPage : ISelectedFile, IStatusbar, IEventListener
    {
        /// <summary>
        /// Progress animation taken from the page resources; the view model starts and stops it
        /// only through its SetAnimationState callback.
        /// </summary>
        private readonly Storyboard _sb;
        /// <summary>
        /// Full filenames of the rows that were selected when RefreshMyComputer arrived;
        /// RadGridView_OnDataLoaded reselects them once and then clears the list.
        /// </summary>
        private List<string> _selectedItems = new List<string>();
        /// <summary>
        /// Path of the JSON column layout that LoadColumns reads and SaveColumns overwrites.
        /// </summary>
        private readonly string _activeColumnsFile = TalrofenHelpers.MyComputerColumnsFile;

        /// <summary>
        /// Created with the page and used as its DataContext, so XAML bindings and the handlers
        /// here share one instance.
        /// </summary>
        readonly MyComputerViewModel _vm = new MyComputerViewModel();

        /// <summary>
        /// ctor
        /// </summary>
        public MyComputerPage()
        {
            // Must run first: the grid, the QuickTag control and the storyboard resource used
            // below only exist after the XAML is loaded.
            InitializeComponent();
            // FindResource throws if the key is missing; the "as" cast yields null if the resource
            // is not a Storyboard.
            _sb = FindResource("ProgressDiscStoryboardMyc") as Storyboard; ;
            _vm.SetAnimationState += b =>
            {
                GeneralAppHelpers.SetAnimationState(b, _sb);
            };

            // The view model gets the grid itself and a callback that redraws its rows, so it can
            // refresh the view without referencing the page.
            _vm.GridView = RadGridView;
            _vm.UpdateItemSourceAction += () => { RadGridView.Items.Refresh(); };
            _vm.QuickTagUserControl = QuickTagUserControl;
            // The QuickTag fields are filled now but stay disabled until
            // RadGridView_OnSelectionChanged reports at least one selected track.
            QuickTagUserControl.Populate();
            QuickTagUserControl.EnableControl(false);

            DataContext = _vm;

            BindShortCuts();
            // A class handler fires for double-clicks on GridViewRow in every RadGridView, not
            // only this one, which is why OnMouseDoubleClick checks which grid the row belongs to.
            System.Windows.EventManager.RegisterClassHandler(typeof(GridViewRow), MouseDoubleClickEvent, new RoutedEventHandler(OnMouseDoubleClick));

            // Passing false applies the stored MyComputerQtHidden flag without flipping it.
            ToggleQuickTagEditor(false);
        }

        /// <summary>
        /// Links key commands to the view model's commands on the grid. It runs again on
        /// OptionsUpdated so the mapping is rebuilt after the options change.
        /// </summary>
        private void BindShortCuts()
        {
            Dictionary<AvailableKeyCommands, RelayCommand> dict = new Dictionary<AvailableKeyCommands, RelayCommand>
            {
                { AvailableKeyCommands.TagEditor, _vm.TeCommand},
                { AvailableKeyCommands.AteEditor, _vm.AteCommand},
                { AvailableKeyCommands.DefaultTagEditor, _vm.DefaultTagEditorCommand},
                { AvailableKeyCommands.EnqueueToPlayerNext, _vm.EnqueueNextCommand},
                { AvailableKeyCommands.EnqueueToPlayerLast, _vm.EnqueueLastCommand},
                { AvailableKeyCommands.Properties, _vm.PropertiesCommand}
            };
            KeyMapper.MapCommandToKeys(RadGridView, dict);
        }

        /// <summary>
        /// Refreshes the data from the DB.
        /// </summary>
        public async void Refresh()
        {
            // Because this is async void, callers cannot await it; control returns to them once
            // _vm.Refresh first suspends.
            await _vm.Refresh();
        }

        /// <summary>
        /// Sets the headers of the columns whose UniqueName is Custom1 to Custom10 to the
        /// user-defined names in HeliumGlobal; other columns keep their headers.
        /// </summary>
        private void UpdateColumnNames()
        {
            foreach (var col in RadGridView.Columns)
            {
                if (col.UniqueName == "Custom1") col.Header = HeliumGlobal.Instance.CustomFieldName1;
                else if (col.UniqueName == "Custom2") col.Header = HeliumGlobal.Instance.CustomFieldName2;
                else if (col.UniqueName == "Custom3") col.Header = HeliumGlobal.Instance.CustomFieldName3;
                else if (col.UniqueName == "Custom4") col.Header = HeliumGlobal.Instance.CustomFieldName4;
                else if (col.UniqueName == "Custom5") col.Header = HeliumGlobal.Instance.CustomFieldName5;
                else if (col.UniqueName == "Custom6") col.Header = HeliumGlobal.Instance.CustomFieldName6;
                else if (col.UniqueName == "Custom7") col.Header = HeliumGlobal.Instance.CustomFieldName7;
                else if (col.UniqueName == "Custom8") col.Header = HeliumGlobal.Instance.CustomFieldName8;
                else if (col.UniqueName == "Custom9") col.Header = HeliumGlobal.Instance.CustomFieldName9;
                else if (col.UniqueName == "Custom10") col.Header = HeliumGlobal.Instance.CustomFieldName10;
            }
        }

        /// <summary>
        /// Reacts to broadcast events
        /// </summary>
        public async void OnEvent(EventTypes eventType, int value = -1, string data = "", bool bdata = false,
            DateTime? date = null,
            object dataObject = null)
        {
            // Event types not listed here are ignored, as are the unused optional arguments.
            switch (eventType)
            {
                case EventTypes.FilesRenamed:
                    {
                        await _vm.Refresh();
                        break;
                    }
                case EventTypes.RefreshMyComputer:
                    {
                        // Selection is saved by FullFilename because refreshed rows may be new
                        // objects; every selected item must be a HeliumTrack or the cast throws.
                        _selectedItems = RadGridView.SelectedItems.Select(x => ((HeliumTrack)x).FullFilename).ToList();

                        //re-read all changed files from tagcache and update
                        Dictionary<string, string> dict = (Dictionary<string, string>)dataObject;
                        // The payload must be a Dictionary<string, string>; any other non-null
                        // type throws InvalidCastException at the cast above.
                        _vm.UpdateFilesFromTagCache(dict);

                        RadGridView.Items.Refresh();
                        break;
                    }
                case EventTypes.QtResized:
                    {
                        var vt = GeneralAppHelpers.ActiveViewType;
                        // FrameworkElement_OnSizeChanged broadcasts with the active view, so the
                        // active My Computer page keeps its own width and only inactive pages take
                        // the shared value.
                        if (vt != ViewTypes.MyComputerView)
                            QtColumnDef.Width = new GridLength(HeliumGlobal.Instance.MyComputerQtWidth);
                        break;
                    }
                case EventTypes.QtTemplateChanged:
                    {
                        // Rebuilds the QuickTag fields after the template changes.
                        QuickTagUserControl.Populate();
                        break;
                    }
                case EventTypes.OptionsUpdated:
                    {
                        // Headers are renamed first, then data reloads, then shortcuts are
                        // remapped so the new options take effect.
                        UpdateColumnNames();
                        this.Refresh();
                        BindShortCuts();
                        break;
                    }

                case EventTypes.QuickTagEditorChanged:
                    //Toggle QT-Editor on/off 
                    {
                        // Inactive pages re-apply the shared hidden flag without flipping it; when
                        // this page is the active view the event does nothing here.
                        var vt = GeneralAppHelpers.ActiveViewType;
                        if (vt != ViewTypes.MyComputerView)
                            ToggleQuickTagEditor(false);
                        break;
                    }
                case EventTypes.FileNotInDatabaseChanged:
                    {
                        break;

                    }
            }
        }

        /// <summary>
        /// Makes the right-clicked row part of the selection before the menu acts on it. With Shift
        /// it is added to the selection. Without Shift, an unselected row replaces the selection,
        /// while a row that is already selected keeps the current multi-selection.
        /// </summary>
        private void RadContextMenu_OnOpened(object sender, RoutedEventArgs e)
        {
            GridViewRow clickedRow = RadContextMenu.GetClickedElement<GridViewRow>();
            if (clickedRow != null)
            {
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
                {
                    RadGridView.SelectedItems.Add(clickedRow.Item);
                }
                else if(!RadGridView.SelectedItems.Contains(clickedRow.Item))
                {
                    RadGridView.SelectedItem = clickedRow.Item;
                }
            }

            var cm = sender as RadContextMenu;
            // Every menu entry is cast to RadMenuItem, so the menu may hold only RadMenuItem
            // entries or this throws.
            foreach (var y in cm.Items)
            {
                var x = (RadMenuItem)y;

                if (x.Name.Equals("ScriptsItem", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The Scripts submenu is rebuilt on every opening, bound to the view model's
                    // ExecScriptCommand.
                    MenuBuilder.BuildScriptsMenu(x, _vm.ExecScriptCommand, null);
                }
            }
        }

        private void RadContextMenu_OnInitialized(object sender, EventArgs e)
        {
            // Menu captions are translated once, when the menu is initialised.
            GeneralAppHelpers.TranslateContextMenu((RadContextMenu)sender, null);
        }

        private void OnMouseDoubleClick(object sender, RoutedEventArgs routedEventArgs)
        {
            GridViewRow row = (GridViewRow)sender;
            RadGridView grid = (RadGridView)row.GridViewDataControl;
            // Rows from other grids also reach this class handler and are ignored here.
            if (grid == null || !grid.Equals(this.RadGridView)) return;
            HeliumTrack item = (HeliumTrack)RadGridView.SelectedItem;

            // While a cell is being edited, the item of the first selected cell is played instead
            // of SelectedItem; First() throws if no cell is selected.
            if (_vm.IsEditing) item = (HeliumTrack)RadGridView.SelectedCells.First().Item;

            if (item != null)
            {
                BassPlayer.Instance.PlayFile(item, false);
            }

        }

        /// <summary>
        /// Renumbers Index to follow the current row order before rebinding; after a sort, the row
        /// shown on top gets 0, the next 1, and so on.
        /// </summary>
        private void Rebind()
        {
            int i = 0;
            foreach (HeliumTrack helItem in RadGridView.Items) helItem.Index = i++;
            RadGridView.Rebind();
        }

        private void RadGridView_OnColumnReordered(object sender, GridViewColumnEventArgs e)
        {
            // Any column move or resize is written to the layout file straight away.
            SaveColumns();
        }

        private void RadGridView_OnColumnWidthChanged(object sender, ColumnWidthChangedEventArgs e)
        {
            SaveColumns();
        }


        private void LoadColumns()
        {
            // With no saved file, the columns defined in XAML stay unchanged; malformed JSON makes
            // DeserializeObject throw.
            bool colFileExists = File.Exists(_activeColumnsFile);
            if (!colFileExists) return;

            string existingColumns = File.ReadAllText(_activeColumnsFile);
            List<ColumnItem> columns = JsonConvert.DeserializeObject<List<ColumnItem>>(existingColumns);
            GeneralAppHelpers.SetColumns(columns, RadGridView, true);
        }

        private void SaveColumns()
        {
            var columns = GeneralAppHelpers.GetColumns(RadGridView, true);
            GeneralAppHelpers.ReindexColumns(columns);
            string json = JsonConvert.SerializeObject(columns);
            // The whole file is replaced with the current layout each time.
            File.WriteAllText(_activeColumnsFile, json);
        }


        /// <summary>
        /// Invoke ColumnSelectionWindow and update columns
        /// </summary>
        private void SelectColumns_OnClick(object sender, RadRoutedEventArgs e)
        {
            // The current widths and order are saved before the dialog opens. The dialog gets the
            // current columns, and only a true DialogResult applies its result and saves again; on
            // Cancel the layout stays as just saved.
            SaveColumns();

            SelectColumns selcol = new SelectColumns();
            selcol.Populate(GeneralAppHelpers.GetColumns(RadGridView, true), false);
            selcol.ShowDialog();
            // DialogResult is nullable; null or false both count as cancelled.
            if (selcol.DialogResult != null && (bool)selcol.DialogResult)
            {
                var cols = selcol.GetResult();
                GeneralAppHelpers.SetColumns(cols, RadGridView, false);
                SaveColumns();
            }
        }
        private void CopyToFolderRadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
        {
            // Copies the selected files into a folder the user picks, keeping each file's name. A
            // file that already exists in the target is skipped, not overwritten, so of two
            // selected files with the same name only the first is copied. An empty selection
            // returns before the dialog opens, and File.Copy errors are not caught here.
            IMFileList sfl = _vm.SelectedFileList;
            if (sfl.FileList.Count == 0) return;
            
            WPFFolderBrowserDialog folderBrowserDialog =
                new WPFFolderBrowserDialog(TranslationHelper.GetString("SelectFolder"));

            var result = folderBrowserDialog.ShowDialog();
            if (result != null && (bool)result)
                foreach (IMFileItem file in sfl.FileList)
                {
                    string basename = Path.GetFileName(file.Filename);
                    string newFile = Path.Combine(folderBrowserDialog.FileName, basename);
                    if (!File.Exists(newFile)) File.Copy(file.Filename, newFile);
                }
        }

        private void RadGridView_OnPasted(object sender, RadRoutedEventArgs e)
        {
            // Pasted values bypass RadGridView_OnCellEditEnded, so pending changes are flagged
            // here.
            _vm.HasPendingChanges = true;
        }

        /// <summary>
        /// Allows inline editing only for columns listed in CanEditCell. An Artist cell on a track
        /// with more than one artist opens the multiple-artists dialog instead, and inline editing
        /// is then cancelled whether the dialog is confirmed or not. For example, a track with two
        /// artists opens the dialog, while a track with one artist is edited in the cell.
        /// </summary>
        private void RadGridView_OnBeginningEdit(object sender, GridViewBeginningEditRoutedEventArgs e)
        {
            GridViewCell cell = e.Cell;

            bool cancel = !CanEditCell(cell.Column.UniqueName);

            // The cell's DataContext must be a HeliumTrack.
            HeliumTrack track = (HeliumTrack)cell.DataContext;

            //special check if artist column is selected
            if (cell.Column.UniqueName == "Artist")
                if (track.Artists.Count > 1)
                {
                    EditMultipleArtists editMulArtists = new EditMultipleArtists();
                    MultipleArtists artists = new MultipleArtists();

                    foreach (HeliumArtistDetailItem artist in track.Artists)
                        artists.AddItem(artist.Function, artist.Name, "");

                    editMulArtists.MultipleArtists = artists;
                    editMulArtists.ShowDialog();

                    if (editMulArtists.DialogResult != null && (bool)editMulArtists.DialogResult)
                    {

                        var artistBusiness = ServiceLocator.Instance.ArtistViewBusiness;
                        artists = editMulArtists.GetResult;
                        // The artist list is rebuilt in dialog order; each ArtistId is looked up
                        // by name in the cached artist data.
                        track.Artists.Clear();

                        for (int i = 0; i < artists.Count; ++i)
                        {
                            var m = artists.GetItem(i);
                            HeliumArtistDetailItem item = new HeliumArtistDetailItem()
                            {
                                Function = m.Command,
                                Name = m.Artist,
                                ArtistId = artistBusiness.ArtistIdByNameFromCache(m.Artist)
                            };
                            track.Artists.Add(item);
                        }

                        // Marks the track as edited and rebinds the grid so the new artist list is
                        // shown.
                        track.Edited = true;

                        RadGridView.Rebind();
                    }

                    cancel = true;
                }

            e.Cancel = cancel;
        }

        /// <summary>
        /// Any edit that was not cancelled marks the track Edited and sets pending changes. Only
        /// RadComboBox editors get further handling here. Rating, popularity and release type are
        /// read from the combo selection and return early. Other fields take the typed text,
        /// capitalised if the capitalizer is on, and set the property named by the column's
        /// UniqueName.
        /// </summary>
        private void RadGridView_OnCellEditEnded(object sender, GridViewCellEditEndedEventArgs e)
        {
            if (e.EditAction != GridViewEditAction.Cancel)
            {
                HeliumTrack track = (HeliumTrack) e.Cell.DataContext;
                // Column.Tag must be a string or null; it identifies the field for the special
                // cases and for the capitalisation type.
                string tag = (string) e.Cell.Column.Tag;
                string propUniqueName = e.Cell.Column.UniqueName;

                ObjectHelpers.SetPropValue(track, "Edited", true);
                _vm.HasPendingChanges = true;

                if (e.EditingElement is RadComboBox)
                {
                    RadComboBox comboBox = (RadComboBox)e.EditingElement;
                    // Reading the inner TextBox captures typed values that are not in the list; if
                    // no TextBox is found, an empty string is written.
                    TextBox innerTextBox = comboBox.ChildrenOfType<TextBox>().FirstOrDefault();
                    string editedValueAsString = string.Empty;
                    if (innerTextBox != null) editedValueAsString = innerTextBox.Text;

                    if (tag == "TE_RATING")
                    {
                        // Rating is converted from the combo index by UpsizeRating; returning
                        // skips capitalisation and the generic property setter.
                        track.Rating = TalrofenHelpers.UpsizeRating(comboBox.SelectedIndex);
                        return;
                    }

                    if (tag == "TE_POPULARITY")
                    {
                        track.Obscure = TalrofenHelpers.UpsizeObscure(comboBox.SelectedIndex);
                        return;
                    }

                    if (tag == "TE_RELEASETYPE")
                    {
                        // The displayed item must be an AteReltypeItem; its ReleaseType is cast to
                        // the ReleaseTypes enum.
                        var item = (AteReltypeItem)comboBox.SelectionBoxItem;
                        track.ReleaseType = (ReleaseTypes)item.ReleaseType;
                        return;
                    }

                    // The capitalisation rule is chosen per field by the column tag.
                    if (HeliumGlobal.Instance.CapitalizerActive)
                    {
                        var wordReplacer = ServiceLocator.Instance.WordReplacerCapitalizer;
                        CapitalizationType ct =
                            CapitalizationFieldSettings.Instance.GetCapitalizationType(tag);
                        editedValueAsString = wordReplacer.Process(editedValueAsString, ct);
                    }

                    ObjectHelpers.SetPropValue(track, propUniqueName, editedValueAsString);

                    // A typed artist replaces the whole artist list with one entry. Its ArtistId
                    // comes from the cache when the name is found, otherwise -1; for example, an
                    // unknown name gives one entry with ArtistId -1.
                    if (propUniqueName == "Artist")
                    {
                        track.Artist = editedValueAsString;
                        var artistBusiness = ServiceLocator.Instance.ArtistViewBusiness;
                        HeliumArtist foundArtist = artistBusiness.GetArtistByNameFromCache(editedValueAsString);
                        if (foundArtist != null)
                        {
                            track.Artists.Clear();
                            track.Artists.Add(new HeliumArtistDetailItem() { ArtistId = foundArtist.ArtistId, Name = editedValueAsString });
                        }
                        else
                        {
                            track.Artists.Clear();
                            track.Artists.Add(new HeliumArtistDetailItem() { ArtistId = -1, Name = editedValueAsString });
                        }
                    }
                    // Editing Genre collapses the genre list to the single typed value.
                    if (propUniqueName == "Genre")
                    {
                        track.Genres.Clear();
                        track.Genres.Add(editedValueAsString);
                    }
                }
            }
        }

        private void RadGridView_OnSorted(object sender, GridViewSortedEventArgs e)
        {
            // After a sort the row indexes are renumbered to match the new order.
            Rebind();
        }

        /// <summary>
        /// Whitelist of column UniqueNames that may be edited inline; a new set is built on each
        /// call and matching is case-sensitive, so "Bpm" passes and "bpm" does not.
        /// </summary>
        private bool CanEditCell(string name)
        {
            var list = new HashSet<string> { "Title", "Subtitle", "Remix", "AlbumArtist", "Custom1", "Custom2", "Custom3", "Custom4",
                    "Custom5", "Custom6", "Custom7", "Custom8", "Custom9", "Custom10", "Popularity", "Isrc",
                    "Artist", "Album", "Rating", "Genre", "RelYear", "RecYear", "Bpm", "InitialKey", "Language",
                    "Mood", "Tempo", "Preference", "Situation", "Composer", "Lyricist", "ReleaseType", "CurrentCd", "TotalCds", "PartOfSeries","AlbumVersion"};

            return list.Contains(name);
        }

        #region ISelectedFile
        /// <summary>
        /// Full filename of the current item, or an empty string when nothing is selected.
        /// </summary>
        public string SelectedFile
        {
            get
            {
                if (RadGridView.SelectedItem != null)
                {
                    HeliumTrack track = (HeliumTrack)RadGridView.SelectedItem;
                    return track.FullFilename;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds a new list on each read; any exception is swallowed, so callers may get a partial
        /// or empty list.
        /// </summary>
        public IMFileList SelectedFiles
        {
            get
            {
                IMFileList sfl = new IMFileList();
                try
                {
                    List<HeliumTrack> tracks = GeneralAppHelpers.GetSelectedList(RadGridView);
                    foreach (HeliumTrack track in tracks) sfl.AddItem(track.FullFilename, track.DetailId, true);
                }
                catch
                {
                }
                return sfl;
            }
        }

        public IEnumerable<HeliumAlbum> SelectedAlbums { get; private set; }
        public IEnumerable<HeliumArtist> SelectedArtists { get; private set; }
        /// <summary>
        /// Evaluated on each access from the grid's current selection.
        /// </summary>
        public IEnumerable<INeonTrack> SelectedNeonTracks => GeneralAppHelpers.GetSelectedList(RadGridView);

        public RelayCommand ActiveExecScriptCommand => _vm.ExecScriptCommand;

        public IEnumerable<INeonAlbum> SelectedNeonAlbums { get; private set; }
        public IEnumerable<INeonArtist> SelectedNeonArtists { get; private set; }
        public INeonAlbum SelectedAlbum { get; private set; }
        public RelayCommand ActiveSetReleaseTypeCommand { get; private set; }
        public IMFileList AllFilesInView { get; private set; }

        /// <summary>
        /// Lets code outside the page open the column dialog; the handler does not use the null
        /// sender.
        /// </summary>
        public void InvokeSelectColumns()
        {
            SelectColumns_OnClick(null, new RadRoutedEventArgs());
        }
        #endregion

        #region IStatusbar

        /// <summary>
        /// Counts the view model's tracks; 0 when the view model or its list is null.
        /// </summary>
        public int NumberOfTracks => _vm?.Tracks != null ? _vm.Tracks.Count : 0;

        /// <summary>
        /// The count followed by the translated "tracks" and "shown" strings, separated by spaces;
        /// with 12 tracks it starts with "12 ".
        /// </summary>
        public string StatusbarText => $"{NumberOfTracks} {TranslationHelper.GetString("tracks")} {TranslationHelper.GetString("shown")}";
        #endregion

        private void SetComboboxIndex(RadComboBox comboBox)
        {
            if (_vm.SelectedTracks.Count == 1)
            {
                comboBox.SelectedIndex = 2;
            }
            else if (_vm.SelectedTracks.Count > 1)
            {
                List<string> values = new List<string>();
                for (int i = 2; i < comboBox.Items.Count; ++i)
                {
                    string val = (string)comboBox.Items[i];
                    if (values.IndexOf(val) == -1) values.Add(val);
                }

                if (values.Count > 1) comboBox.SelectedIndex = 1;
                else comboBox.SelectedIndex = 2;
            }
        }

        /// <summary>
        /// A new list is built from the selection and shared by the view model and QuickTag
        /// control; QuickTag is enabled only when at least one track is selected.
        /// </summary>
        private void RadGridView_OnSelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            //handle selected items
            List<HeliumTrack> selTracks = new List<HeliumTrack>();
            foreach (var item in RadGridView.SelectedItems)
            {
                selTracks.Add((HeliumTrack)item);
            }
            _vm.SelectedTracks = selTracks;

            QuickTagUserControl.SelectedTracks = selTracks;
            QuickTagUserControl.EnableControl(selTracks.Any());
        }

        private void RadGridView_OnSelectionChanging(object sender, SelectionChangingEventArgs e)
        {
            // When QuickTag holds changed data and the option is on, the pending changes are saved
            // before the selection moves, and the event is marked handled.
            if (QuickTagUserControl.DataIsChanged && HeliumGlobal.Instance.ApplyQuickTagChangesWhenDataDiffersMyComputer)
            {
                _vm.SaveChangesCommand.Execute(null);
                e.Handled = true;
            }
        }

        private void MyComputerPage_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The saved layout is applied on Loaded, when the XAML columns already exist.
            LoadColumns();
        }

        private void FrameworkElement_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            //broadcast view change
            if (!(QtColumnDef.ActualWidth == HeliumGlobal.Instance.MyComputerQtWidth))
            {
                HeliumGlobal.Instance.MyComputerQtWidth = QtColumnDef.ActualWidth;
                EventBroadcaster.Instance.BroadcastEvent(EventTypes.QtResized,
                    (int)GeneralAppHelpers.ActiveViewType);
            }
        }

        /// <summary>
        /// Toggle Visibility of the QuickTag editor
        /// </summary>
        public void ToggleQuickTagEditor(bool change = true)
        {
            // With change true the shared hidden flag is flipped first; with false the current
            // flag is only applied.
            if (change) HeliumGlobal.Instance.MyComputerQtHidden = !HeliumGlobal.Instance.MyComputerQtHidden;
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
                var width = HeliumGlobal.Instance.MyComputerQtWidth;
                // A stored width of 0 or 1 falls back to 256 so the pane reopens at a usable size.
                if (width <= 1) width = 256;
                QtColumnDef.Width = new GridLength(width);
                GridSplitter.Visibility = Visibility.Visible;
                LeftPane.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Reselects, by FullFilename, the rows saved when RefreshMyComputer arrived; files no
        /// longer in the view are dropped. The list is cleared so later loads do not reselect
        /// again, and the first reselected row becomes the current item.
        /// </summary>
        private void RadGridView_OnDataLoaded(object sender, EventArgs e)
        {
            //re-select items when refreshed
            if (_selectedItems != null && _selectedItems.Count > 0)
            {
                RadGridView.SelectedItems.Clear();
                foreach (string item in _selectedItems)
                {
                    var track = _vm.Tracks.FirstOrDefault(x => x.FullFilename == item);
                    if (track != null) RadGridView.SelectedItems.Add(track);
                }
                _selectedItems.Clear();

                RadGridView.Focus();
                if (RadGridView.SelectedItems.Any())
                {
                    RadGridView.CurrentItem = RadGridView.SelectedItems[0];
                }
            }
        }
    }
}
