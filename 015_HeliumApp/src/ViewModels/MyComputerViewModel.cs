/*
 * Shows and edits the audio files of a folder on disk. BrowsePath records the folder and the
 * recursion flag, and Refresh enumerates files on a worker thread, keeping those the audio reader
 * recognises. It numbers them, replaces Tracks and asks the view to rebind and autosize through
 * the Action hooks the view sets. Commands act on SelectedTracks, which the view keeps current:
 * play and queue hand them to the play queue, removal only drops rows, and the properties and
 * context-menu actions use the same selection. Edited tracks are written back by SaveChanges,
 * which then recomputes HasPendingChanges from whatever is still unsaved.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Threading.Tasks;
using Helium.Abstractions.Models;
using Helium.App.Classes;
using Helium.App.Dialogs;
using Helium.App.Features.ContextMenuDesigner;
using Helium.App.Features.Properties;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;
using Telerik.Windows.Controls;

namespace Helium.App.ViewModels
{
    /// <summary>
    /// "My computer": the audio files of a folder on disk (not the library), read with their tags into
    /// <see cref="Tracks"/>; played or queued from there, and in edit mode changed and written back to the files.
    /// </summary>
    public partial class MyComputerViewModel : ViewModelBase
    {
        private ObservableCollection<HeliumTrack> _tracks;
        private List<HeliumTrack> _selectedTracks;
        private bool _isEditing;
        private bool _hasPendingChanges;
        /// <summary>
        /// The folder and recursion flag of the last browse; Refresh reads them, so Refresh and
        /// RefreshRecurse re-read that same folder.
        /// </summary>
        private string _path;
        private bool _recurse;

        /// <summary>
        /// Hooks set by the view so this class can ask it to autosize columns, rebind the grid or
        /// react to edit mode. Every call site is null-guarded, so an unset hook is just skipped.
        /// </summary>
        public Action AutoSizeAction { get; set; }
        public Action UpdateItemSourceAction { get; set; }
        public Action RebindSoftAction { get; set; }
        public Action EditModeToggled { get; set; }
        public Helium.App.UserControls.QuickTagUserControl QuickTagUserControl { get; set; }
        /// <summary>
        /// Only the latest busy operation's source is kept; starting another one cancels the
        /// previous token.
        /// </summary>
        private CancellationTokenSource _busyCancellation;
        private bool _isBusy;

        /// <summary>True while a folder is read (from the list or the folder tree).</summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set { _isBusy = value; OnPropertyChanged(() => IsBusy); }
        }

        public RelayCommand ExecScriptCommand { get; }
        public RelayCommand MenuActionCommand { get; }
        public RelayCommand PropertiesCommand { get; }

        /// <summary>The Index of the track and the column of the grid's current cell (edit mode works from them).</summary>
        public int SelectedRow { get; set; }
        public string SelectedColumn { get; set; }

        public RadGridView GridView { get; set; }

        public RelayCommand PlayCommand { get; }
        public RelayCommand EnqueueNextCommand { get; }
        public RelayCommand EnqueueLastCommand { get; }
        public RelayCommand ToggleEditModeCommand { get; }
        public RelayCommand SaveChangesCommand { get; }
        public RelayCommand RemoveTracksCommand { get; }

        public MyComputerViewModel()
        {
            // Play and both queue commands pass a copy of the selection to the play queue, and are
            // enabled only while something is selected.
            PlayCommand = new RelayCommand(_ => ServiceLocator.Instance.PlayQueueBusiness.EnqueueAndPlay(TracksToPlay()), HasSelection);
            EnqueueNextCommand = new RelayCommand(_ => ServiceLocator.Instance.PlayQueueBusiness.EnqueueNext(TracksToPlay()), HasSelection);
            EnqueueLastCommand = new RelayCommand(_ => ServiceLocator.Instance.PlayQueueBusiness.EnqueueLast(TracksToPlay()), HasSelection);
            // Edit mode can only be toggled once the list has rows; EditModeToggled runs after the
            // flag flips, so the view sees the new value.
            ToggleEditModeCommand = new RelayCommand(_ =>
            {
                IsEditing = !IsEditing;
                EditModeToggled?.Invoke();
            }, () => Tracks != null && Tracks.Count > 0);
            // Save is enabled when edited rows are pending or when the quick tag pane reports
            // unsaved data of its own.
            SaveChangesCommand = new RelayCommand(_ => SaveChanges(), () => HasPendingChanges || QuickTagUserControl?.DataIsChanged == true);
            // Takes the selected rows out of the list only; the files stay on disk.
            RemoveTracksCommand = new RelayCommand(_ =>
            {
                // The selection is copied first so removing rows does not disturb the loop. It is
                // then reset to an empty list, which turns HasSelection false and disables the
                // selection-based commands.
                foreach (var track in SelectedTracks.ToList())
                    Tracks.Remove(track);
                SelectedTracks = new List<HeliumTrack>();
                UpdateItemSourceAction?.Invoke();
            }, HasSelection);
            // Only a ScriptExecArgs argument runs a script; any other parameter does nothing.
            ExecScriptCommand = new RelayCommand(o =>
            {
                if (o is ScriptExecArgs script) Features.Scripting.ScriptProgressWindow.ExecScript(script.Filename);
            });
            MenuActionCommand = new RelayCommand(ExecuteMenuAction);
            PropertiesCommand = new RelayCommand(ExecutePropertiesCommand, HasSelection);
            InitCellTools();
        }

        /// <summary>
        /// Declared without a body: in C#, calls to a partial void method that has no implementing
        /// declaration are removed, so the constructor's call then does nothing.
        /// </summary>
        partial void InitCellTools();

        /// <summary>The actions of the list's context menu (built from the "my computer" menu layout).</summary>
        private void ExecuteMenuAction(object o)
        {
            // Any parameter that is not MenuCommandArgs is ignored.
            if (o is not MenuCommandArgs args)
                return;
            switch (args.Action)
            {
                case CustomContextMenuItemAction.ToggleEditMode:
                    // Menu entries go through the same CanExecute checks as the bound commands, so
                    // the menu cannot run a command that is currently disabled.
                    if (ToggleEditModeCommand.CanExecute(null)) ToggleEditModeCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.Properties:
                    if (PropertiesCommand.CanExecute(null)) PropertiesCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.Remove:
                    if (RemoveTracksCommand.CanExecute(null)) RemoveTracksCommand.Execute(null);
                    break;
                case CustomContextMenuItemAction.SelectColumns:
                    SelectColumns();
                    break;
                case CustomContextMenuItemAction.AutosizeColumns:
                    AutoSizeAction?.Invoke();
                    break;
                case CustomContextMenuItemAction.CopyToFolder:
                    // Nothing is copied when the selection is empty; otherwise folder starts empty
                    // and is set by the callback the folder picker calls with the chosen path.
                    var files = SelectedFileList;
                    if (files.FileList.Count == 0)
                        break;
                    var folder = string.Empty;
                    GeneralToolHelpers.SelectFolder(string.Empty, x => { folder = x; }, "");
                    CopyFilesDialog.CopyFiles(files, folder);
                    break;
                case CustomContextMenuItemAction.BrowseFolderInWindowsExplorer:
                    // Only the first selected track is used; explorer's /select switch opens its
                    // folder with the file highlighted, and the path is quoted so spaces in it
                    // survive.
                    var track = SelectedTracks?.FirstOrDefault();
                    if (track != null)
                        System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + track.FullFilename + "\"");
                    break;
            }
        }

        private async void ExecutePropertiesCommand(object o)
        {
            // Rows whose file is no longer on disk are left out, and with none left no dialog
            // opens; the dialog is filled asynchronously before being shown modally.
            var tracks = SelectedTracks.Where(t => File.Exists(t.FullFilename)).ToList();
            if (tracks.Count == 0) return;
            var window = new FilePropertiesDialog();
            await window.InitializeToolAsync(tracks);
            window.ShowDialog();
        }

        /// <summary>The grid's columns (which, order, width) as saved last time.</summary>
        public void LoadColumns()
        {
            TrackListControlHelpers.LoadColumns(GridView, TalrofenHelpers.MyComputerColumnsFile);
        }

        public void SaveColumns()
        {
            // Skipped until the view has assigned GridView.
            if (GridView != null)
                TrackListControlHelpers.SaveColumns(GridView, TalrofenHelpers.MyComputerColumnsFile);
        }

        /// <summary>Lets the user pick the grid's columns, then keeps the choice.</summary>
        public void SelectColumns()
        {
            if (GridView == null) return;
            var dialog = new SelectColumns();
            dialog.Populate(ColumnHelpers.GetColumns(GridView, true), false);
            dialog.ShowDialog();
            // DialogResult is nullable, and closing without confirming counts as false, so the
            // columns stay as they were.
            if (dialog.DialogResult.GetValueOrDefault())
            {
                ColumnHelpers.SetColumns(dialog.GetResult(), GridView, false);
                SaveColumns();
            }
        }

        /// <summary>Marks the view busy; the token is cancelled when the next busy operation starts.</summary>
        public CancellationToken BeginBusyOperation()
        {
            // Cancels the token handed out by the previous busy operation before a new source
            // replaces it.
            _busyCancellation?.Cancel();
            _busyCancellation = new CancellationTokenSource();
            IsBusy = true;
            return _busyCancellation.Token;
        }

        public void EndBusyOperation()
        {
            // Only clears the flag; the current cancellation source stays until the next
            // BeginBusyOperation.
            IsBusy = false;
        }

        /// <summary>The view's key shortcuts (queue next/last, edit mode) on the track grid.</summary>
        public void BindShortcuts(UIElement element)
        {
            KeyMapper.MapCommandToKeys(element, new Dictionary<AvailableKeyCommands, RelayCommand>
            {
                { AvailableKeyCommands.QueueNext, EnqueueNextCommand },
                { AvailableKeyCommands.QueueLast, EnqueueLastCommand },
                { AvailableKeyCommands.ToggleEditMode, ToggleEditModeCommand }
            });
        }

        /// <summary>
        /// A null selection counts as no selection.
        /// </summary>
        private bool HasSelection() => SelectedTracks != null && SelectedTracks.Count > 0;

        private List<HeliumTrack> TracksToPlay() => SelectedTracks.ToList();

        public ObservableCollection<HeliumTrack> Tracks
        {
            get { return _tracks; }
            set { _tracks = value; OnPropertyChanged(() => Tracks); }
        }

        public List<HeliumTrack> SelectedTracks
        {
            get { return _selectedTracks; }
            set { _selectedTracks = value; OnPropertyChanged(() => SelectedTracks); }
        }

        /// <summary>The selected files in the form the tag editors and tools take.</summary>
        public IMFileList SelectedFileList
        {
            get
            {
                var list = new IMFileList();
                // A null selection gives an empty file list instead of failing.
                list.Assign(SelectedTracks ?? new List<HeliumTrack>());
                return list;
            }
        }

        public bool IsEditing
        {
            get { return _isEditing; }
            set { _isEditing = value; OnPropertyChanged(() => IsEditing); }
        }

        public bool HasPendingChanges
        {
            get { return _hasPendingChanges; }
            set { _hasPendingChanges = value; OnPropertyChanged(() => HasPendingChanges); }
        }

        /// <summary>
        /// Read from the global setting once, when the view model is created; later changes to that
        /// setting are not picked up here.
        /// </summary>
        public bool UseAutoSortOrder { get; set; } = HeliumGlobal.Instance.AutoSetSortOrder;

        /// <summary>Reads the audio files of <paramref name="path"/> (with its sub folders when asked) into the list.</summary>
        public async Task BrowsePath(string path, bool recurse = false)
        {
            // Resets recursion to the caller's choice and also stores the folder as the global
            // last My Computer folder.
            _path = path;
            _recurse = recurse;
            HeliumGlobal.Instance.LastMyComputerFolder = path;
            await Refresh();
        }

        public async Task RefreshRecurse()
        {
            // Recursion stays on for later Refresh calls until BrowsePath sets it again.
            _recurse = true;
            await Refresh();
        }

        /// <summary>Reads the current folder again.</summary>
        public async Task Refresh()
        {
            // An empty or missing folder gives an empty list rather than null, so checks on
            // Tracks.Count keep working.
            if (string.IsNullOrEmpty(_path) || !Directory.Exists(_path))
            {
                Tracks = new ObservableCollection<HeliumTrack>();
                UpdateItemSourceAction?.Invoke();
                return;
            }

            BeginBusyOperation();
            // The folder is copied to a local before the worker starts, so a BrowsePath during the
            // read does not change which folder this read enumerates.
            var path = _path;
            var option = _recurse ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            // Every file is tried whatever its extension; ReadTrack returns null for files the
            // reader reports as Unknown, and those are dropped, so three audio files plus one
            // unrecognised file give three rows.
            var tracks = await Task.Run(() => Directory.EnumerateFiles(path, "*.*", option)
                .Select(ReadTrack)
                .Where(x => x != null)
                .ToList());
            // Index is 1-based in enumeration order, so three files get 1, 2 and 3; RefreshFile
            // carries the number over to a re-read row.
            for (var i = 0; i < tracks.Count; i++)
                tracks[i].Index = i + 1;
            Tracks = new ObservableCollection<HeliumTrack>(tracks);
            // A fresh read replaces every row, so any unsaved edits are gone and the pending flag
            // is cleared.
            HasPendingChanges = false;
            EndBusyOperation();
            UpdateItemSourceAction?.Invoke();
            AutoSizeAction?.Invoke();
        }

        /// <summary>Reads one file's tags again into its row.</summary>
        public void RefreshFile(string filename)
        {
            RefreshFile(filename, filename, false);
        }

        /// <summary>Reads the file again into the row of <paramref name="oldFilename"/>, which may have been renamed.</summary>
        public void RefreshFile(string oldFilename, string newFilename, bool rebind)
        {
            // The row is found by a case-insensitive filename match; a null Tracks or no match
            // yields -1 and nothing changes.
            var index = Tracks?.ToList().FindIndex(x => string.Equals(x.FullFilename, oldFilename, StringComparison.OrdinalIgnoreCase)) ?? -1;
            if (index < 0)
                return;
            // If the new file cannot be read as audio, the old row is kept as it was.
            var track = ReadTrack(newFilename);
            if (track == null)
                return;
            // The replacement keeps the row's Index and position; assigning by index raises a
            // replace notification on the collection.
            track.Index = Tracks[index].Index;
            Tracks[index] = track;
            if (rebind)
                RebindSoftAction?.Invoke();
        }

        private static HeliumTrack ReadTrack(string filename)
        {
            // A file whose type comes back Unknown is not a recognised audio file; null tells the
            // callers to skip it.
            var audioFile = AudioFileFactory.GetInstance(false);
            audioFile.LoadFile(filename, false);
            if (audioFile.ActiveFileType == ZalreLia.Abstractions.Types.AudioFileTypes.Unknown)
                return null;
            return audioFile.ToHeliumTrack(false);
        }

        /// <summary>Writes the rows changed in edit mode or in the quick tag pane to their files.</summary>
        private void SaveChanges()
        {
            // Quick tag pane changes are applied to the tracks first, so they are written in the
            // same pass as grid edits.
            QuickTagUserControl?.ApplyChanges();
            BeginBusyOperation();
            // Each file is written separately: a failing write is logged and that track keeps
            // Edited, so the other files still save.
            foreach (var track in Tracks.Where(x => x.Edited).ToList())
            {
                try
                {
                    GeneralAppHelpers.WriteTrackTags(track);
                    track.Edited = false;
                }
                catch (Exception ex)
                {
                    ServiceLocator.Instance.Log.Warning("MyComputer: Error saving tags: " + track.FullFilename + " error: " + ex.Message);
                }
            }
            // Stays true only when some write failed, which keeps the save command enabled for a
            // retry.
            HasPendingChanges = Tracks.Any(x => x.Edited);
            EndBusyOperation();
            RebindSoftAction?.Invoke();
        }
    }
}
