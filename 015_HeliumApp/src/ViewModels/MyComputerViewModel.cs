using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Telerik.Windows.Controls;

namespace Helium.App.ViewModels
{
    /// <summary>
    /// "My computer": the audio files of a folder on disk (not the library), read with their tags into
    /// <see cref="Tracks"/>; played or queued from there, and in edit mode changed and written back to the files.
    /// </summary>
    public class MyComputerViewModel : ViewModelBase
    {
        private ObservableCollection<HeliumTrack> _tracks;
        private List<HeliumTrack> _selectedTracks;
        private bool _isEditing;
        private bool _hasPendingChanges;
        private string _path;
        private bool _recurse;

        public Action AutoSizeAction { get; set; }
        public Action UpdateItemSourceAction { get; set; }
        public Action RebindSoftAction { get; set; }
        public Action EditModeToggled { get; set; }
        public Helium.App.UserControls.QuickTagUserControl QuickTagUserControl { get; set; }
        public Action BeginBusyOperation { get; set; }
        public Action EndBusyOperation { get; set; }

        public RadGridView GridView { get; set; }

        public RelayCommand PlayCommand { get; }
        public RelayCommand EnqueueNextCommand { get; }
        public RelayCommand EnqueueLastCommand { get; }
        public RelayCommand ToggleEditModeCommand { get; }
        public RelayCommand SaveChangesCommand { get; }
        public RelayCommand RemoveTracksCommand { get; }

        public MyComputerViewModel()
        {
            PlayCommand = new RelayCommand(_ => ServiceLocator.Instance.PlayQueueBusiness.EnqueueAndPlay(TracksToPlay()), HasSelection);
            EnqueueNextCommand = new RelayCommand(_ => ServiceLocator.Instance.PlayQueueBusiness.EnqueueNext(TracksToPlay()), HasSelection);
            EnqueueLastCommand = new RelayCommand(_ => ServiceLocator.Instance.PlayQueueBusiness.EnqueueLast(TracksToPlay()), HasSelection);
            ToggleEditModeCommand = new RelayCommand(_ =>
            {
                IsEditing = !IsEditing;
                EditModeToggled?.Invoke();
            }, () => Tracks != null && Tracks.Count > 0);
            SaveChangesCommand = new RelayCommand(_ => SaveChanges(), () => HasPendingChanges);
            // Takes the selected rows out of the list only; the files stay on disk.
            RemoveTracksCommand = new RelayCommand(_ =>
            {
                foreach (var track in SelectedTracks.ToList())
                    Tracks.Remove(track);
                SelectedTracks = new List<HeliumTrack>();
                UpdateItemSourceAction?.Invoke();
            }, HasSelection);
        }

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

        public bool UseAutoSortOrder { get; set; } = HeliumGlobal.Instance.AutoSetSortOrder;

        /// <summary>Reads the audio files of <paramref name="path"/> (with its sub folders when asked) into the list.</summary>
        public async Task BrowsePath(string path, bool recurse = false)
        {
            _path = path;
            _recurse = recurse;
            HeliumGlobal.Instance.LastMyComputerFolder = path;
            await Refresh();
        }

        public async Task RefreshRecurse()
        {
            _recurse = true;
            await Refresh();
        }

        /// <summary>Reads the current folder again.</summary>
        public async Task Refresh()
        {
            if (string.IsNullOrEmpty(_path) || !Directory.Exists(_path))
            {
                Tracks = new ObservableCollection<HeliumTrack>();
                UpdateItemSourceAction?.Invoke();
                return;
            }

            BeginBusyOperation?.Invoke();
            var path = _path;
            var option = _recurse ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            var tracks = await Task.Run(() => Directory.EnumerateFiles(path, "*.*", option)
                .Select(ReadTrack)
                .Where(x => x != null)
                .ToList());
            for (var i = 0; i < tracks.Count; i++)
                tracks[i].Index = i + 1;
            Tracks = new ObservableCollection<HeliumTrack>(tracks);
            HasPendingChanges = false;
            EndBusyOperation?.Invoke();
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
            var index = Tracks?.ToList().FindIndex(x => string.Equals(x.FullFilename, oldFilename, StringComparison.OrdinalIgnoreCase)) ?? -1;
            if (index < 0)
                return;
            var track = ReadTrack(newFilename);
            if (track == null)
                return;
            track.Index = Tracks[index].Index;
            Tracks[index] = track;
            if (rebind)
                RebindSoftAction?.Invoke();
        }

        private static HeliumTrack ReadTrack(string filename)
        {
            var audioFile = AudioFileFactory.GetInstance(false);
            audioFile.LoadFile(filename, false);
            if (audioFile.ActiveFileType == ZalreLia.Abstractions.Types.AudioFileTypes.Unknown)
                return null;
            return audioFile.ToHeliumTrack(false);
        }

        /// <summary>Writes the rows changed in edit mode to their files.</summary>
        private void SaveChanges()
        {
            BeginBusyOperation?.Invoke();
            var temp = HeliumGlobal.Instance.TempPath;
            foreach (var track in Tracks.Where(x => x.Edited).ToList())
            {
                var audioFile = AudioFileFactory.GetInstance(false);
                audioFile.LoadFile(track.FullFilename, false);
                audioFile.MapFromHeliumTrack(track);
                var idv2TempFilename = $"{temp}{track.Index}.id32";
                var idv1TempFilename = $"{temp}{track.Index}.id31";
                audioFile.SaveId3V2CacheAsFile(idv2TempFilename, false);
                audioFile.SaveId3V1CacheAsFile(idv1TempFilename, true);
                try
                {
                    audioFile.WriteTagsToFile(track.FullFilename, idv2TempFilename, idv1TempFilename, string.Empty, false);
                    track.Edited = false;
                }
                catch (Exception ex)
                {
                    ServiceLocator.Instance.Log.Warning("MyComputer: Error saving tags: " + track.FullFilename + " error: " + ex.Message);
                }
            }
            HasPendingChanges = Tracks.Any(x => x.Edited);
            EndBusyOperation?.Invoke();
            RebindSoftAction?.Invoke();
        }
    }
}
