/*
 * Turns the stored shortcut records in HeliumGlobal.Instance.KeyToCommands into two forms:
 * readable labels for a settings view and live WPF key bindings. KeyMapperVm holds one label
 * property per command and fills them through KeyMapper.KeyCommandToString. It also builds the
 * lists of key names and modifier combinations a user can pick from. KeyMapper.MapCommandToKeys
 * reads the same records and attaches a KeyBinding to a UI element for each command present in a
 * given dictionary. Both paths read the global list each time they run, so labels and bindings
 * only reflect mapping changes made before that call.
 */
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace Helium.App.Helpers
{
    /// <summary>
    /// View model shared through the lazy Instance singleton; each string property is the display
    /// form of one command's shortcut, refreshed together by UpdateShortcuts.
    /// </summary>
    public class KeyMapperVm : ViewModelBase
    {
        /// <summary>
        /// Plain List, so filling it in place raises no collection change events; views only see
        /// new contents when the Keys setter itself is used.
        /// </summary>
        private List<string> _keys = new List<string>();
        /// <summary>
        /// ObservableCollection, so the Clear and Add calls in UpdateShortcuts notify bound views
        /// item by item.
        /// </summary>
        private ObservableCollection<String> _modifiers = new ObservableCollection<string>();
        /// <summary>
        /// Replacing the whole list through this setter is the only way a change to the key names
        /// raises a property notification.
        /// </summary>
        public List<string> Keys { get => _keys; set { _keys = value; OnPropertyChanged(() => Keys); } }
        public ObservableCollection<string> Modifiers { get => _modifiers; set { _modifiers = value; OnPropertyChanged(() => Modifiers); } }
        /// <summary>
        /// Backing fields for the shortcut labels, one per command; each holds text such as
        /// "Ctrl+Shift+3", or an empty string when the command has no mapping.
        /// </summary>
        private string _tagEditor;
        private string _advancedTagEditor;
        private string _defaultTagEditor;
        private string _splitter;
        private string _converter;
        private string _playNow;
        private string _queueNext;
        private string _queueLast;
        private string _nowPlaying;
        private string _playQueue;
        private string _advancedSearch;
        private string _libraryManagement;
        private string _addToLibrary;
        private string _tagToFilename;
        private string _runScript;
        private string _addToPlaylist;
        private string _toggleEditMode;
        private string _properties;
        private string _options;
        private string _cdRipper;
        private string _updateLibrary;
        private string _musicExplorer;
        private string _releasesView;
        private string _artistsView;
        private string _labelsView;
        private string _tracksView;
        private string _playlistsView;
        private string _genresView;
        private string _yearsView;
        private string _statisticsView;
        private string _searchResults;
        private string _toggleNavigationPaneWidth;
        private string _toggleGraphicPositionBar;
        private string _editSubtracks;
        private string _analyseFiles;
        private string _downloadArtistPictures;
        private string _downloadAlbumPictures;
        private string _eqOptions;
        private string _toggleEq;
        private string _calculateTrackGain;
        private string _calculateAlbumGain;
        private string _executeDefaultScript;
        private string _editArtist;
        private string _quickTagEditor;
        private string _myComputerView;
        private string _changePicture;
        private string _downloadPicture;
        private string _addToLastPlaylist;
        /// <summary>
        /// Every setter stores the value and raises a change notification for its own property, so
        /// assigning the same text again still notifies.
        /// </summary>
        public string TagEditor { get => _tagEditor; set { _tagEditor = value; OnPropertyChanged(() => TagEditor); } }
        public string AdvancedTagEditor { get => _advancedTagEditor; set { _advancedTagEditor = value; OnPropertyChanged(() => AdvancedTagEditor); } }
        public string DefaultTagEditor { get => _defaultTagEditor; set { _defaultTagEditor = value; OnPropertyChanged(() => DefaultTagEditor); } }
        public string Splitter { get => _splitter; set { _splitter = value; OnPropertyChanged(() => Splitter); } }
        public string Converter { get => _converter; set { _converter = value; OnPropertyChanged(() => Converter); } }
        public string PlayNow { get => _playNow; set { _playNow = value; OnPropertyChanged(() => PlayNow); } }
        public string QueueNext { get => _queueNext; set { _queueNext = value; OnPropertyChanged(() => QueueNext); } }
        public string QueueLast { get => _queueLast; set { _queueLast = value; OnPropertyChanged(() => QueueLast); } }
        public string NowPlaying { get => _nowPlaying; set { _nowPlaying = value; OnPropertyChanged(() => NowPlaying); } }
        public string PlayQueue { get => _playQueue; set { _playQueue = value; OnPropertyChanged(() => PlayQueue); } }
        public string AdvancedSearch { get => _advancedSearch; set { _advancedSearch = value; OnPropertyChanged(() => AdvancedSearch); } }
        public string LibraryManagement { get => _libraryManagement; set { _libraryManagement = value; OnPropertyChanged(() => LibraryManagement); } }
        public string AddToLibrary { get => _addToLibrary; set { _addToLibrary = value; OnPropertyChanged(() => AddToLibrary); } }
        public string TagToFilename { get => _tagToFilename; set { _tagToFilename = value; OnPropertyChanged(() => TagToFilename); } }
        public string RunScript { get => _runScript; set { _runScript = value; OnPropertyChanged(() => RunScript); } }
        public string AddToPlaylist { get => _addToPlaylist; set { _addToPlaylist = value; OnPropertyChanged(() => AddToPlaylist); } }
        public string ToggleEditMode { get => _toggleEditMode; set { _toggleEditMode = value; OnPropertyChanged(() => ToggleEditMode); } }
        public string Properties { get => _properties; set { _properties = value; OnPropertyChanged(() => Properties); } }
        public string Options { get => _options; set { _options = value; OnPropertyChanged(() => Options); } }
        public string CdRipper { get => _cdRipper; set { _cdRipper = value; OnPropertyChanged(() => CdRipper); } }
        public string UpdateLibrary { get => _updateLibrary; set { _updateLibrary = value; OnPropertyChanged(() => UpdateLibrary); } }
        public string MusicExplorer { get => _musicExplorer; set { _musicExplorer = value; OnPropertyChanged(() => MusicExplorer); } }
        public string ReleasesView { get => _releasesView; set { _releasesView = value; OnPropertyChanged(() => ReleasesView); } }
        public string ArtistsView { get => _artistsView; set { _artistsView = value; OnPropertyChanged(() => ArtistsView); } }
        public string LabelsView { get => _labelsView; set { _labelsView = value; OnPropertyChanged(() => LabelsView); } }
        public string TracksView { get => _tracksView; set { _tracksView = value; OnPropertyChanged(() => TracksView); } }
        public string PlaylistsView { get => _playlistsView; set { _playlistsView = value; OnPropertyChanged(() => PlaylistsView); } }
        public string GenresView { get => _genresView; set { _genresView = value; OnPropertyChanged(() => GenresView); } }
        public string YearsView { get => _yearsView; set { _yearsView = value; OnPropertyChanged(() => YearsView); } }
        public string StatisticsView { get => _statisticsView; set { _statisticsView = value; OnPropertyChanged(() => StatisticsView); } }
        public string SearchResults { get => _searchResults; set { _searchResults = value; OnPropertyChanged(() => SearchResults); } }
        public string ToggleNavigationPaneWidth { get => _toggleNavigationPaneWidth; set { _toggleNavigationPaneWidth = value; OnPropertyChanged(() => ToggleNavigationPaneWidth); } }
        public string ToggleGraphicPositionBar { get => _toggleGraphicPositionBar; set { _toggleGraphicPositionBar = value; OnPropertyChanged(() => ToggleGraphicPositionBar); } }
        public string EditSubtracks { get => _editSubtracks; set { _editSubtracks = value; OnPropertyChanged(() => EditSubtracks); } }
        public string AnalyseFiles { get => _analyseFiles; set { _analyseFiles = value; OnPropertyChanged(() => AnalyseFiles); } }
        public string DownloadArtistPictures { get => _downloadArtistPictures; set { _downloadArtistPictures = value; OnPropertyChanged(() => DownloadArtistPictures); } }
        public string DownloadAlbumPictures { get => _downloadAlbumPictures; set { _downloadAlbumPictures = value; OnPropertyChanged(() => DownloadAlbumPictures); } }
        public string EqOptions { get => _eqOptions; set { _eqOptions = value; OnPropertyChanged(() => EqOptions); } }
        public string ToggleEq { get => _toggleEq; set { _toggleEq = value; OnPropertyChanged(() => ToggleEq); } }
        public string CalculateTrackGain { get => _calculateTrackGain; set { _calculateTrackGain = value; OnPropertyChanged(() => CalculateTrackGain); } }
        public string CalculateAlbumGain { get => _calculateAlbumGain; set { _calculateAlbumGain = value; OnPropertyChanged(() => CalculateAlbumGain); } }
        public string ExecuteDefaultScript { get => _executeDefaultScript; set { _executeDefaultScript = value; OnPropertyChanged(() => ExecuteDefaultScript); } }
        public string EditArtist { get => _editArtist; set { _editArtist = value; OnPropertyChanged(() => EditArtist); } }
        public string QuickTagEditor { get => _quickTagEditor; set { _quickTagEditor = value; OnPropertyChanged(() => QuickTagEditor); } }
        public string MyComputerView { get => _myComputerView; set { _myComputerView = value; OnPropertyChanged(() => MyComputerView); } }
        public string ChangePicture { get => _changePicture; set { _changePicture = value; OnPropertyChanged(() => ChangePicture); } }
        public string DownloadPicture { get => _downloadPicture; set { _downloadPicture = value; OnPropertyChanged(() => DownloadPicture); } }
        public string AddToLastPlaylist { get => _addToLastPlaylist; set { _addToLastPlaylist = value; OnPropertyChanged(() => AddToLastPlaylist); } }
        /// <summary>
        /// Rebuilds every label from the current global mappings, then refills the key and modifier
        /// choice lists; call it again after the mappings change, because nothing here watches the
        /// global list.
        /// </summary>
        public void UpdateShortcuts()
        {
            // Each assignment goes through the property setter rather than the field, so any view
            // bound to that label is refreshed.
            TagEditor = KeyMapper.KeyCommandToString(AvailableKeyCommands.TagEditor);
            AdvancedTagEditor = KeyMapper.KeyCommandToString(AvailableKeyCommands.AdvancedTagEditor);
            DefaultTagEditor = KeyMapper.KeyCommandToString(AvailableKeyCommands.DefaultTagEditor);
            Splitter = KeyMapper.KeyCommandToString(AvailableKeyCommands.Splitter);
            Converter = KeyMapper.KeyCommandToString(AvailableKeyCommands.Converter);
            PlayNow = KeyMapper.KeyCommandToString(AvailableKeyCommands.PlayNow);
            QueueNext = KeyMapper.KeyCommandToString(AvailableKeyCommands.QueueNext);
            QueueLast = KeyMapper.KeyCommandToString(AvailableKeyCommands.QueueLast);
            NowPlaying = KeyMapper.KeyCommandToString(AvailableKeyCommands.NowPlaying);
            PlayQueue = KeyMapper.KeyCommandToString(AvailableKeyCommands.PlayQueue);
            AdvancedSearch = KeyMapper.KeyCommandToString(AvailableKeyCommands.AdvancedSearch);
            LibraryManagement = KeyMapper.KeyCommandToString(AvailableKeyCommands.LibraryManagement);
            AddToLibrary = KeyMapper.KeyCommandToString(AvailableKeyCommands.AddToLibrary);
            TagToFilename = KeyMapper.KeyCommandToString(AvailableKeyCommands.TagToFilename);
            RunScript = KeyMapper.KeyCommandToString(AvailableKeyCommands.RunScript);
            AddToPlaylist = KeyMapper.KeyCommandToString(AvailableKeyCommands.AddToPlaylist);
            ToggleEditMode = KeyMapper.KeyCommandToString(AvailableKeyCommands.ToggleEditMode);
            Properties = KeyMapper.KeyCommandToString(AvailableKeyCommands.Properties);
            Options = KeyMapper.KeyCommandToString(AvailableKeyCommands.Options);
            CdRipper = KeyMapper.KeyCommandToString(AvailableKeyCommands.CdRipper);
            UpdateLibrary = KeyMapper.KeyCommandToString(AvailableKeyCommands.UpdateLibrary);
            MusicExplorer = KeyMapper.KeyCommandToString(AvailableKeyCommands.MusicExplorer);
            ReleasesView = KeyMapper.KeyCommandToString(AvailableKeyCommands.ReleasesView);
            ArtistsView = KeyMapper.KeyCommandToString(AvailableKeyCommands.ArtistsView);
            LabelsView = KeyMapper.KeyCommandToString(AvailableKeyCommands.LabelsView);
            TracksView = KeyMapper.KeyCommandToString(AvailableKeyCommands.TracksView);
            PlaylistsView = KeyMapper.KeyCommandToString(AvailableKeyCommands.PlaylistsView);
            GenresView = KeyMapper.KeyCommandToString(AvailableKeyCommands.GenresView);
            YearsView = KeyMapper.KeyCommandToString(AvailableKeyCommands.YearsView);
            StatisticsView = KeyMapper.KeyCommandToString(AvailableKeyCommands.StatisticsView);
            SearchResults = KeyMapper.KeyCommandToString(AvailableKeyCommands.SearchResults);
            ToggleNavigationPaneWidth = KeyMapper.KeyCommandToString(AvailableKeyCommands.ToggleNavigationPaneWidth);
            ToggleGraphicPositionBar = KeyMapper.KeyCommandToString(AvailableKeyCommands.ToggleGraphicPositionBar);
            EditSubtracks = KeyMapper.KeyCommandToString(AvailableKeyCommands.EditSubtracks);
            AnalyseFiles = KeyMapper.KeyCommandToString(AvailableKeyCommands.AnalyseFiles);
            DownloadAlbumPictures = KeyMapper.KeyCommandToString(AvailableKeyCommands.DownloadAlbumPictures);
            DownloadArtistPictures = KeyMapper.KeyCommandToString(AvailableKeyCommands.DownloadArtistPictures);
            EqOptions = KeyMapper.KeyCommandToString(AvailableKeyCommands.EqOptions);
            ToggleEq = KeyMapper.KeyCommandToString(AvailableKeyCommands.ToggleEq);
            CalculateTrackGain = KeyMapper.KeyCommandToString(AvailableKeyCommands.CalculateTrackGain);
            CalculateAlbumGain = KeyMapper.KeyCommandToString(AvailableKeyCommands.CalculateAlbumGain);
            ExecuteDefaultScript = KeyMapper.KeyCommandToString(AvailableKeyCommands.ExecuteDefaultScript);
            EditArtist = KeyMapper.KeyCommandToString(AvailableKeyCommands.EditArtist);
            QuickTagEditor = KeyMapper.KeyCommandToString(AvailableKeyCommands.QuickTagEditor);
            MyComputerView = KeyMapper.KeyCommandToString(AvailableKeyCommands.MyComputerView);
            ChangePicture = KeyMapper.KeyCommandToString(AvailableKeyCommands.ChangePicture);
            DownloadPicture = KeyMapper.KeyCommandToString(AvailableKeyCommands.DownloadPicture);
            AddToLastPlaylist = KeyMapper.KeyCommandToString(AvailableKeyCommands.AddToLastPlaylist);
            // Cleared first so repeated calls do not append a second copy of every key name.
            _keys.Clear();
            // One entry is added per value Enum.GetValues returns for the WPF Key enum, in the
            // order it returns them.
            foreach (Key key in Enum.GetValues(typeof(Key)))
            {
                var result = key.ToString();
                // Key.None is offered as an empty string, so choosing the first entry reads as no
                // key rather than the word "None".
                if (result == "None")
                    result = string.Empty;
                // Digit keys keep their enum names here, such as "D1", which is the form
                // KeyCommandToString later turns into "1" for display.
                _keys.Add(result);
            }
            // Modifiers and _modifiers refer to the same collection, so clearing through the
            // property and adding through the field act on one list.
            Modifiers.Clear();
            // The empty entry means no modifier; the remaining strings use the same spellings that
            // the switch in MapCommandToKeys recognises, so a picked value maps back to
            // ModifierKeys.
            _modifiers.Add(string.Empty);
            _modifiers.Add("Shift");
            _modifiers.Add("Shift+Alt");
            _modifiers.Add("Alt");
            _modifiers.Add("Win");
            _modifiers.Add("Control+Shift");
            _modifiers.Add("Control+Alt");
            _modifiers.Add("Control");
        }
        /// <summary>
        /// Created on first access to Instance and kept for the rest of the run.
        /// </summary>
        private static KeyMapperVm _instance;
        /// <summary>
        /// The first read constructs the object and fills it by calling UpdateShortcuts; later
        /// reads return the same object without refreshing it.
        /// </summary>
        public static KeyMapperVm Instance { get { if (_instance == null) { _instance = new KeyMapperVm(); _instance.UpdateShortcuts(); } return _instance; } }
    }
    /// <summary>
    /// Stateless helpers that read HeliumGlobal.Instance.KeyToCommands directly on every call.
    /// </summary>
    public static class KeyMapper
    {
        /// <summary>
        /// Scans the global records in order and formats the first one whose Command matches; later
        /// records for the same command are ignored.
        /// </summary>
        public static string KeyCommandToString(AvailableKeyCommands command)
        {
            // A linear scan per call, so UpdateShortcuts walks the whole list once for each label
            // it sets.
            foreach (KeyToCommand keyToCommand in HeliumGlobal.Instance.KeyToCommands)
            {
                if (keyToCommand.Command == command)
                {
                    // Works on a local copy of the key name so the stored record is left unchanged
                    // while it is reworded for display.
                    string key = keyToCommand.Key;
                    // A bare "+" would read as a separator between modifier and key, so it is
                    // shown as "Plus".
                    if (key == "+")
                        key = "Plus";
                    // WPF names the top-row digit keys D0 to D9; the ten checks below strip the
                    // prefix so "D7" is shown as "7".
                    if (key == "D0")
                        key = "0";
                    if (key == "D1")
                        key = "1";
                    if (key == "D2")
                        key = "2";
                    if (key == "D3")
                        key = "3";
                    if (key == "D4")
                        key = "4";
                    if (key == "D5")
                        key = "5";
                    if (key == "D6")
                        key = "6";
                    if (key == "D7")
                        key = "7";
                    if (key == "D8")
                        key = "8";
                    if (key == "D9")
                        key = "9";
                    // The modifier is read as stored and reworded only for display.
                    var modifier = keyToCommand.Modifier;
                    // Replace rewrites every occurrence, so "Control+Alt" becomes "Ctrl+Alt" and
                    // "Control+Shift" becomes "Ctrl+Shift".
                    modifier = modifier.Replace("Control", "Ctrl");
                    // Joined with "+" only when a modifier is present; for example, key "D3" with
                    // modifier "Control+Shift" gives "Ctrl+Shift+3".
                    if (!string.IsNullOrEmpty(modifier))
                        return modifier + "+" + key;
                    // With no modifier only the key is returned, such as "F5".
                    return key;
                }
            }
            // No record for the command gives an empty label, which views show as an unassigned
            // shortcut.
            return string.Empty;
        }
        /// <summary>
        /// Adds one KeyBinding to the element for each global record whose command has a
        /// RelayCommand in the dictionary; records for other commands are skipped. The method only
        /// adds bindings, so calling it twice on the same element adds each binding again.
        /// </summary>
        public static void MapCommandToKeys(UIElement element, Dictionary<AvailableKeyCommands, Infrastructure.Commands.RelayCommand> commandDictionary)
        {
            foreach (KeyToCommand keyToCommand in HeliumGlobal.Instance.KeyToCommands)
            {
                // The dictionary decides which commands this element handles, so different
                // elements can share the global list but bind different subsets.
                if (commandDictionary.TryGetValue(keyToCommand.Command, out var relayCommand))
                {
                    
                    // Keys here must be Key enum names, unlike the display path, which rewords
                    // digits only for output.
                    string key = keyToCommand.Key; 
                    // A stored "+" is bound as Key.Add, the keypad plus key, while the display
                    // path labels the same record "Plus".
                    if (key == "+")
                        key = "Add";
                    // The parse result is not checked; when the name does not match, mykey keeps
                    // the default Key value, which is Key.None.
                    Enum.TryParse<Key>(key, out Key mykey);
                    // Exact string matches only; an empty string or any other spelling yields
                    // ModifierKeys.None. The combinations mirror the entries added to Modifiers.
                    ModifierKeys modifier = keyToCommand.Modifier switch
                    {
                        "Control" => ModifierKeys.Control,
                        "Shift" => ModifierKeys.Shift,
                        "Alt" => ModifierKeys.Alt,
                        "Win" => ModifierKeys.Windows,
                        "Control+Shift" => ModifierKeys.Control | ModifierKeys.Shift,
                        "Control+Alt" => ModifierKeys.Control | ModifierKeys.Alt,
                        "Shift+Alt" => ModifierKeys.Shift | ModifierKeys.Alt,
                        _ => ModifierKeys.None
                    };
                    // KeyGesture rejects some combinations, such as a plain letter key with no
                    // modifier, by throwing; the catch lets the loop continue with the remaining
                    // records.
                    try
                    {
                        // The binding goes into the element's own InputBindings, so the shortcut
                        // only fires while that element or one of its children has keyboard focus.
                        element.InputBindings.Add(new KeyBinding(relayCommand, new KeyGesture(mykey, modifier)));
                    }
                    catch (Exception ex)
                    {
                        // The warning shows the parsed key rather than the stored string, so a
                        // name that failed to parse appears as "None".
                        ServiceLocator.Instance.Log.Warning("Unable to map key: " + mykey.ToString() + " mod:" + modifier.ToString());
                    }
                }
            }
        }
    }
}
