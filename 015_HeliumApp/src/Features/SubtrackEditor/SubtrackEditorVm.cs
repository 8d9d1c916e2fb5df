/*
 * The view model behind the subtrack editor. It exposes commands that hand work to
 * TrackListControl, the shared BASS player, or the main-player helpers. Two option toggles are
 * written straight through to HeliumGlobal.Instance so the choice is kept. PopulateAsync records
 * the file's original subtrack database ids before loading them into the control, and
 * TracksModified compares the control's current ids against that snapshot. TrackListControl and
 * ActiveFile must be set before PopulateAsync or any command runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Helium.App.Classes.BassHelpers;
using Helium.App.Helpers;
using Helium.App.Infrastructure;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models;
using Helium.App.Types;
using Helium.App.UserControls;
using Telerik.Windows.Controls;

namespace Helium.App.Features.SubtrackEditor
{
    public class SubtrackEditorVm : ViewModelBase
    {
        private readonly IBassPlayer _player;

        public TrackListControl TrackListControl { get; set; }
        
        public string ActiveFile { get; set; }

        /// <summary>
        /// Initialized from the global setting when the view model is created; later changes to the
        /// global are not picked up until a new instance is made.
        /// </summary>
        private bool _useCapitalizer = HeliumGlobal.Instance.CapitalizerActive;
        public bool UseCapitalizer
        {
            get
            {
                return _useCapitalizer;
            }
            set
            {
                _useCapitalizer = value;
                // The global is updated before the change notification, so any handler reacting to
                // the notification already sees the new value.
                HeliumGlobal.Instance.CapitalizerActive = _useCapitalizer;
                OnPropertyChanged(() => UseCapitalizer);
            }
        }

        private bool _autoSetSortOrder = HeliumGlobal.Instance.AutoSetSortOrder;
        public bool AutoSetSortOrder
        {
            get
            {
                return _autoSetSortOrder;
            }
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

        public SubtrackEditorVm()
        {
            _player = ServiceLocator.Instance.BassPlayer;
            // Every command is built with only an execute delegate.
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
            // Create OpenFileDialog

            string directoryForDialog = String.Empty;

            try
            {
                // Same start-folder logic as the splitter dialog: invalid paths, a bare root, or a
                // missing folder leave the dialog without an initial directory.
                string directory = Path.GetDirectoryName(ActiveFile);
                if (directory != @"\" && Directory.Exists(directory))
                {
                    directoryForDialog = directory;
                }
            }
            catch (ArgumentException)
            {
            }

            string resultPath;
            if (GeneralToolHelpers.OpenFileDialogNew(out resultPath, directoryForDialog, String.Empty, @"CUE files (*.cue)|*.cue", ".cue"))
            {
                // The chosen CUE file's tracks are added for ActiveFile; cancelling the dialog
                // changes nothing.
                TrackListControl.AddTracksFromCueFile(resultPath, ActiveFile);
            }
        }

        /// <summary>
        /// Stays empty until PopulateAsync runs, so before that TracksModified is true whenever the
        /// control holds any tag.
        /// </summary>
        private List<int> _originalIds = new List<int>();

        public async Task PopulateAsync()
        {
            // The ids are captured before the control loads, in the order the business layer
            // returns them, which is the order TracksModified compares against.
            _originalIds = await ServiceLocator.Instance.TrackViewBusiness.SubtracksForFileAsync(ActiveFile);

            await TrackListControl.LoadSubtracksAsync(ActiveFile);
        }

        /// <summary>
        /// The comparison is positional. For example, original [5, 6, 7] against current [5, 7, 6]
        /// has equal counts but differs at index 1, so reordering alone counts as a modification.
        /// </summary>
        public bool TracksModified
        {
            get
            {
                var tracklist = TrackListControl.ViewModel.Tags.Select(x => x.DatabaseId).ToList();
                if (tracklist.Count != _originalIds.Count)
                {
                    return true;
                }

                for (int i = 0; i < tracklist.Count; i++)
                {
                    if (tracklist[i] != _originalIds[i])
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        private void ExecuteRewind(object param)
        {
            _player.RewindSole();
        }

        private void ExecutePlay(object param)
        {
            string file = ActiveFile;
            // A missing file makes Play do nothing.
            if (!File.Exists(file))
            {
                return;
            }

            // Playback goes through the main player and starts at the selected track's offset,
            // while rewind and forward use the sole-player methods on _player.
            int offset = TrackListControl.GetOffsetToSelectedTrack();

            GeneralAppHelpers.PlayFileInMainPlayer(file, offset);
        }

        private void ExecutePause(object param)
        {
            GeneralAppHelpers.PauseFileInMainPlayer();
        }

        private void ExecuteStop(object param)
        {
            GeneralAppHelpers.StopFileInMainPlayer();
        }

        private void ExecuteForward(object param)
        {
            _player.ForwardSole();
        }
    }
}
