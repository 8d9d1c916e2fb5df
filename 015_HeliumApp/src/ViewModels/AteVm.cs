/*
 * Backs a step-through tag editor that walks a list of audio files one at a time, using one form
 * of tagged controls spread over the grids of a tab control. LoadFile reads the tag of the file at
 * Iterator, either from disk or from that file's cached ID3v2 stream, and pushes each field into
 * the control whose Tag string names it. SaveCurrent reads the controls back, writes them over the
 * loaded tag and serializes the result into _cacheList. Previous, Next and ApplyToAll each run
 * SaveCurrent before moving Iterator and calling LoadFile; stepping past the last file runs
 * SaveAllChanges, which writes every cached tag to the entry's temp files and updates the
 * database. BuildCache has to run after FileList and TabControl are set and before the first
 * LoadFile, because it creates the one-slot-per-file cache and wires the control buttons to the
 * commands.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Media;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Helium.Abstractions.Interfaces.TagToFilename;
using Helium.Abstractions.Models;
using Helium.App.Classes;
using Helium.App.Dialogs;
using Helium.App.Features.AdvancedTagEditor;
using Helium.App.Features.FilenameToTag;
using Helium.App.Helpers;
using Helium.App.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Interfaces;
using Helium.App.UserControls;
using Helium.App.UserControls.LockControls;
using Helium.App.Infrastructure.Bootstrapper;
using Keyfinder;
using Helium.Models;
using BrateRix.Abstractions.Entities;
using ZalreLia;
using ZalreLia.Abstractions.Interfaces;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;
using ZalreLia.TagFormats.ID3v2;
using Telerik.Windows.Controls;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Fx;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Helpers;

namespace Helium.App.ViewModels
{
    /// <summary>
    /// Nearly all methods here find their data by walking TabControl's tabs and matching each grid
    /// child by control type and by its Tag string, such as "TE_TITLE". Adding a field therefore
    /// means adding a tagged control and a matching case in LoadFile, in SaveCurrent and, if it
    /// should take part, in FilenameToTagExecute. A control whose tag has no case in a method is
    /// skipped there without error.
    /// </summary>
    public class AteVm : ViewModelBase
    {
        #region Public and private fields

        /// <summary>
        /// Base number for auto-incremented track numbers. LoadFile sets it once from the first
        /// file's track, with 1 as the fallback. SaveCurrent replaces it with the first file's
        /// control value whenever index 0 is saved. For example, a base of 5 makes the file at
        /// Iterator 3 show track 8 when AutoIncTracks is on.
        /// </summary>
        private int _initialTrackNumber;
        /// <summary>
        /// Makes LoadFile take the initial track number from the file only on the first load of
        /// index 0. After the user returns with Previous, the value SaveCurrent stored is kept
        /// instead of being reread from the file.
        /// </summary>
        private bool _initialTrackSet;
        /// <summary>
        /// Set from outside before BuildCache or LoadFile runs. Every walk casts each item's
        /// Content to ScrollViewer and that viewer's Content to Grid, so a tab with any other
        /// layout throws InvalidCastException in every method that scans the controls.
        /// </summary>
        public RadTabControl TabControl;
        /// <summary>
        /// Invoked with null sender and null args once SaveAllChanges has written every file and
        /// updated the database. It is not invoked when saving throws, so the editor stays open
        /// after the error dialog.
        /// </summary>
        public RoutedEventHandler CloseEventHandler { get; set; }
        /// <summary>
        /// Shared index into both FileList.FileList and _cacheList, which must stay the same
        /// length. It normally lies between 0 and Count - 1. ExecuteGoNext briefly pushes it to
        /// Count to signal the end, and LoadFile and SaveCurrent both return early at that value.
        /// </summary>
        public int Iterator { get; set; }
        public RelayCommand FilenameToTagCommand { get; }
        public RelayCommand PreviousCommand { get; }
        public RelayCommand NextCommand { get; }
        public RelayCommand CalculateBpmCommand { get; }
        public RelayCommand ManualBpmCommand { get; }
        public RelayCommand CalculateMusicKeyCommand { get; }
        public RelayCommand EditArtistsCommand { get; }
        public RelayCommand EditGenresCommand { get; }
        public RelayCommand EditLabelsCommand { get; }
        public RelayCommand EditIplCommand { get; }
        public RelayCommand EditMclCommand { get; }
        public RelayCommand RewindCommand { get; }
        public RelayCommand PlayCommand { get; }
        public RelayCommand PauseCommand { get; }
        public RelayCommand StopCommand { get; }
        public RelayCommand ForwardCommand { get; }
        public RelayCommand ApplyToAllCommand { get; }

        /// <summary>
        /// Evaluated on each read and raises no change notification, so a binding sees the count
        /// only as it stands when the binding first reads it.
        /// </summary>
        public bool HasMoreThanOneFile
        {
            get { return FileList.FileList.Count > 1; }
        }

        /// <summary>
        /// Public field whose entries supply the source Filename, the DatabaseId used for play
        /// counts, playback and manual BPM, and the temp filenames that SaveAllChanges writes to.
        /// </summary>
        public IMFileList FileList = new IMFileList();
        /// <summary>
        /// Holds one slot per file, created by BuildCache. A slot stays null until SaveCurrent
        /// serializes that file's edited tag into a MemoryStream. LoadFile and SaveCurrent prefer a
        /// filled slot over the file on disk, which lets edits survive moving back and forth.
        /// SaveAllChanges reads every slot, so each one must be filled by then.
        /// </summary>
        private readonly List<MemoryStream> _cacheList = new List<MemoryStream>();
        /// <summary>
        /// Artist data for the current file only. LoadFile repopulates it on each load unless the
        /// artist control is locked. The artist editor dialog replaces the instance, and
        /// SaveCurrent writes it to the tag.
        /// </summary>
        private MultipleArtists _multipleArtists = new MultipleArtists();
        /// <summary>
        /// These three flags copy the global settings when the view model is constructed. Their
        /// property setters write changes back to HeliumGlobal, which is what the load, save and
        /// lost-focus code actually reads.
        /// </summary>
        private bool _autoIncTracks = HeliumGlobal.Instance.AutoIncTracksActive;
        private bool _useCapitalizer = HeliumGlobal.Instance.CapitalizerActive;
        private bool _uutoSetSortOrder = HeliumGlobal.Instance.AutoSetSortOrder;
        /// <summary>
        /// Receives the BPM and key results computed on background tasks. UpdateBpm and
        /// UpdateInititalKey are the public entry points that push values into the form's controls.
        /// </summary>
        private readonly IAdvancedTagEditor _advancedTagEditor;
        /// <summary>
        /// Applied to the tag by reference in SaveCurrent after each cache save, and again in
        /// SaveAllChanges before the temp files are written, whenever _doPostProcess is set.
        /// </summary>
        private readonly ITagToString _tagToFilename;
        /// <summary>
        /// Starts true and is not reassigned anywhere in this class. It gates both post-processing
        /// passes through _tagToFilename.
        /// </summary>
        private bool _doPostProcess = true;
        private bool _isCalculatingKey;

        #endregion

        /// <summary>
        /// Builds every command up front. PreviousCommand is disabled on the first file, and the
        /// two calculate commands are disabled while their own calculation flag is set. NextCommand
        /// has no guard because ExecuteGoNext treats moving past the last file as the signal to
        /// save everything.
        /// </summary>
        public AteVm(IAdvancedTagEditor advancedTagEditor, ITagToString tagToFilename)
        {
            _tagToFilename = tagToFilename;
            _advancedTagEditor = advancedTagEditor;
            Iterator = 0;
            PreviousCommand = new RelayCommand(DoPrevious, () => Iterator > 0);
            NextCommand = new RelayCommand(ExecuteGoNext);
            EditArtistsCommand = new RelayCommand(ExecuteEditArtist);
            EditGenresCommand = new RelayCommand(ExecuteEditGenres);
            EditLabelsCommand = new RelayCommand(ExecuteEditLabels);
            EditIplCommand = new RelayCommand(ExecuteEditIpl);
            EditMclCommand = new RelayCommand(ExecuteEditMcl);
            CalculateBpmCommand = new RelayCommand(ExecuteCalculateBpm, () => !IsCalculatingBpm);
            ManualBpmCommand = new RelayCommand(ExecuteManualBpm);
            CalculateMusicKeyCommand = new RelayCommand(ExecuteCalculateMusicKey, () => !IsCalculatingKey);
            RewindCommand = new RelayCommand(ExecuteRewind);
            PlayCommand = new RelayCommand(ExecutePlay);
            PauseCommand = new RelayCommand(ExecutePause);
            StopCommand = new RelayCommand(ExecuteStop);
            ForwardCommand = new RelayCommand(ExecuteForward);
            ApplyToAllCommand = new RelayCommand(ExecuteApplyToAll);
            // The button captions start as the translated arrow texts. UpdateButtonTexts and
            // BuildCache later switch NextText to "Finish" on the last file.
            _previousText = TranslationHelper.GetString("PreviousArrow");
            _nextText = TranslationHelper.GetString("NextArrow");
            FilenameToTagCommand = new RelayCommand(FilenameToTagExecute);
        }

        #region FilenameToTag

        /// <summary>
        /// Decides what a text field shows after filename parsing. With FilenameToTagOverwrite on,
        /// the parsed value wins even when it is empty. Otherwise a non-empty parsed value wins and
        /// an empty one keeps the field. For example, with overwrite off, ("Old", "") gives "Old"
        /// and ("Old", "New") gives "New"; with overwrite on, ("Old", "") gives "".
        /// </summary>
        private string fn2tString(string source, string dest)
        {
            if (HeliumGlobal.Instance.FilenameToTagOverwrite) return dest;
            if (!String.IsNullOrEmpty(dest)) return dest;
            return source;
        }

        /// <summary>
        /// Numeric counterpart of fn2tString, but it does not consult the overwrite setting. Only a
        /// parsed value greater than zero replaces the field. TryParse leaves d at 0 on failure, so
        /// "2019" gives 2019, while "", "0", "-3", "abc" or null keep the source value.
        /// </summary>
        private int? fn2tInt(int? source, string dest)
        {
            int d = 0;
            Int32.TryParse(dest, out d);
            if (d > 0) return d;
            return source;
        }

        /// <summary>
        /// Runs the filename-to-tag window for the current file only and copies its results into
        /// the visible controls, not into the cache. Nothing is saved until SaveCurrent runs on the
        /// next navigation. A null result from the window leaves every control untouched. Only the
        /// first result set is read, since one filename is passed in.
        /// </summary>
        private void FilenameToTagExecute(object param)
        {
            var fn = new List<String>() { ActiveFile };
            var frm = FilenameToTagWindow.ShowFilenameToTag(fn);
            if (frm != null)
            {
                var results = frm[0].ResultSet;
                // Each grid child is tried as text, then button, then BPM, then numeric control.
                // Text fields go through fn2tString and numeric fields through fn2tInt. Artist and
                // BPM use their own rules, and any tag without a case keeps its content.
                foreach (RadTabItem tabItem in TabControl.Items)
                {
                    var scrollViewer = (ScrollViewer)tabItem.Content;
                    var grid = (Grid)scrollViewer.Content;
                    for (var j = 0; j < grid.Children.Count; j++)
                    {
                        var control = grid.Children[j] as LockTextControl;
                        if (control != null)
                        {
                            var ctr = control;
                            var tag = (string)ctr.Tag;
                            if (tag == "TE_ALBUMARTIST")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.AlbumArtist);
                            }
                            else if (tag == "TE_COMPOSER")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.Composer);
                            }
                            else if (tag == "TE_TITLE")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.Title);
                            }
                            else if (tag == "TE_SUBTITLE")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.Subtitle);
                            }
                            else if (tag == "TE_REMIX")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.Remix);
                            }
                            else if (tag == "TE_ALBUM")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.Album);
                            }
                            else if (tag == "TE_COPYRIGHT")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.Copyright);
                            }
                            else if (tag == "TE_BANDORCH")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.BandOrchestra);
                            }
                            else if (tag == "TE_CONDUCTOR")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.Conductor);
                            }
                            else if (tag == "TE_GROUPING")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.Grouping);
                            }
                            else if (tag == "TE_LYRICIST")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.Lyricist);
                            }
                            else if (tag == "TE_PRODUCED")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.ProducedNotice);
                            }
                            else if (tag == "TE_STUDIO")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.Studio);
                            }
                            else if (tag == "TE_ENCODED_BY")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.EncodedBy);
                            }
                            else if (tag == "TE_SOFTWARESETTINGS")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.SoftwareSettings);
                            }
                            else if (tag == "TE_CATALOGNUMBER")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.CatalogNumber);
                            }
                            else if (tag == "TE_ISRC")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.ISRC);
                            }
                            else if (tag == "TE_ALBUMSUBTITLE")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.AlbumSubtitle);
                            }
                            else if (tag == "TE_PARTOFSERIES")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.PartOfSeries);
                            }
                            else if (tag == "TE_LANGUAGE")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.Language);
                            }
                            else if (tag == "TE_MEDIA")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.Media);
                            }
                            else if (tag == "TE_MOOD")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.Mood);
                            }
                            else if (tag == "TE_PREFERENCE")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.Preference);
                            }
                            else if (tag == "TE_SITUATION")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.Situation);
                            }
                            else if (tag == "TE_TEMPO")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.Tempo);
                            }
                            else if (tag == "TE_SINGLECOMMENT")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.Comment);
                            }
                            else if (tag == "TE_ORG_ARTIST")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.OriginalArtist);
                            }
                            else if (tag == "TE_ORG_TITLE")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.OriginalTitle);
                            }
                            else if (tag == "TE_ORG_LYRICIST")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.OriginalLyricist);
                            }
                            else if (tag == "TE_ORG_FILENAME")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.OriginalFilename);
                            }
                            else if (tag == "TE_FILE_OWNER")
                            {
                                ctr.TextContent = fn2tString(ctr.TextContent, results.FileOwner);
                            }

                            // Capitalization runs on every text control reached here, including
                            // those whose tag matched no parsed field. The type comes from the
                            // per-field settings for that tag, so untouched fields can also change
                            // case.
                            if (HeliumGlobal.Instance.CapitalizerActive)
                            {
                                var capitalizer = ServiceLocator.Instance.WordReplacerCapitalizer;
                                var type = CapitalizationFieldSettings.Instance.GetCapitalizationType(tag);
                                ctr.TextContent = capitalizer.Process(ctr.TextContent, type);
                            }

                        }
                        else
                        {
                            var control3 = grid.Children[j] as LockButtonControl;
                            if (control3 != null)
                            {
                                var ctr = control3;
                                var tag = (string)ctr.Tag;
                                // Artist ignores the overwrite setting: an empty parsed artist
                                // leaves the control as it is. A non-empty one repopulates
                                // _multipleArtists with empty sort order and multi-artist data. If
                                // that yields several artists, the control is disabled and shows
                                // the combined text, and HasMultipleData tells the capitalizer and
                                // later code to treat it as a list.
                                if (tag == "TE_ARTIST")
                                {
                                    if (!String.IsNullOrEmpty(results.Artist))
                                    {
                                        _multipleArtists.Populate(results.Artist, String.Empty, String.Empty);
                                        ctr.EnableControl(!_multipleArtists.HasMultipleArtists);
                                        if (_multipleArtists.HasMultipleArtists)
                                            ctr.TextContent = _multipleArtists.ContentString(false);
                                        else ctr.TextContent = results.Artist;
                                        ctr.HasMultipleData = _multipleArtists.HasMultipleArtists;
                                    }
                                }
                                else if (tag == "TE_GENRE")
                                {
                                    ctr.TextContent = fn2tString(ctr.TextContent, results.Genre);
                                }
                                else if (tag == "TE_LABEL")
                                {
                                    ctr.TextContent = fn2tString(ctr.TextContent, results.Label);
                                }

                                if (HeliumGlobal.Instance.CapitalizerActive)
                                {
                                    // Only genre and label are capitalized among the button
                                    // controls, and only when the control is not holding multiple
                                    // values. Artist text is left as the parser or
                                    // _multipleArtists produced it.
                                    if (tag == "TE_GENRE" || tag == "TE_LABEL")
                                    {
                                        if (!ctr.HasMultipleData)
                                        {
                                            var capitalizer = ServiceLocator.Instance.WordReplacerCapitalizer;
                                            var type = CapitalizationFieldSettings.Instance.GetCapitalizationType(tag);
                                            ctr.TextContent = capitalizer.Process(ctr.TextContent, type);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                var control4 = grid.Children[j] as LockBpmControl;
                                if (control4 != null)
                                {
                                    // BPM matches on control type alone, whatever its Tag. A
                                    // parsed value above zero replaces the current BPM without
                                    // regard to the overwrite setting; "0", "" or text that does
                                    // not parse keeps it.
                                    int bpm = 0;
                                    Int32.TryParse(results.BPM, out bpm);
                                    if (bpm > 0) control4.ValueContent = bpm;
                                }
                                else
                                {
                                    var control5 = grid.Children[j] as LockNumericControl;
                                    if (control5 != null)
                                    {
                                        var ctr3 = control5;
                                        var tag = (string)ctr3.Tag;
                                        // Track, CD and year fields accept only positive parsed
                                        // numbers through fn2tInt. For example, a parsed
                                        // CurrentTrack of "07" sets 7, while an empty one keeps
                                        // the number already shown.
                                        if (tag == "TE_RELEASEYEAR")
                                        {
                                            ctr3.ValueContent = fn2tInt(ctr3.ValueContent, results.ReleaseYear);
                                        }
                                        else if (tag == "TE_RECORDINGYEAR")
                                        {
                                            ctr3.ValueContent = fn2tInt(ctr3.ValueContent, results.RecordingYear);
                                        }
                                        else if (tag == "TE_CURRENTCD")
                                        {
                                            ctr3.ValueContent = fn2tInt(ctr3.ValueContent, results.CurrentCD);
                                        }
                                        else if (tag == "TE_TOTALCDS")
                                        {
                                            ctr3.ValueContent = fn2tInt(ctr3.ValueContent, results.TotalCDs);
                                        }
                                        else if (tag == "TE_CURRENTTRACK")
                                        {
                                            ctr3.ValueContent = fn2tInt(ctr3.ValueContent, results.CurrentTrack);
                                        }
                                        else if (tag == "TE_TOTALTRACKS")
                                        {
                                            ctr3.ValueContent = fn2tInt(ctr3.ValueContent, results.TotalTracks);
                                        }
                                        else if (tag == "TE_ORG_YEAR")
                                        {
                                            ctr3.ValueContent = fn2tInt(ctr3.ValueContent, results.OriginalYear);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Saves the controls for the current file, then loads and saves each following file in
        /// turn, and ends with SaveAllChanges. With four files and Iterator 1, it saves 1, loads 2,
        /// saves 2, loads 3, saves 3 and then writes all four. Files before the current one keep
        /// what was cached when they were left. Errors from SaveAllChanges are caught inside it,
        /// which matters because this handler is async void.
        /// </summary>
        private async void ExecuteApplyToAll(object param)
        {
            while (Iterator < FileList.FileList.Count - 1)
            {
                SaveCurrent();
                Iterator++;
                UpdateButtonTexts();
                LoadFile();
            }
            SaveCurrent();
            await SaveAllChanges();
        }

        /// <summary>
        /// CalculateMusicKeyCommand's can-execute reads this flag, so the command is unavailable
        /// while a key analysis is running.
        /// </summary>
        public bool IsCalculatingKey
        {
            get { return _isCalculatingKey; }
            set
            {
                _isCalculatingKey = value;
                OnPropertyChanged(() => IsCalculatingKey);
            }
        }

        private bool _isBusy;

        /// <summary>
        /// Set by both the BPM and the key calculations. The key path clears it after its await,
        /// and the BPM path clears it at the end of CalculateBpmForFile.
        /// </summary>
        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged(() => IsBusy);
            }
        }

        private string _statusMessage;

        public string StatusMessage
        {
            get { return _statusMessage; }
            set
            {
                _statusMessage = value;
                OnPropertyChanged(() => StatusMessage);
            }
        }

        /// <summary>
        /// Formats the key analysis progress for the status line; a report of 42 gives "Analysing
        /// music key, 42%".
        /// </summary>
        private void ReportProgress(int value)
        {
            StatusMessage = $"Analysing music key, {value}%";
        }

        /// <summary>
        /// Captures the filename before going to the background, so navigating while the analysis
        /// runs does not change which file is analysed. The initial-key combo box is disabled for
        /// the duration and its earlier enabled state is restored afterwards. The detected chord is
        /// converted with KeyChordToCamelotWheel and handed to _advancedTagEditor.UpdateInitialKey.
        /// </summary>
        private async void ExecuteCalculateMusicKey(object param)
        {
            string filename = FileList.FileList[Iterator].Filename;
            // A fresh token source for every run replaces the one shared with BPM detection.
            // _token is read both by the background lambda and by MyBpmProc.
            _tokenSource = new CancellationTokenSource();
            _token = _tokenSource.Token;
            bool savedState = false;
            // The control may be missing from the tabs, in which case no combo box state is saved
            // or restored; savedState then stays false but is never applied.
            object ctrl = FindObjectByTag("TE_INITIAL_KEY");
            if (ctrl != null)
            {
                var control = (LockButtonControl)ctrl;
                savedState = control.ComboBox.IsEnabled;
                control.ComboBox.IsEnabled = false;
            }
            IsBusy = true;
            IsCalculatingKey = true;
            try
            {
                // Detection runs on a pool thread. Because this handler starts on the UI thread,
                // the code after the await resumes there, which is what lets it touch the combo
                // box and the properties afterwards.
                await Task.Run(() =>
                {
                    _token.ThrowIfCancellationRequested();
                    KeyChord result = MusicKeyHandler.FromFilename(filename, new Progress<int>(ReportProgress),
                        _token);
                    _advancedTagEditor.UpdateInitialKey(MusicKeyHandler.KeyChordToCamelotWheel(result));
                });
            }
            catch (Exception ex)
            {
                // Any failure, including cancellation, is shown to the user with this class's full
                // type name. The code after the catch still runs, so the busy state is cleared
                // either way.
                Dialogs.MessageBoxWindow.ShowErrorMessage(GetType().FullName, ex);
            }
            // Either way the busy state and the combo box are restored, and the command is offered
            // again, for this file or the next.
            IsBusy = false;
            if (ctrl != null)
            {
                var control = (LockButtonControl)ctrl;
                control.ComboBox.IsEnabled = savedState;
            }
            IsCalculatingKey = false;

           
        }

        /// <summary>
        /// Writes a key string into the TE_INITIAL_KEY control when it exists. The value reaches
        /// the tag only when SaveCurrent next reads the controls.
        /// </summary>
        public void UpdateInititalKey(string key)
        {
            object ctrl = FindObjectByTag("TE_INITIAL_KEY");
            if (ctrl != null)
            {
                var lock1 = (LockButtonControl)ctrl;
                lock1.TextContent = key;
            }
            CalculateMusicKeyCommand.CanExecute(null);
        }

        /// <summary>
        /// Opens the manual BPM dialog for the current file's database id. Only a dialog closed
        /// with a true result changes the BPM control, through UpdateBpm.
        /// </summary>
        private void ExecuteManualBpm(object param)
        {
            var calc = new BpmCalculator();
            calc.DatabaseId = FileList.FileList[Iterator].DatabaseId;
            calc.ShowDialog();
            if (calc.DialogResult == true)
            {
                UpdateBpm((int)calc.CurrentBpm);
            }
        }

        private bool _isCalculatingBpm;

        /// <summary>
        /// CalculateBpmCommand's can-execute reads this flag. ExecuteCalculateBpm sets it before
        /// starting the task, and the task clears it when done.
        /// </summary>
        public bool IsCalculatingBpm
        {
            get { return _isCalculatingBpm; }
            set
            {
                _isCalculatingBpm = value;
                OnPropertyChanged(() => IsCalculatingBpm);
            }
        }

        /// <summary>
        /// BASS handle of the decode-only stream being analysed, or 0 after a successful free. It
        /// is kept in a field so the failure path can reset and free the same handle.
        /// </summary>
        private int _bpmStream;
        /// <summary>
        /// The callback delegate is held in a field so it stays referenced for as long as native
        /// BASS_FX code may call it; a delegate reachable only from native code could be collected
        /// mid-analysis.
        /// </summary>
        private BPMPROGRESSPROC _bpmProc;

        /// <summary>
        /// Progress callback from BASS_FX. It throws OperationCanceledException once the shared
        /// token is cancelled, and otherwise shows the percentage with two decimals, so 37.5 gives
        /// "Calculate Bpm 37.50%".
        /// </summary>
        private void MyBpmProc(int channel, float percent, IntPtr user)
        {
            _token.ThrowIfCancellationRequested();
            StatusMessage = String.Format("Calculate Bpm {0:0.00}%", percent);
        }

        /// <summary>
        /// Opens the file as a decode stream, measures its full length in seconds and runs BPM
        /// detection over the whole range. The result is rounded to an int. If detection throws,
        /// bpmValue stays at its starting 0, so a failure reports 0 BPM. IsBusy is cleared here on
        /// both paths.
        /// </summary>
        private int CalculateBpmForFile(string filename)
        {
            float bpmValue = 0;
            // BASS_STREAM_DECODE makes a stream that is only read for data and never played, so
            // the analysis does not touch the player output.
            _bpmStream = Bass.BASS_StreamCreateFile(filename, 0, 0, BASSFlag.BASS_STREAM_DECODE);
            // Length comes back in bytes and is converted to seconds, because the detection range
            // is given in seconds from 0 to the end of the file.
            long length = Bass.BASS_ChannelGetLength(_bpmStream);
            double duration = Bass.BASS_ChannelBytes2Seconds(_bpmStream, length);
            _bpmProc = MyBpmProc;
            try
            {
                bpmValue = BassFx.BASS_FX_BPM_DecodeGet(_bpmStream, 0, duration, 120,
                        BASSFXBpm.BASS_FX_FREESOURCE | BASSFXBpm.BASS_FX_BPM_BKGRND | BASSFXBpm.BASS_FX_BPM_MULT2,
                        _bpmProc, IntPtr.Zero);
                // On success both the BPM state and the stream are freed and the handle is reset
                // to 0, so a later failure path never frees an old handle.
                BassFx.BASS_FX_BPM_Free(_bpmStream);
                Bass.BASS_StreamFree(_bpmStream);
                _bpmStream = 0;
            }
            catch (Exception)
            {
                // On failure the callback is reset and the stream freed. The handle field is not
                // cleared here.
                BassFx.BASS_FX_BPM_CallbackReset(_bpmStream);
                Bass.BASS_StreamFree(_bpmStream);
            }
            IsBusy = false;
            // Math.Round uses banker's rounding by default: 127.6 gives 128, 127.5 gives 128 and
            // 126.5 gives 126.
            return (int)Math.Round(bpmValue);
        }

        /// <summary>
        /// Holds the most recently started BPM task.
        /// </summary>
        private Task _bpmTask;
        /// <summary>
        /// Shared by BPM and key detection. Each new run replaces both the source and its token.
        /// </summary>
        private CancellationTokenSource _tokenSource;
        private CancellationToken _token;

        /// <summary>
        /// Runs BPM detection on a background task and passes the result to
        /// _advancedTagEditor.UpdateBpm. Exceptions are swallowed; either way IsCalculatingBpm is
        /// cleared afterwards, so the command is offered again.
        /// </summary>
        private void ExecuteCalculateBpm(object param)
        {
            // Read on the UI thread before the task starts, so the task works on the file that was
            // current when the command ran.
            var filename = FileList.FileList[Iterator].Filename;
            _tokenSource = new CancellationTokenSource();
            _token = _tokenSource.Token;
            IsBusy = true;
            IsCalculatingBpm = true;

                      // The token passed to StartNew is the one created just above, so the task
                      // can be prevented from starting only if that source is cancelled before
                      // scheduling.
                      _bpmTask = Task.Factory.StartNew(() =>
                        {
                            try
                            {
                                _token.ThrowIfCancellationRequested();
                                var result = CalculateBpmForFile(filename);
                                _advancedTagEditor.UpdateBpm(result);
                            }
                            catch (Exception )
                            {


                            }
                            IsCalculatingBpm = false;
                        },
                       _token);
        }

        /// <summary>
        /// Writes a BPM value into the TE_BPM control when it exists. Like the key, it reaches the
        /// tag only on the next SaveCurrent.
        /// </summary>
        public void UpdateBpm(int bpm)
        {
            object ctrl = FindObjectByTag("TE_BPM");
            if (ctrl != null)
            {
                var lock1 = (LockBpmControl)ctrl;
                lock1.ValueContent = bpm;
            }
            CalculateBpmCommand.CanExecute(null);
        }


        #region PlayerCommand

        private void ExecuteRewind(object param)
        {
            ServiceLocator.Instance.BassPlayer.RewindSole();
        }

        /// <summary>
        /// Plays the track by the full filename the track view business returns for the current
        /// entry's DatabaseId, rather than by the entry's Filename, starting at position 0.
        /// </summary>
        private void ExecutePlay(object param)
        {

            int databaseId = FileList.FileList[Iterator].DatabaseId;
            var tvb = ServiceLocator.Instance.TrackViewBusiness;
            var track = tvb.GetTrackById(databaseId);
            ServiceLocator.Instance.BassPlayer.PlayFileByFilename(track.FullFilename, 0);
        }

        private void ExecutePause(object param)
        {

            ServiceLocator.Instance.BassPlayer.PauseSole();
        }

        private void ExecuteStop(object param)
        {

            ServiceLocator.Instance.BassPlayer.StopSole();
        }

        private void ExecuteForward(object param)
        {

            ServiceLocator.Instance.BassPlayer.ForwardSole();
        }

        #endregion

        /// <summary>
        /// Changes only how LoadFile fills TE_CURRENTTRACK: when on, files already visited show
        /// their base-plus-index number when loaded again. The setter also stores the choice in the
        /// global settings.
        /// </summary>
        public bool AutoIncTracks
        {
            get { return _autoIncTracks; }
            set
            {
                _autoIncTracks = value;
                HeliumGlobal.Instance.AutoIncTracksActive = _autoIncTracks;
                OnPropertyChanged(() => AutoIncTracks);
            }
        }

        /// <summary>
        /// The load and filename-to-tag paths read HeliumGlobal.Instance.CapitalizerActive
        /// directly. This setter keeps that global in step, so a change applies from the next load
        /// or fill onward.
        /// </summary>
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

        /// <summary>
        /// The lost-focus handlers wired in BuildCache read the global flag when the event fires.
        /// Toggling this property therefore takes effect at the next focus change without rewiring
        /// anything.
        /// </summary>
        public bool AutoSetSortOrder
        {
            get { return _uutoSetSortOrder; }
            set
            {
                _uutoSetSortOrder = value;
                HeliumGlobal.Instance.AutoSetSortOrder = _uutoSetSortOrder;
                OnPropertyChanged(() => AutoSetSortOrder);
            }
        }

        private string _activeTitle;

        public string ActiveTitle
        {
            get { return _activeTitle; }
            set
            {
                _activeTitle = value;
                OnPropertyChanged(() => ActiveTitle);
            }
        }

        private string _activeFile;

        /// <summary>
        /// FilenameToTagExecute passes this value to the filename-to-tag window, so it must hold
        /// the current file's name; LoadFile sets it on each load.
        /// </summary>
        public string ActiveFile
        {
            get { return _activeFile; }
            set
            {
                _activeFile = value;
                OnPropertyChanged(() => ActiveFile);
            }
        }

        /// <summary>
        /// One-time setup after FileList and TabControl are ready. It adds one null cache slot per
        /// file and binds the action buttons of artist, genre, label, credit list, BPM and key
        /// controls to their commands. It also hooks lost-focus handlers that derive sort-order
        /// fields. Calling it again appends another full set of null slots and adds the handlers a
        /// second time.
        /// </summary>
        public void BuildCache()
        {
            for (int i = 0; i < FileList.FileList.Count; i++)
            {
                _cacheList.Add(null);
            }
            object ctrl = FindObjectByTag("TE_ARTIST");
            if (ctrl != null)
            {
                var control = (LockButtonControl)ctrl;
                control.ActionButton.Command = EditArtistsCommand;
                // All four lost-focus handlers capture and reassign the same local ctrl. Each
                // handler looks up its target by tag immediately before using it, so the value
                // another handler left there never matters.
                control.OnControlLostFocus += (sender, args) =>
                {
                    if (HeliumGlobal.Instance.AutoSetSortOrder)
                    {
                        ctrl = FindObjectByTag("TE_ARTIST_SORT_ORDER");
                        if (ctrl != null)
                        {
                            var lc = (LockTextControl)ctrl;
                            // The artist sort order is rebuilt from whatever text the artist
                            // control holds when it loses focus, overwriting any sort order typed
                            // by hand.
                            lc.TextContent = SortOrderHelper.GetSortOrder(control.TextContent);
                        }
                    }
                };
            }
            ctrl = FindObjectByTag("TE_GENRE");
            if (ctrl != null)
            {
                var control = (LockButtonControl)ctrl;
                control.ActionButton.Command = EditGenresCommand;
            }
            ctrl = FindObjectByTag("TE_LABEL");
            if (ctrl != null)
            {
                var control = (LockButtonControl)ctrl;
                control.ActionButton.Command = EditLabelsCommand;
            }
            ctrl = FindObjectByTag("TE_IPLS");
            if (ctrl != null)
            {
                var control = (LockButtonControl)ctrl;
                control.ActionButton.Command = EditIplCommand;
            }
            ctrl = FindObjectByTag("TE_MCL");
            if (ctrl != null)
            {
                var control = (LockButtonControl)ctrl;
                control.ActionButton.Command = EditMclCommand;
            }
            ctrl = FindObjectByTag("TE_BPM");
            if (ctrl != null)
            {
                var control = (LockBpmControl)ctrl;
                control.CalcBpmButton.Command = CalculateBpmCommand;
                control.ManualBpmButton.Command = ManualBpmCommand;
            }
            ctrl = FindObjectByTag("TE_INITIAL_KEY");
            if (ctrl != null)
            {
                var control = (LockButtonControl)ctrl;
                control.ActionButton.Command = CalculateMusicKeyCommand;
                // The key control's action button is repurposed as the calculate button, with a
                // translated caption and a fixed width of 80.
                control.ActionButton.Content = TranslationHelper.GetString("Calculate");
                control.ActionButton.Width = 80;
            }
            ctrl = FindObjectByTag("TE_TITLE");
            if (ctrl != null)
            {
                var control = (LockTextControl)ctrl;
                control.OnControlLostFocus += (sender, args) =>
                {
                    if (HeliumGlobal.Instance.AutoSetSortOrder)
                    {
                        ctrl = FindObjectByTag("TE_TITLE_SORT_ORDER");
                        if (ctrl != null)
                        {
                            var lc = (LockTextControl)ctrl;
                            lc.TextContent = SortOrderHelper.GetSortOrder(control.TextContent);
                        }
                    }
                };
            }
            ctrl = FindObjectByTag("TE_ALBUM");
            if (ctrl != null)
            {
                var control = (LockTextControl)ctrl;
                control.OnControlLostFocus += (sender, args) =>
                {
                    if (HeliumGlobal.Instance.AutoSetSortOrder)
                    {
                        ctrl = FindObjectByTag("TE_ALBUM_SORT_ORDER");
                        if (ctrl != null)
                        {
                            var lc = (LockTextControl)ctrl;
                            lc.TextContent = SortOrderHelper.GetSortOrder(control.TextContent);
                        }
                    }
                };
            }
            ctrl = FindObjectByTag("TE_ALBUMARTIST");
            if (ctrl != null)
            {
                var control = (LockTextControl)ctrl;
                control.OnControlLostFocus += (sender, args) =>
                {
                    if (HeliumGlobal.Instance.AutoSetSortOrder)
                    {
                        ctrl = FindObjectByTag("TE_ALBUM_ARTIST_SORT_ORDER");
                        if (ctrl != null)
                        {
                            var lc = (LockTextControl)ctrl;
                            lc.TextContent = SortOrderHelper.GetSortOrder(control.TextContent);
                        }
                    }
                };
            }
            // With a single file there is no Next step, so the button reads "Finish" from the
            // start and the first click saves everything.
            if (FileList.FileList.Count == 1) NextText = TranslationHelper.GetString("Finish");
        }

        /// <summary>
        /// Builds the tag to cache by loading a base tag and letting every recognised control
        /// overwrite its field. The base comes from disk with pending jobs applied, or from the
        /// existing cache slot. Fields without a control on the form keep the base value. Track and
        /// CD numbers are merged afterwards, and the result is serialized into a new MemoryStream
        /// in the file's slot, then optionally post-processed.
        /// </summary>
        private void SaveCurrent()
        {
            // Returns early when Iterator has moved past the last file or when BuildCache has not
            // created the slot.
            if (Iterator >= FileList.FileList.Count) return;
            if (Iterator >= _cacheList.Count) return;
            var tvb = ServiceLocator.Instance.TrackViewBusiness;
            var filename = FileList.FileList[Iterator].Filename;
            var tf = new IMAudioFile(HeliumGlobal.Instance.Id3V2TagModes, HeliumGlobal.Instance, HeliumGlobal.Instance);
            // The disk path only runs the first time a file is saved. Later saves start from the
            // cached stream, so earlier edits to fields without a control survive.
            if (_cacheList[Iterator] == null)
            {
                var loadHandler = ServiceLocator.Instance.Resolve<ILoadAudioFileHandler>();
                loadHandler.LoadTagsFromFileAndPendingJobs(tf, filename);
                if (tf.PlayCounter == 0)
                {
                    // we are running in AutoPopulate mode. Load the playcounter from the database
                    int plays = tvb.GetPlayCountSync(FileList.FileList[Iterator].DatabaseId);
                    tf.SetPlayCounter(plays);
                }

            }
            else  tf.LoadFromMemoryStream(_cacheList[Iterator], filename);
            // Unlike LoadFile, each child is tested against every control type in turn, rather
            // than stopping at the first matching type.
            foreach (RadTabItem tabItem in TabControl.Items)
            {
                var scrollViewer = (ScrollViewer)tabItem.Content;
                var grid = (Grid)scrollViewer.Content;
                for (int j = 0; j < grid.Children.Count; j++)
                {
                     // ReleaseType
                    var control9 = grid.Children[j] as LockReleaseTypeControl;
                    if (control9 != null)
                    {
                        var ctr = control9;
                        var tag = (string)ctr.Tag;
                        if (tag == "TE_RELEASETYPE")
                        {
                            // The control's integer is cast through byte before becoming
                            // ReleaseTypes, so only its low eight bits reach the enum.
                            var rt = (ReleaseTypes)(byte)ctr.IntContent;
                            tf.SetReleaseType(rt);
                        }
                    }
                    // Rating
                    var control10 = grid.Children[j] as LockRatingControl;
                    if (control10 != null)
                    {
                        var ctr = control10;
                        var tag = (string)ctr.Tag;
                        if (tag == "TE_RATING")
                        {
                            // UpsizeRating converts the control's scale back to the stored rating.
                            // LoadFile uses DownsizeRating for the other direction, so a round
                            // trip without edits depends on the two helpers being inverses.
                            var rating = TalrofenHelpers.UpsizeRating(ctr.IntContent);
                            tf.SetRating(rating);
                        }
                    }
                    // Popularity/Obscure
                    var control11 = grid.Children[j] as LockPopularityControl;
                    if (control11 != null)
                    {
                        var ctr = control11;
                        var tag = (string)ctr.Tag;
                        if (tag == "TE_POPULARITY")
                        {
                            tf.SetObscure(TalrofenHelpers.UpsizeObscure(ctr.IntContent));
                        }
                    }
                    // Quality
                    var control12 = grid.Children[j] as LockQualityControl;
                    if (control12 != null)
                    {
                        var ctr = control12;
                        var tag = (string)ctr.Tag;
                        if (tag == "TE_QUALITY")
                        {
                            tf.SetQuality((TrackQuality)ctr.IntContent);
                        }
                    }
                    // Comment
                    var control13 = grid.Children[j] as LockCommentControl;
                    if (control13 != null)
                    {
                        var ctr = control13;

                        // The comment, TXXX and picture controls hand over their whole frame
                        // collections, which replace the tag's frames instead of merging with
                        // them.
                        var frames = ctr.Frames;
                        tf.SetCommFrames(frames);
                    }
                    // TXXX
                    var control14 = grid.Children[j] as LockTxxxControl;
                    if (control14 != null)
                    {
                        var ctr = control14;
                        var frames = ctr.Frames;
                        tf.SetTxxxFrames(frames);
                    }
                    // Pictures
                    var control15 = grid.Children[j] as LockPictureControl;
                    if (control15 != null)
                    {
                        var ctr = control15;
                        var frames = ctr.Frames;
                        tf.SetPictures(frames);
                    }
                    // Lyrics
                    var control16 = grid.Children[j] as LockLyricsControl;
                    if (control16 != null)
                    {
                        var ctr = control16;
                        var tag = (string)ctr.Tag;
                        switch (tag)
                        {
                            case "TE_LYRICS":
                                tf.SetLyrics(ctr.TextContent);
                                break;
                            case "TE_BIOGRAPHY":
                                tf.SetBiography(ctr.TextContent);
                                break;
                        }
                    }
                    // URLs
                    var control17 = grid.Children[j] as LockUrlControl;
                    if (control17 != null)
                    {
                        var ctr = control17;
                        var tag = (string)ctr.Tag;
                        switch (tag)
                        {
                            case "TE_RADIOURL":
                                tf.SetRadioStationUrl(ctr.TextContent);
                                break;
                            case "TE_LABELURL":
                                tf.SetPublisherUrl(ctr.TextContent);
                                break;
                            case "TE_BUYCDURL":
                                tf.SetCommercialUrl(ctr.TextContent);
                                break;
                            case "TE_AUDIOFILEURL":
                                tf.SetAudioFileUrl(ctr.TextContent);
                                break;
                            case "TE_ARTISTURL":
                                tf.SetArtistUrl(ctr.TextContent);
                                break;
                        }
                    }
                    var control = grid.Children[j] as LockButtonControl;
                    if (control != null)
                    {
                        var ctr = control;
                        var tag = (string)ctr.Tag;
                        switch (tag)
                        {
                            case "TE_ARTIST":
                                // With several artists, the display text goes in as the artist and
                                // the combined list as the multi-artist field. With one artist,
                                // the multi-artist field is cleared to an empty string, so an
                                // earlier list from the cache does not linger.
                                if (_multipleArtists.HasMultipleArtists)
                                {
                                    tf.SetArtist(ctr.TextContent);
                                    var artists = _multipleArtists.GetContentStringForSave;
                                    tf.SetMultipleArtists(artists);
                                }
                                else
                                {
                                    tf.SetMultipleArtists(String.Empty);
                                    tf.SetArtist(ctr.TextContent);
                                }
                                break;
                            case "TE_GENRE":
                                tf.SetGenre(ctr.TextContent);
                                break;
                            case "TE_LABEL":
                                tf.SetPublisher(ctr.TextContent);
                                break;
                            case "TE_IPLS":
                                // Credit lists are saved from OriginalData, the raw value, because
                                // TextContent only holds the display text FormatIplText produced.
                                tf.SetInvolvedPeoples(ctr.OriginalData);
                                break;
                            case "TE_MCL":
                                tf.SetMusicianCreditsList(ctr.OriginalData);
                                break;
                            case "TE_INITIAL_KEY":
                                tf.SetInitialKey(ctr.TextContent);
                                break;
                        }
                    }
                    var control2 = grid.Children[j] as LockTextControl;
                    if (control2 != null)
                    {
                        var ctr = control2;
                        var tag = (string)ctr.Tag;
                        switch (tag)
                        {
                            case "TE_LANGUAGE":
                                tf.SetLanguage(ctr.TextContent);
                                break;
                            case "TE_MEDIA":
                                tf.SetMedia(ctr.TextContent);
                                break;
                            case "TE_ALBUMSUBTITLE":
                                tf.SetAlbumSubtitle(ctr.TextContent);
                                break;
                            case "TE_PARTOFSERIES":
                                tf.SetPartOfSeries(ctr.TextContent);
                                break;
                            case "TE_CATALOGNUMBER":
                                tf.SetCatalogNumber(ctr.TextContent);
                                break;
                            case "TE_ISRC":
                                tf.SetISRC(ctr.TextContent);
                                break;
                            case "TE_ENCODED_BY":
                                tf.SetEncodedBy(ctr.TextContent);
                                break;
                            case "TE_SOFTWARESETTINGS":
                                tf.SetSoftwareSettings(ctr.TextContent);
                                break;
                            case "TE_STUDIO":
                                tf.SetStudio(ctr.TextContent);
                                break;
                            case "TE_PRODUCED":
                                tf.SetProducedNotice(ctr.TextContent);
                                break;
                            case "TE_GROUPING":
                                tf.SetContentGroupDescription(ctr.TextContent);
                                break;
                            case "TE_LYRICIST":
                                tf.SetLyricist(ctr.TextContent);
                                break;
                            case "TE_ALBUMARTIST":
                                tf.SetAlbumArtist(ctr.TextContent);
                                break;
                            case "TE_COMPOSER":
                                tf.SetComposer(ctr.TextContent);
                                break;
                            case "TE_TITLE":
                                tf.SetTitle(ctr.TextContent);
                                break;
                            case "TE_SUBTITLE":
                                tf.SetSubtitle(ctr.TextContent);
                                break;
                            case "TE_REMIX":
                                tf.SetRemix(ctr.TextContent);
                                break;
                            case "TE_ALBUM":
                                tf.SetAlbum(ctr.TextContent);
                                break;
                            case "TE_COPYRIGHT":
                                tf.SetCopyright(ctr.TextContent);
                                break;
                            case "TE_BANDORCH":
                                tf.SetBandOrchestra(ctr.TextContent);
                                break;
                            case "TE_CONDUCTOR":
                                tf.SetConductor(ctr.TextContent);
                                break;
                            case "TE_MOOD":
                                tf.SetMood(ctr.TextContent);
                                break;
                            case "TE_PREFERENCE":
                                tf.SetPreference(ctr.TextContent);
                                break;
                            case "TE_SITUATION":
                                tf.SetSituation(ctr.TextContent);
                                break;
                            case "TE_TEMPO":
                                tf.SetTempo(ctr.TextContent);
                                break;
                            case "TE_SINGLECOMMENT":
                                tf.SetComment(ctr.TextContent);
                                break;
                            case "TE_TITLE_SORT_ORDER":
                                tf.SetTitleSortOrder(ctr.TextContent);
                                break;
                            case "TE_ARTIST_SORT_ORDER":
                                tf.SetArtistSortOrder(ctr.TextContent);
                                break;
                            case "TE_ALBUM_SORT_ORDER":
                                tf.SetAlbumSortOrder(ctr.TextContent);
                                break;
                            case "TE_ALBUM_ARTIST_SORT_ORDER":
                                tf.SetAlbumArtistSortOrder(ctr.TextContent);
                                break;
                            case "TE_ORG_ARTIST":
                                tf.SetOriginalArtist(ctr.TextContent);
                                break;
                            case "TE_ORG_LYRICIST":
                                tf.SetOriginalLyricist(ctr.TextContent);
                                break;
                            case "TE_ORG_TITLE":
                                tf.SetOriginalTitle(ctr.TextContent);
                                break;
                            case "TE_ORG_FILENAME":
                                tf.SetOriginalFilename(ctr.TextContent);
                                break;
                            case "TE_CUSTOM1":
                                tf.SetCustomTagField1(ctr.TextContent);
                                break;
                            case "TE_CUSTOM2":
                                tf.SetCustomTagField2(ctr.TextContent);
                                break;
                            case "TE_CUSTOM3":
                                tf.SetCustomTagField3(ctr.TextContent);
                                break;
                            case "TE_CUSTOM4":
                                tf.SetCustomTagField4(ctr.TextContent);
                                break;
                            case "TE_CUSTOM5":
                                tf.SetCustomTagField5(ctr.TextContent);
                                break;
                            case "TE_CUSTOM6":
                                tf.SetCustomTagField6(ctr.TextContent);
                                break;
                            case "TE_CUSTOM7":
                                tf.SetCustomTagField7(ctr.TextContent);
                                break;
                            case "TE_CUSTOM8":
                                tf.SetCustomTagField8(ctr.TextContent);
                                break;
                            case "TE_CUSTOM9":
                                tf.SetCustomTagField9(ctr.TextContent);
                                break;
                            case "TE_CUSTOM10":
                                tf.SetCustomTagField10(ctr.TextContent);
                                break;
                            case "TE_ALBUM_VER":
                                tf.SetAlbumversion(ctr.TextContent);
                                break;
                            case "TE_FILE_OWNER":
                                tf.SetOwner(ctr.TextContent);
                                break;

                        }
                    }
                    var control3 = grid.Children[j] as LockBpmControl;
                    if (control3 != null)
                    {
                        var ctr = control3;
                        // BPM is stored as text in the tag, so the control's save value is
                        // converted with ToString.
                        tf.SetBpm(ctr.ValueForSave.ToString());
                    }
                    var control4 = grid.Children[j] as LockNumericControl;
                    if (control4 != null)
                    {
                        var ctr = control4;
                        var tag = (string)ctr.Tag;
                        switch (tag)
                        {
                            case "TE_RELEASEYEAR":
                                // Only a year reaches ImDate here, so any finer date parts already
                                // in the tag are replaced by what ImDate builds from the year.
                                tf.SetReleaseDate(new ImDate(ctr.ValueForSave));
                                break;
                            case "TE_RECORDINGYEAR":
                                tf.SetRecordingDate(new ImDate(ctr.ValueForSave));
                                break;
                            case "TE_ORG_YEAR":
                                tf.SetOriginalRecordingDate(new ImDate(ctr.ValueForSave));
                                break;
                        }
                    }
                }
            }
            // Starts from the tag's current numbers so a missing control keeps the existing value.
            // For example, a tag with 3/12 and no total control, with the current control set to
            // 4, saves 4/12.
            var newTrack = new ImTrackNumber { Current = tf.CurrentTrack, Total = tf.TotalTracks };
            var obj = FindObjectByTag("TE_CURRENTTRACK");
            if (obj != null)
            {
                newTrack.Current = ((LockNumericControl)obj).ValueForSave;
                // Saving the first file stores its track number as the auto-increment base, so
                // editing it to 10 makes the next file load as 11 when AutoIncTracks is on.
                if (Iterator == 0) _initialTrackNumber = newTrack.Current;
            }
            obj = FindObjectByTag("TE_TOTALTRACKS");
            if (obj != null)
            {
                newTrack.Total = ((LockNumericControl)obj).ValueForSave;
            }
            tf.SetTrack(newTrack);

            // CD numbers follow the same merge as track numbers: each control that is present
            // replaces its part and the other part is kept.
            var newCd = new ImTrackNumber { Current = tf.CurrentCd, Total = tf.TotalCds };
            obj = FindObjectByTag("TE_CURRENTCD");
            if (obj != null)
            {
                newCd.Current = ((LockNumericControl)obj).ValueForSave;
            }
            obj = FindObjectByTag("TE_TOTALCDS");
            if (obj != null)
            {
                newCd.Total = ((LockNumericControl)obj).ValueForSave;
            }
            tf.SetCD(newCd);

            // save to the cache
            if (_cacheList[Iterator] == null) _cacheList[Iterator] = new MemoryStream();
            else
            {
                // The previous stream for this slot is closed before a fresh one replaces it, so
                // each slot holds only the latest serialization.
                _cacheList[Iterator].Close();
                _cacheList[Iterator] = new MemoryStream();
            }
            tf.SaveId3V2Cache(_cacheList[Iterator]);
            // Post-processing reloads the tag just written from the stream, passes it by reference
            // to _tagToFilename and serializes it again into the same slot.
            if (_doPostProcess)
            {
                // only post process when we've the saving setup before
                tf.LoadFromMemoryStream(_cacheList[Iterator], filename, true); 
                var ms = (IIMAudioFile)tf;
                _tagToFilename.ProcessAudioFile(ref ms);
                tf.SaveId3V2Cache(_cacheList[Iterator]);
            }
        }

        /// <summary>
        /// On the last index the Next caption becomes "Finish". With three files, Iterator 2 shows
        /// "Finish", and Iterator 0 or 1 shows the arrow text.
        /// </summary>
        private void UpdateButtonTexts()
        {
            if (Iterator == FileList.FileList.Count - 1)
                NextText = TranslationHelper.GetString("Finish");
            else NextText = TranslationHelper.GetString("NextArrow");
        }

        private string _previousText;

        public string PreviousText
        {
            get { return _previousText; }
            set
            {
                _previousText = value;
                OnPropertyChanged(() => PreviousText);
            }
        }

        /// <summary>
        /// Only reachable when Iterator is above 0, through PreviousCommand's guard. The current
        /// controls are cached before stepping back, so returning later shows the edits.
        /// </summary>
        private void DoPrevious(object parameter)
        {
            SaveCurrent();
            Iterator--;
            UpdateButtonTexts();
            LoadFile();
        }

        private string _nextText;

        public string NextText
        {
            get { return _nextText; }
            set
            {
                _nextText = value;
                OnPropertyChanged(() => NextText);
            }
        }

        /// <summary>
        /// Save, advance, then either load the next file or, when the increment has passed the last
        /// index, write everything. With three files, Next on Iterator 2 saves it, sets Iterator to
        /// 3 and calls SaveAllChanges without loading.
        /// </summary>
        private async void ExecuteGoNext(object parameter)
        {
            SaveCurrent();
            Iterator++;
            UpdateButtonTexts();
            if (Iterator == FileList.FileList.Count)
            {
                await SaveAllChanges();
                return;
            }
            LoadFile();
        }

        /// <summary>
        /// Returns the first control in tab and grid order whose Tag equals the given string, or
        /// null. Only text, button, BPM, lyrics and numeric controls are checked, so rating, URL,
        /// picture and similar controls are never returned. A Tag that is not a string throws on
        /// the cast.
        /// </summary>
        private object FindObjectByTag(string tag)
        {
            for (int i = 0; i < TabControl.Items.Count; i++)
            {
                var tabItem = (RadTabItem)TabControl.Items[i];
                var scrollViewer = (ScrollViewer)tabItem.Content;
                var grid = (Grid)scrollViewer.Content;
                for (int j = 0; j < grid.Children.Count; j++)
                {
                    UIElement control;
                    string tagString = String.Empty;
                    if ((control = (grid.Children[j] as LockTextControl)) != null)
                    {
                        var ctr = (LockTextControl)control;
                        tagString = (string)ctr.Tag;
                    }
                    else if ((control = (grid.Children[j] as LockButtonControl)) != null)
                    {
                        var ctr = (LockButtonControl)control;
                        tagString = (string)ctr.Tag;
                    }
                    else if ((control = (grid.Children[j] as LockBpmControl)) != null)
                    {
                        var ctr = (LockBpmControl)control;
                        tagString = (string)ctr.Tag;
                    }
                    else if ((control = (grid.Children[j] as LockLyricsControl)) != null)
                    {
                        var ctr = (LockLyricsControl)control;
                        tagString = (string)ctr.Tag;
                    }
                    else if ((control = (grid.Children[j] as LockNumericControl)) != null)
                    {
                        var ctr = (LockNumericControl)control;
                        tagString = (string)ctr.Tag;
                    }
                    // The comparison is ordinal and case-sensitive, so "te_title" does not find
                    // "TE_TITLE".
                    if (String.Equals(tagString, tag))
                    {
                        return control;
                    }
                    
                }
            }
            return null;
        }

        /// <summary>
        /// Fills the form for the file at Iterator, for example with the title "File 2/5" for index
        /// 1 of five files. The tag comes from the cache slot when it is filled, otherwise from
        /// disk. Each control is enabled according to whether the file's tag format supports its
        /// field, and then filled by type and Tag. A numeric control stays enabled regardless of
        /// format. Requires BuildCache to have run, since the cache slot is indexed directly.
        /// </summary>
        public void LoadFile()
        {
            if (Iterator >= FileList.FileList.Count) return;
            var filename = FileList.FileList[Iterator].Filename;
            ActiveFile = filename;
            ActiveTitle = String.Format("{0} {1}/{2}", TranslationHelper.GetString("File"), (Iterator + 1), FileList.FileList.Count);
            var tf = new IMAudioFile(HeliumGlobal.Instance.Id3V2TagModes, HeliumGlobal.Instance, HeliumGlobal.Instance);

            // Only the disk path copies the active tag type into ID3v2. A cached stream was itself
            // written from the ID3v2 data by SaveId3V2Cache.
            if (_cacheList[Iterator] == null)
            {
                var loadHandler = ServiceLocator.Instance.Resolve<ILoadAudioFileHandler>();
                loadHandler.LoadTagsFromFileAndPendingJobs(tf, filename);
                tf.CopyActiveTagTypeToId3V2();
            }
            else
            {
                tf.LoadFromMemoryStream(_cacheList[Iterator], filename);
            }
            // The base track number is read from the first file once. A missing or non-positive
            // track such as 0 becomes 1, so auto-incremented files then count 1, 2, 3 and so on.
            if (Iterator == 0)
            {
                if (!_initialTrackSet)
                {
                    _initialTrackSet = true;
                    _initialTrackNumber = tf.CurrentTrack;
                    if (!(_initialTrackNumber > 0)) _initialTrackNumber = 1;
                }
            }
            // Lower-cased so the ".mp3" test below also matches ".MP3".
            string extension = Path.GetExtension(filename).ToLowerInvariant();
            object ctrl;
            ctrl = FindObjectByTag("TE_ARTIST");
            // A locked artist control keeps _multipleArtists from the previous file, matching the
            // text the locked control still shows. When the form has no artist control at all, the
            // data is always taken from the file.
            if (ctrl != null)
            {
                var ctrl2 = (LockButtonControl)ctrl;
                if (!ctrl2.IsLocked) _multipleArtists.Populate(tf.Artist, tf.ArtistSortOrder, tf.MultipleArtists);
            }
            else
            {
                _multipleArtists.Populate(tf.Artist, tf.ArtistSortOrder, tf.MultipleArtists);
            }
            var atf = ImTagHelpers.ActiveFileTypeFromFilename(filename);
            foreach (RadTabItem tabItem in TabControl.Items)
            {
                var scrollViewer = (ScrollViewer)tabItem.Content;
                var grid = (Grid)scrollViewer.Content;
                for (int j = 0; j < grid.Children.Count; j++)
                {
                    
                    // 1. LockTextControl
                    UIElement control;
                    if ((control = grid.Children[j] as LockTextControl) != null)
                    {
                        var ctr = (LockTextControl)control;
                        var tagString = (string)ctr.Tag;
                        // Each text control is enabled or disabled per field for the file's type,
                        // as derived from its filename.
                        ctr.EnableControl(TagControlHelper.SupportsTagFormat(atf, tagString));
                        switch (tagString)
                        {
                            case "TE_ALBUMARTIST":
                                ctr.TextContent = tf.AlbumArtist;
                                break;
                            case "TE_COMPOSER":
                                ctr.TextContent = tf.Composer;
                                break;
                            case "TE_TITLE":
                                ctr.TextContent = tf.Title;
                                break;
                            case "TE_SUBTITLE":
                                ctr.TextContent = tf.Subtitle;
                                break;
                            case "TE_REMIX":
                                ctr.TextContent = tf.Remix;
                                break;
                            case "TE_ALBUM":
                                ctr.TextContent = tf.Album;
                                break;
                            case "TE_COPYRIGHT":
                                ctr.TextContent = tf.Copyright;
                                break;
                            case "TE_BANDORCH":
                                ctr.TextContent = tf.BandOrchestra;
                                // For mp3 files saved in compatible ID3v2 mode the band or
                                // orchestra field is disabled after being filled, so it is shown
                                // but not editable.
                                if (extension == ".mp3")
                                {
                                    if (HeliumGlobal.Instance.SaveInCompatibleID3v2Mode)
                                    {
                                        ctr.IsEnabled = false;
                                    }
                                }
                                break;
                            case "TE_CONDUCTOR":
                                ctr.TextContent = tf.Conductor;
                                break;
                            case "TE_GROUPING":
                                ctr.TextContent = tf.ContentGroupDescription;
                                break;
                            case "TE_LYRICIST":
                                ctr.TextContent = tf.Lyricist;
                                break;
                            case "TE_PRODUCED":
                                ctr.TextContent = tf.ProducedNotice;
                                break;
                            case "TE_STUDIO":
                                ctr.TextContent = tf.Studio;
                                break;
                            case "TE_ENCODED_BY":
                                ctr.TextContent = tf.EncodedBy;
                                break;
                            case "TE_SOFTWARESETTINGS":
                                ctr.TextContent = tf.SoftwareSettings;
                                break;
                            case "TE_CATALOGNUMBER":
                                ctr.TextContent = tf.CatalogNumber;
                                break;
                            case "TE_ISRC":
                                ctr.TextContent = tf.ISRC;
                                break;
                            case "TE_ALBUMSUBTITLE":
                                ctr.TextContent = tf.AlbumSubtitle;
                                break;
                            case "TE_PARTOFSERIES":
                                ctr.TextContent = tf.PartOfSeries;
                                break;
                            case "TE_LANGUAGE":
                                ctr.TextContent = tf.Language;
                                break;
                            case "TE_MEDIA":
                                ctr.TextContent = tf.Media;
                                break;
                            case "TE_MOOD":
                                ctr.TextContent = tf.Mood;
                                break;
                            case "TE_PREFERENCE":
                                ctr.TextContent = tf.Preference;
                                break;
                            case "TE_SITUATION":
                                ctr.TextContent = tf.Situation;
                                break;
                            case "TE_TEMPO":
                                ctr.TextContent = tf.Tempo;
                                break;
                            case "TE_SINGLECOMMENT":
                                ctr.TextContent = tf.Comment;
                                break;
                            case "TE_TITLE_SORT_ORDER":
                                ctr.TextContent = tf.TitleSortOrder;
                                break;
                            case "TE_ARTIST_SORT_ORDER":
                                ctr.TextContent = tf.ArtistSortOrder;
                                break;
                            case "TE_ALBUM_SORT_ORDER":
                                ctr.TextContent = tf.AlbumSortOrder;
                                break;
                            case "TE_ALBUM_ARTIST_SORT_ORDER":
                                ctr.TextContent = tf.AlbumArtistSortOrder;
                                break;
                            case "TE_ORG_ARTIST":
                                ctr.TextContent = tf.OriginalArtist;
                                break;
                            case "TE_ORG_TITLE":
                                ctr.TextContent = tf.OriginalTitle;
                                break;
                            case "TE_ORG_LYRICIST":
                                ctr.TextContent = tf.OriginalLyricist;
                                break;
                            case "TE_ORG_FILENAME":
                                ctr.TextContent = tf.OriginalFilename;
                                break;
                            case "TE_CUSTOM1":
                                ctr.TextContent = tf.CustomTagField1;
                                break;
                            case "TE_CUSTOM2":
                                ctr.TextContent = tf.CustomTagField2;
                                break;
                            case "TE_CUSTOM3":
                                ctr.TextContent = tf.CustomTagField3;
                                break;
                            case "TE_CUSTOM4":
                                ctr.TextContent = tf.CustomTagField4;
                                break;
                            case "TE_CUSTOM5":
                                ctr.TextContent = tf.CustomTagField5;
                                break;
                            case "TE_CUSTOM6":
                                ctr.TextContent = tf.CustomTagField6;
                                break;
                            case "TE_CUSTOM7":
                                ctr.TextContent = tf.CustomTagField7;
                                break;
                            case "TE_CUSTOM8":
                                ctr.TextContent = tf.CustomTagField8;
                                break;
                            case "TE_CUSTOM9":
                                ctr.TextContent = tf.CustomTagField9;
                                break;
                            case "TE_CUSTOM10":
                                ctr.TextContent = tf.CustomTagField10;
                                break;
                            case "TE_ALBUM_VER":
                                ctr.TextContent = tf.Albumversion;
                                break;
                            case "TE_FILE_OWNER":
                                ctr.TextContent = tf.Owner;
                                break;
                        }

                        // Capitalization is applied on load as well, so the form can differ from
                        // the file, and SaveCurrent then writes the capitalized text back.
                        if (HeliumGlobal.Instance.CapitalizerActive)
                        {
                            var capitalizer = ServiceLocator.Instance.WordReplacerCapitalizer;
                            var type = CapitalizationFieldSettings.Instance.GetCapitalizationType(tagString);
                            ctr.TextContent = capitalizer.Process(ctr.TextContent, type);
                        }
                    }
                    // 2. LockButtonControl
                    else if ((control = grid.Children[j] as LockButtonControl) != null)
                    {
                        var ctr = (LockButtonControl) control;
                        var tagString = (string)ctr.Tag;
                        switch (tagString)
                        {
                            case "TE_ARTIST":
                                {
                                    // Several artists disable the control and show the combined
                                    // text. HasMultipleData records that state for the capitalizer
                                    // and for later reads.
                                    ctr.EnableControl(!_multipleArtists.HasMultipleArtists);
                                    if (_multipleArtists.HasMultipleArtists)
                                        ctr.TextContent = _multipleArtists.ContentString(false);
                                    else ctr.TextContent = tf.Artist;
                                    ctr.HasMultipleData = _multipleArtists.HasMultipleArtists;
                                }
                                break;
                            case "TE_GENRE":
                                {
                                    ctr.TextContent = tf.Genre;
                                  
                                }
                                break;
                            case "TE_LABEL":
                                {
                                    ctr.TextContent = tf.Publisher;
                                    
                                }
                                break;
                            case "TE_IPLS":
                                {
                                    // The credit lists show formatted text while the raw value is
                                    // kept in OriginalData for saving and for the editor dialogs;
                                    // both controls are always enabled.
                                    ctr.TextContent = GeneralAppHelpers.FormatIplText(tf.InvolvedPeoples);
                                    ctr.OriginalData = tf.InvolvedPeoples;
                                    ctr.EnableControl(true);
                                }
                                break;
                            case "TE_MCL":
                                {
                                    string test = GeneralAppHelpers.FormatIplText(tf.MusicianCreditsList);
                                    ctr.TextContent = test;
                                    ctr.OriginalData = tf.MusicianCreditsList;
                                    ctr.EnableControl(true);
                                }
                                break;
                            case "TE_INITIAL_KEY":
                                {
                                    // The key is kept both as display text and in OriginalData.
                                    // SaveCurrent saves the display text.
                                    ctr.TextContent = tf.InitialKey;
                                    ctr.OriginalData = tf.InitialKey;
                                    ctr.EnableControl(true);
                                }
                                break;
                        }

                        if (HeliumGlobal.Instance.CapitalizerActive)
                        {
                            if (tagString == "TE_GENRE" || tagString == "TE_LABEL")
                            {
                                if (!ctr.HasMultipleData)
                                {
                                    var capitalizer = ServiceLocator.Instance.WordReplacerCapitalizer;
                                    var type = CapitalizationFieldSettings.Instance.GetCapitalizationType(tagString);
                                    ctr.TextContent = capitalizer.Process(ctr.TextContent, type);
                                }
                            }
                        }
                    }
                    // 3. LockLyricsControl
                    else if ((control = grid.Children[j] as LockLyricsControl) != null)
                    {
                        var ctr = (LockLyricsControl)control;
                        var tagString = (string)ctr.Tag;
                        switch (tagString)
                        {
                            case "TE_LYRICS":
                                ctr.TextContent = tf.Lyrics;
                                break;
                            case "TE_BIOGRAPHY":
                                ctr.TextContent = tf.Biography;
                                break;
                        }
                    }
                    // Pictures
                    else if ((control = grid.Children[j] as LockPictureControl) != null)
                    {
                        var ctr = (LockPictureControl)control;
                        ctr.EnableControl(TagControlHelper.SupportsTagFormat(atf, "TE_PICTURES"));
                        // Pictures receive the file type, path, album and artist along with the
                        // frames, and are enabled only when the format supports pictures.
                        ctr.Populate(tf.Pictures, atf, ActiveFile, tf.Album, tf.Artist);
                    }
                    // LockRatingControl
                    else if ((control = grid.Children[j] as LockRatingControl) != null)
                    {
                        var ctr = (LockRatingControl)control;
                        var tagString = (string)ctr.Tag;

                        switch (tagString)
                        {
                            case "TE_RATING":
                                {
                                    // The stored rating is scaled down to the control's range here
                                    // and scaled back up by UpsizeRating in SaveCurrent.
                                    ctr.IntContent = TalrofenHelpers.DownsizeRating(tf.Rating);
                                }
                                break;
                        }
                    }
                    // LockReleaseTypeControl
                    else if ((control = grid.Children[j] as LockReleaseTypeControl) != null)
                    {
                        var ctr = (LockReleaseTypeControl)control;
                        var tagString = (string)ctr.Tag;

                        switch (tagString)
                        {
                            case "TE_RELEASETYPE":
                                {
                                    // The enum value goes straight into the control. SaveCurrent
                                    // converts it back through a byte cast.
                                    ctr.IntContent = (int)tf.ReleaseType;
                                }
                                break;
                        }
                    }
                    // LockPopularityControl
                    else if ((control = grid.Children[j] as LockPopularityControl) != null)
                    {
                        var ctr = (LockPopularityControl)control;
                        var tagString = (string)ctr.Tag;

                        switch (tagString)
                        {
                            case "TE_POPULARITY":
                                {
                                    ctr.IntContent = TalrofenHelpers.DownsizeObscure(tf.Obscure);
                                }
                                break;
                        }
                    }
                    // LockQualityControl
                    else if ((control = grid.Children[j] as LockQualityControl) != null)
                    {
                        var ctr = (LockQualityControl)control;
                        var tagString = (string)ctr.Tag;

                        switch (tagString)
                        {
                            case "TE_QUALITY":
                                {
                                    ctr.IntContent = (int)tf.Quality;
                                }
                                break;
                        }
                    }
                    // LockCommentControl
                    else if ((control = grid.Children[j] as LockCommentControl) != null)
                    {
                        var ctr = (LockCommentControl)control;
                        var tagString = (string)ctr.Tag;
                        // Comment, TXXX and URL controls get both EnableControl and IsEnabled set
                        // from the same format check.
                        ctr.EnableControl(TagControlHelper.SupportsTagFormat(atf, tagString));
                        ctr.IsEnabled = TagControlHelper.SupportsTagFormat(atf, tagString);
                        switch (tagString)
                        {
                            case "TE_MULTIPLECOMMENTS":
                                {
                                    ctr.Populate(tf.CommFrames);
                                }
                                break;
                        }
                    }
                    // LockTxxxControl
                    else if ((control = grid.Children[j] as LockTxxxControl) != null)
                    {
                        var ctr = (LockTxxxControl)control;
                        var tagString = (string)ctr.Tag;
                        ctr.EnableControl(TagControlHelper.SupportsTagFormat(atf, tagString));
                        ctr.IsEnabled = TagControlHelper.SupportsTagFormat(atf, tagString);
                        switch (tagString)
                        {
                            case "TE_TXXX":
                                {
                                    ctr.Populate(tf.TxxxFrames);
                                }
                                break;
                        }
                    }
                    // Url's
                    else if ((control = grid.Children[j] as LockUrlControl) != null)
                    {
                        var ctr = (LockUrlControl)control;
                        var tagString = (string)ctr.Tag;
                        ctr.EnableControl(TagControlHelper.SupportsTagFormat(atf, tagString));
                        ctr.IsEnabled = TagControlHelper.SupportsTagFormat(atf, tagString);
                        switch (tagString)
                        {
                            case "TE_ARTISTURL":
                                {
                                    ctr.TextContent = tf.ArtistUrl;
                                }
                                break;
                            case "TE_RADIOURL":
                                {
                                    ctr.TextContent = tf.RadioStationUrl;
                                }
                                break;
                            case "TE_LABELURL":
                                {
                                    ctr.TextContent = tf.PublisherUrl;
                                }
                                break;
                            case "TE_BUYCDURL":
                                {
                                    ctr.TextContent = tf.CommercialUrl;
                                }
                                break;
                            case "TE_AUDIOFILEURL":
                                {
                                    ctr.TextContent = tf.AudioFileUrl;
                                }
                                break;
                        }
                    }

                    // 4. LockBpmControl
                    else if ((control = grid.Children[j] as LockBpmControl) != null)
                    {
                        var ctr = (LockBpmControl)control;
                        int bpm = 0;
                        // A missing or non-numeric BPM string leaves bpm at 0, so the control
                        // shows 0.
                        Int32.TryParse(tf.Bpm, out bpm);
                        ctr.ValueContent = bpm;
                    }
                    // 4. LockNumericControl
                    else if ((control = grid.Children[j] as LockNumericControl) != null)
                    {
                        var ctr = (LockNumericControl)control;
                        var tagString = (string)ctr.Tag;
                        switch (tagString)
                        {
                            case "TE_RELEASEYEAR":
                                ctr.ValueContent = tf.ReleaseDate.Year;
                                break;
                            case "TE_RECORDINGYEAR":
                                ctr.ValueContent = tf.RecordingDate.Year;
                                break;
                            case "TE_CURRENTCD":
                                ctr.ValueContent = tf.CurrentCd;
                                break;
                            case "TE_TOTALCDS":
                                ctr.ValueContent = tf.TotalCds;
                                break;
                            case "TE_CURRENTTRACK":
                                // With AutoIncTracks on, the file's own track number is ignored. A
                                // base of 5 at Iterator 2 shows 7.
                                if (AutoIncTracks) ctr.ValueContent = _initialTrackNumber + Iterator;
                                else ctr.ValueContent = tf.CurrentTrack;
                                break;
                            case "TE_TOTALTRACKS":
                                ctr.ValueContent = tf.TotalTracks;
                                break;
                            case "TE_ORG_YEAR":
                                ctr.ValueContent = tf.OriginalRecordingDate.Year;
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// BuildCache binds this command only when a TE_ARTIST control exists. A single artist is
        /// first seeded from the control text, used as both name and sort order, so the dialog
        /// always starts from what is shown. Only a confirmed dialog replaces _multipleArtists and
        /// the control text.
        /// </summary>
        private void ExecuteEditArtist(object parameter)
        {
            object ctrl = FindObjectByTag("TE_ARTIST");
            var ctr = (LockButtonControl)ctrl;
            if (!_multipleArtists.HasMultipleArtists)
                _multipleArtists.Populate(ctr.TextContent, ctr.TextContent, String.Empty);
            var frm = new Features.Editing.EditMultipleArtists {MultipleArtists = _multipleArtists};
            frm.ShowDialog();
            // The control is looked up again after the modal dialog closes and only updated if it
            // is still found.
            ctrl = FindObjectByTag("TE_ARTIST");
            if (frm.DialogResult == true && ctrl != null)
            {
                _multipleArtists = frm.GetResult;
                ctr = (LockButtonControl)ctrl;
                ctr.TextContent = _multipleArtists.ContentString(false);
                ctr.HasMultipleData = _multipleArtists.HasMultipleArtists;
            }
        }

        /// <summary>
        /// Genres and labels are edited as the control's text and written back only when the dialog
        /// returns true. A missing control makes the command do nothing.
        /// </summary>
        private void ExecuteEditGenres(object parameter)
        {
            object ctrl = FindObjectByTag("TE_GENRE");
            if (ctrl == null) return; 
            var ctr = (LockButtonControl)ctrl;
            var frm = new EditMultipleGenreLabelWindow {EditMode = MultipleEditMode.Genre, Indata = ctr.TextContent};
            frm.ShowDialog();
            if (frm.DialogResult == true)
            {
                ctr.TextContent = frm.ResultContent;
            }
        }

        private void ExecuteEditLabels(object parameter)
        {
            object ctrl = FindObjectByTag("TE_LABEL");
            if (ctrl == null) return;
            var ctr = (LockButtonControl)ctrl;
            var frm = new EditMultipleGenreLabelWindow {EditMode = MultipleEditMode.Label, Indata = ctr.TextContent};
            frm.ShowDialog();
            if (frm.DialogResult == true)
            {
                ctr.TextContent = frm.ResultContent;
            }

        }

        /// <summary>
        /// The credit list editor works on the raw OriginalData, and on confirmation both the raw
        /// value and its formatted display are replaced.
        /// </summary>
        private void ExecuteEditIpl(object parameter)
        {
            object ctrl = FindObjectByTag("TE_IPLS");
            if (ctrl == null) return;

            var ctr = (LockButtonControl)ctrl;
            var frm = new Features.Editing.EditIPLMCL() {EditMode = Features.Editing.EditIplMclMode.Ipl, Indata = ctr.OriginalData};
            frm.ShowDialog();
            if (frm.DialogResult == true)
            {
                ctr.OriginalData = frm.ResultContent;
                ctr.TextContent = GeneralAppHelpers.FormatIplText(ctr.OriginalData);
            }
        }

        private void ExecuteEditMcl(object parameter)
        {
            object ctrl = FindObjectByTag("TE_MCL");
            if (ctrl == null) return;

            var ctr = (LockButtonControl)ctrl;
            var frm = new Features.Editing.EditIPLMCL() {EditMode = Features.Editing.EditIplMclMode.Mcl, Indata = ctr.OriginalData};
            frm.ShowDialog();
            if (frm.DialogResult == true)
            {
                ctr.OriginalData = frm.ResultContent;
                ctr.TextContent = GeneralAppHelpers.FormatIplText(ctr.OriginalData);
            }

        }

        /// <summary>
        /// Writes every file's cached tag out, then updates the database and closes the editor.
        /// Every cache slot must be filled by this point. Next and ApplyToAll save each index on
        /// the way to the end, so reaching this method through them fills them all. Any exception
        /// stops the loop, shows an error and skips both the database update and the close.
        /// </summary>
        private async Task SaveAllChanges()
        {
            try
            {
                // save first before we can save as file
                for (int i = 0; i < FileList.FileList.Count; i++)
                {
                    var tf = new IMAudioFile(HeliumGlobal.Instance.Id3V2TagModes, HeliumGlobal.Instance, HeliumGlobal.Instance);
                    // The cached stream is the only source of the edits at this point; the file on
                    // disk has not been changed yet.
                    tf.LoadFromMemoryStream(_cacheList[i], FileList.FileList[i].Filename);
                    var filename = FileList.FileList[i].TempFilename;
                    // Post-processing runs here again on the reloaded tag before it is written, in
                    // addition to the pass SaveCurrent made into the cache.
                    if (_doPostProcess)
                    {
                        // only post process when we've the saving setup before
                        var file = (IIMAudioFile)tf;
                        _tagToFilename.ProcessAudioFile(ref file);
                    }
                    // The ID3v2 tag goes to the entry's temp filename, not to the audio file
                    // itself.
                    tf.SaveId3V2CacheAsFile(filename, true);
                    filename = FileList.FileList[i].TempFilenameId3v1;
                    // The ID3v1 temp file is derived from the same edited tag by copying it into
                    // ID3v1 before that save.
                    tf.CopyToId3V1();
                    tf.SaveId3V1CacheAsFile(filename, true);

                    // Reloading the original file replaces the edited tag in memory, so it has to
                    // come after both ID3 saves. A Lyrics3 tag is written to its own temp file
                    // only if the file on disk has one.
                    tf.LoadFile(FileList.FileList[i].Filename);
                    if (tf.Lyrics3Tag.Exists) tf.SaveLyrics3V2CacheAsFile(FileList.FileList[i].TempFilenameLyrics32);
                }
                // The database update runs once for the whole list after every temp file exists,
                // and the close handler runs only if it succeeds.
                await GeneralToolHelpers.UpdateTagsInDatabase(FileList);
                if (CloseEventHandler != null) CloseEventHandler(null, null);
            }
            catch (Exception ex)
            {
                Dialogs.MessageBoxWindow.ShowErrorMessage(GetType().FullName, ex);
            }

        }

        /// <summary>
        /// Reads artist and title straight from the controls, so the values include unsaved edits.
        /// A missing control gives an empty string for that part.
        /// </summary>
        public PluginLyricsInput GetPluginInput()
        {
            string artist = string.Empty;
            object ctrl = FindObjectByTag("TE_ARTIST");
            if (ctrl != null)
            {
                var lockButton = (LockButtonControl)ctrl;
                artist = lockButton.TextContent;
            }
            string title = string.Empty;
            ctrl = FindObjectByTag("TE_TITLE");
            if (ctrl != null)
            {
                var lockText = (LockTextControl)ctrl;
                title = lockText.TextContent;
            }
            return new PluginLyricsInput {Artist = artist, Title = title};
        }

        /// <summary>
        /// Builds "Artist-Title.txt" from the current controls, for example "Band-Song.txt". A
        /// missing control is replaced by "Unknown artist" or "Unknown title", and the text is used
        /// as typed, without any change.
        /// </summary>
        public string LyricsFilename
        {
            get
            {
                var sb = new System.Text.StringBuilder();
                object ctrl = FindObjectByTag("TE_ARTIST");
                if (ctrl != null)
                {
                    var lockButton = (LockButtonControl)ctrl;
                    sb.Append(lockButton.TextContent);
                }
                else
                {
                    sb.Append("Unknown artist");
                }
                sb.Append("-");
                ctrl = FindObjectByTag("TE_TITLE");
                if (ctrl != null)
                {
                    var lockText = (LockTextControl)ctrl;
                    sb.Append(lockText.TextContent);
                }
                else
                {
                    sb.Append("Unknown title");
                }
                sb.Append(".txt");
                return sb.ToString();
            }
        }
    }
}
