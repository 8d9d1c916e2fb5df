/*
 * Edits the subtracks of one audio file. Populate records that file's subtrack IDs from the track
 * view service and loads the subtracks into TrackListControl. TracksModified later compares the
 * control's current ID order against that snapshot. The add, remove and CUE import commands work
 * through the control, and the transport commands drive the shared BassPlayer instance.
 * TrackListControl and ActiveFile must be set before Populate or any command that uses them runs,
 * since those members dereference them directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Interfaces;
using Helium.App.Models;
using Helium.App.Types;
using Helium.App.UserControls;
using Helium.Core.Utils;
using Helium.Models;
using Telerik.Windows.Controls;
using Helium.Core.Utils.Win;
using System.IO;
using Helium.App.Infrastructure.Commands;

namespace Helium.App.ViewModels
{
    public class SubtrackEditorVm : ViewModelBase
    {
        public TrackListControl TrackListControl { get; set; }
        public string ActiveFile { get; set; }

        /// <summary>
        /// Starts from the global setting when the view model is built, and the setter writes each
        /// change back to HeliumGlobal so other readers of that setting see it.
        /// </summary>
        private bool _useCapitalizer = HeliumGlobal.Instance.CapitalizerActive;
        public bool UseCapitalizer
        {
            get { return _useCapitalizer; }
            set
            {
                _useCapitalizer = value;
                HeliumGlobal.Instance.CapitalizerActive = _useCapitalizer;
                OnPropertyChanged(() => UseCapitalizer);
            }
        }

        private bool _autoSetSortOrder = HeliumGlobal.Instance.AutoSetSortOrder;
        public bool AutoSetSortOrder
        {
            get { return _autoSetSortOrder; }
            set
            {
                _autoSetSortOrder = value;
                HeliumGlobal.Instance.AutoSetSortOrder = _autoSetSortOrder;
                OnPropertyChanged(() => AutoSetSortOrder);
            }
        }

        public RelayCommand AddCommand { get; }
        public RelayCommand RemoveCommand { get; }
        public RelayCommand LoadCueCommand { get; }
        public RelayCommand RewindCommand { get; }
        public RelayCommand PlayCommand { get; }
        public RelayCommand PauseCommand { get; }
        public RelayCommand StopCommand { get; }
        public RelayCommand ForwardCommand { get; }

        /// <summary>
        /// Ordered snapshot of subtrack IDs taken by Populate. It is empty until then, so
        /// TracksModified reports true whenever the control already holds any tags.
        /// </summary>
        private List<int> _originalIds = new List<int>();

        public SubtrackEditorVm()
        {
            AddCommand = new RelayCommand(ExecuteAdd);
            RemoveCommand = new RelayCommand(ExecuteRemove);
            LoadCueCommand = new RelayCommand(ExecuteLoadCue);
            RewindCommand = new RelayCommand(ExecuteRewind);
            PlayCommand = new RelayCommand(ExecutePlay);
            PauseCommand = new RelayCommand(ExecutePause);
            StopCommand = new RelayCommand(ExecuteStop);
            ForwardCommand = new RelayCommand(ExecuteForward);
        }

        private void ExecuteAdd(object param)
        {
            TrackListControl.AddTrack(ActiveFile);
        }

        private void ExecuteRemove(object param)
        {
            TrackListControl.DeleteSelectedTracks();
        }

        private void ExecuteLoadCue(object param)
        {
            // Stays empty when no usable folder can be derived from ActiveFile, and is passed to
            // the dialog as the starting directory.
            var initialDirectory = string.Empty;
            try
            {
                // GetDirectoryName can throw ArgumentException for malformed paths, which the
                // catch below swallows. A null result fails Directory.Exists. A path like
                // "\song.flac" yields "\", which the check rejects explicitly.
                var dir = Path.GetDirectoryName(ActiveFile);
                if (dir != @"\" && Directory.Exists(dir))
                {
                    initialDirectory = dir;
                }
            }
            catch (ArgumentException)
            { }

            // The import only happens when the dialog returns true, so cancelling leaves the track
            // list untouched.
            if (GeneralAppHelpers.OpenFileDialogNew(out var fileName, initialDirectory, "", "CUE files (*.cue)|*.cue", ".cue"))
            {
                TrackListControl.AddTracksFromCueFile(fileName, ActiveFile);
            }
        }

        public void Populate()
        {
            var service = ServiceLocator.Instance.TrackViewBusiness;

            // Capture current file's subtracks for change detection
            _originalIds = service.SubtracksForFile(ActiveFile);

            TrackListControl.LoadSubtracks(ActiveFile);
        }

        /// <summary>
        /// The comparison is order-sensitive, so reordering counts as a change. With snapshot [4,7]
        /// and current [7,4] the counts match, but index 0 differs (7 vs 4), so the result is true.
        /// </summary>
        public bool TracksModified
        {
            get
            {
                // Get ordered list of IDs from the control
                var currentIds = TrackListControl.ViewModel.Tags.Select(x => x.DatabaseId).ToList();

                // If counts differ, they're different
                if (currentIds.Count != _originalIds.Count) return true;

                // Check element-wise
                for (var i = 0; i < currentIds.Count; i++)
                {
                    if (currentIds[i] != _originalIds[i]) return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Rewind, pause, stop and forward act on the shared player directly and do not check
        /// ActiveFile.
        /// </summary>
        private void ExecuteRewind(object param)
        {
            BassPlayer.Instance.RewindSole();
        }

        private void ExecutePlay(object param)
        {
            // Skips playback when the file is missing on disk, so no player call is made.
            if (!File.Exists(ActiveFile)) return;

            // The control's offset for the selected track is passed to the player as the subtrack
            // to seek to.
            var index = TrackListControl.GetOffsetToSelectedTrack();

            var seekToSubTrack = index;

            BassPlayer.Instance.PlayFileByFilename(ActiveFile, seekToSubTrack, false, 0d);
        }

        private void ExecutePause(object param)
        {
            BassPlayer.Instance.PauseSole(false);
        }

        private void ExecuteStop(object param)
        {
            BassPlayer.Instance.StopSole();
        }

        private void ExecuteForward(object param)
        {
            BassPlayer.Instance.ForwardSole();
        }
    }
}
