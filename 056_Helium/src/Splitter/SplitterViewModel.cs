/*
 * Holds the rows that describe parts of one source audio file, each with a start and end offset
 * and its own tags, and lets the user edit them and turn the selected ones into split jobs. The
 * rows live in Tracks, or in the attached TrackListControl's tag list when one is set, and
 * ClearRows, AddRow, Rows and SelectedTrack choose between the two. CanSplit is recomputed from
 * the row selection, the active file, the destination folder and the same-folder flag, through
 * property setters and per-row PropertyChanged handlers. Playback goes through the shared BASS
 * player and the main-player helpers, and PlayerTimerStateAction reports whether the position
 * timer should run. CreateSplitFiles reads the current rows and format and rebuilds SplitList,
 * writing the tag cache files along the way.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Helium.Abstractions.Types;
using Helium.App.Classes.BassHelpers;
using Helium.App.Dialogs;
using Helium.App.Features.Properties;
using Helium.App.Features.Splitter;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models;
using Helium.App.Models.Classes;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.App.UserControls;
using Helium.Core.Utils;
using Helium.Core.Utils.Win.Convert;
using Helium.Models.Classes;
using Helium.Splitter.Models;
using ZalreLia;
using Application = System.Windows.Application;
using DataObject = System.Windows.DataObject;
using DragDropEffects = System.Windows.DragDropEffects;
using MessageBoxImage = System.Windows.MessageBoxImage;

namespace Helium.Splitter;

/// <summary>
/// Its ISplitTracksSource members fill the rows from a cue sheet, from a fixed part length, from an
/// equal number of parts, or with a single default row.
/// </summary>
public class SplitterViewModel : Telerik.Windows.Controls.ViewModelBase, ISplitTracksSource
{
    /// <summary>
    /// The shared player from the service locator: rewind, forward and the paused state are read
    /// from it directly.
    /// </summary>
    private readonly IBassPlayer _player;

    #region command action lists

    public RelayCommand RewindCommand { get; }
    public RelayCommand PlayCommand { get; }
    public RelayCommand PauseCommand { get; }
    public RelayCommand StopCommand { get; }
    public RelayCommand ForwardCommand { get; }
    public RelayCommand OpenFileCommand { get; }
    
    public RelayCommand ApplyToColumnCommand { get; }
    public RelayCommand ApplyDownCommand { get; }
    public RelayCommand SwitchWithArtistCommand { get; }
    public RelayCommand SwitchWithTitleCommand { get; }
    public RelayCommand SwitchWithAlbumCommand { get; }
    public RelayCommand SwitchWithRemixCommand { get; }
    public RelayCommand SwitchWithSubtitleCommand { get; }
    
    public RelayCommand ExtractRemixCommand { get; }
    public RelayCommand ExtractSubtitleCommand { get; }
    public RelayCommand ExtractRemixSubtitleCommand { get; }
    public RelayCommand ExtractArtistDashTitleCommand { get; }
    public RelayCommand ExtractArtistSlashTitleCommand { get; }
    public RelayCommand ExtractTitleDashArtistCommand { get; }
    public RelayCommand ExtractTitleSlashArtistCommand { get; }

    /// <summary>
    /// Names the column the context menu acts on; it must be one of the names GetField and SetField
    /// know, otherwise reads give an empty string and writes are ignored.
    /// </summary>
    public string ContextFieldName { get; set; }

    /// <summary>
    /// CloseMenuAction runs before the add-tracks window opens; PlayerTimerStateAction is given
    /// true when playback starts and false when it stops.
    /// </summary>
    public Action CloseMenuAction { get; set; }
    public Action<bool> PlayerTimerStateAction { get; set; }

    /// <summary>
    /// Starts from the global flag, and the setter writes back to it, so the choice is shared with
    /// everything else that reads HeliumGlobal.Instance.CapitalizerActive.
    /// </summary>
    private bool _useCapitalizer = HeliumGlobal.Instance.CapitalizerActive;
    public bool UseCapitalizer
    {
        get => _useCapitalizer;
        set
        {
            _useCapitalizer = value;
            HeliumGlobal.Instance.CapitalizerActive = _useCapitalizer;
            OnPropertyChanged(() => UseCapitalizer);
        }
    }

    #endregion


    #region properties

    private string _settingInfo;
    public string SettingInfo
    {
        get => _settingInfo;
        set
        {
            _settingInfo = value;
            OnPropertyChanged(() => SettingInfo);
        }
    }

    private bool _canSplit;

    public bool CanSplit
    {
        get => _canSplit;
        set
        {
            _canSplit = value;
            OnPropertyChanged(() => CanSplit);
        }
    }

    /// <summary>
    /// Both branches need at least one selected row and an active file; a destination path is
    /// needed only when output isn't written beside the source. The check reads Tracks, not the
    /// track list's tag rows.
    /// </summary>
    private void UpdateCanSplit()
    {
        var anySelected = Tracks.Any(t => t.IsSelected);

        if (OutputToSameFolder)
            CanSplit = anySelected && !string.IsNullOrEmpty(_activeFile);
        else
            CanSplit = anySelected && !string.IsNullOrEmpty(DestPath) && !string.IsNullOrEmpty(_activeFile);
    }

    /// <summary>
    /// New rows get the handler and removed rows lose it, so that ticking a row's IsSelected
    /// re-evaluates CanSplit.
    /// </summary>
    private void OnTracksCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.NewItems != null)
            foreach (SplitTrackItem item in e.NewItems)
                item.PropertyChanged += OnTrackPropertyChanged;

        if (e.OldItems != null)
            foreach (SplitTrackItem item in e.OldItems)
                item.PropertyChanged -= OnTrackPropertyChanged;

        UpdateCanSplit();
    }

    /// <summary>
    /// Only IsSelected changes affect CanSplit; edits to tag fields are ignored here.
    /// </summary>
    private void OnTrackPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(SplitTrackItem.IsSelected))
            UpdateCanSplit();
    }

    
    /// <summary>
    /// Setting it recomputes CanSplit; PropertiesCommand's can-execute check and ExecutePlay also
    /// read it.
    /// </summary>
    private string _activeFile;
    public string ActiveFile
    {
        get => _activeFile;
        set
        {
            _activeFile = value;
            OnPropertyChanged(() => ActiveFile);
            UpdateCanSplit();
        }
    }

    private ConversionComboItem _selectedConversionComboItem;

    public ConversionComboItem SelectedConversionComboItem
    {
        get => _selectedConversionComboItem;
        set
        {
            _selectedConversionComboItem = value;
            OnPropertyChanged(() => SelectedConversionComboItem);

            // The settings summary follows the chosen format, so it is refreshed whenever the
            // format changes (the split dialog sets none when its saved format is not in the list).
            var settings = ServiceLocator.Instance.EncoderSettings;
            SettingInfo = _selectedConversionComboItem == null ? string.Empty : settings.EncoderDisplayText(_selectedConversionComboItem.Mode);
        }
    }

    /// <summary>
    /// The desktop program's split dialog keeps its rows in its track list (the tag editor's rows); the Splitter
    /// program, which sets none, keeps them in Tracks.
    /// </summary>
    public TrackListControl TrackListControl { get; set; }

    /// <summary>
    /// These commands are set once in the constructor; OptionsCommand needs a selected format,
    /// since ExecuteOptions reads its Mode.
    /// </summary>
    public RelayCommand OptionsCommand { get; }
    public RelayCommand DownloadCommand { get; }
    public RelayCommand AddTracksCommand { get; }
    public RelayCommand PropertiesCommand { get; }

    private bool _removeSourceFile;
    public bool RemoveSourceFile
    {
        get => _removeSourceFile;
        set
        {
            _removeSourceFile = value;
            OnPropertyChanged(() => RemoveSourceFile);
        }
    }

    private bool _outputToSameFolder;
    public bool OutputToSameFolder
    {
        get => _outputToSameFolder;
        set
        {
            _outputToSameFolder = value;
            OnPropertyChanged(() => OutputToSameFolder);
            UpdateCanSplit();
        }
    }

    public bool AddToLibrary { get; set; }

    private string _destPath;
    public string DestPath
    {
        get => _destPath;
        set
        {
            _destPath = value;
            OnPropertyChanged(() => DestPath);
            UpdateCanSplit();
        }
    }

    /// <summary>
    /// The standalone row list; it is used for all row work when TrackListControl is null.
    /// </summary>
    public ObservableCollection<SplitTrackItem> Tracks { get; } = new ObservableCollection<SplitTrackItem>();

    /// <summary>
    /// -1 means no row; SelectedTrack turns any index outside Tracks into null. ContextRowIndex is
    /// the row under the context menu, which the apply commands read their value from.
    /// </summary>
    public int SelectedRowIndex { get; set; } = -1;

    public int ContextRowIndex { get; set; } = -1;

    /// <summary>
    /// Order matters: the constructor picks index 0, FLAC, as the initial format.
    /// </summary>
    public ObservableCollection<ConversionComboItem> ConversionItems = new ObservableCollection<ConversionComboItem>
    {
        new ConversionComboItem { DisplayName = "FLAC", Mode = ConversionModes.FLAC },
        new ConversionComboItem { DisplayName = "M4A", Mode = ConversionModes.M4A },
        new ConversionComboItem { DisplayName = "MP3", Mode = ConversionModes.MP3 },
        new ConversionComboItem { DisplayName = "MP4", Mode = ConversionModes.MP4 },
        new ConversionComboItem { DisplayName = "Ogg", Mode = ConversionModes.Ogg },
        new ConversionComboItem { DisplayName = "WavPack", Mode = ConversionModes.WavPack },
        new ConversionComboItem { DisplayName = "Wave", Mode = ConversionModes.Wave },
        new ConversionComboItem { DisplayName = "WMA", Mode = ConversionModes.WMA }
    };

    /// <summary>
    /// Cleared and refilled on each CreateSplitFiles call with one entry per selected row.
    /// </summary>
    public List<SplitCueItem> SplitList { get; } = new List<SplitCueItem>();

    /// <summary>
    /// The initial format is written to the backing field, bypassing the setter, so SettingInfo
    /// stays unset until the format changes or the options dialog closes.
    /// </summary>
    public SplitterViewModel()
    {
        _player = ServiceLocator.Instance.BassPlayer;
        _selectedConversionComboItem = ConversionItems[0];
        // track changes in selection to update pointer graphics and times
        Tracks.CollectionChanged += OnTracksCollectionChanged;

        #region command init

        OptionsCommand = new RelayCommand(ExecuteOptions);
        // Both selection commands share DoSelect; the command parameter decides the direction.
        SelectAllCommand = new RelayCommand(DoSelect);
        SelectNoneCommand = new RelayCommand(DoSelect);
        // Browsing is disabled while output goes to the source file's folder, because the
        // destination is then taken from ActiveFile.
        BrowseCommand = new RelayCommand(DoBrowse, () => !OutputToSameFolder);
        RewindCommand = new RelayCommand(ExecuteRewind);
        PlayCommand = new RelayCommand(ExecutePlay);
        PauseCommand = new RelayCommand(ExecutePause);
        StopCommand = new RelayCommand(ExecuteStop);
        ForwardCommand = new RelayCommand(ExecuteForward);
        DownloadCommand = new RelayCommand(ExecuteDownload);
        AddTracksCommand = new RelayCommand(ExecuteAddTracks);
        OpenFileCommand = new RelayCommand(ExecuteOpenFile);
        // The can-execute check mirrors the null guard inside ExecutePropertiesAsync.
        PropertiesCommand = new RelayCommand(async _ => await ExecutePropertiesAsync(), () => ActiveFile != null);
        ApplyToColumnCommand = new RelayCommand(ExecuteApplyToColumn);
        ApplyDownCommand = new RelayCommand(ExecuteApplyDown);
        // The field names passed here must match the keys in GetField and SetField.
        SwitchWithArtistCommand = new RelayCommand(_ => ExecuteSwitch("Artist"));
        SwitchWithTitleCommand = new RelayCommand(_ => ExecuteSwitch("Title"));
        SwitchWithAlbumCommand = new RelayCommand(_ => ExecuteSwitch("Album"));
        SwitchWithRemixCommand = new RelayCommand(_ => ExecuteSwitch("Remix"));
        SwitchWithSubtitleCommand = new RelayCommand(_ => ExecuteSwitch("Subtitle"));
        // Each lambda says which tag receives the text pulled out of the title's trailing
        // brackets.
        ExtractRemixCommand = new RelayCommand(_ => ExtractSingleField((t, v) => t.Remix = v));
        ExtractSubtitleCommand = new RelayCommand(_ => ExtractSingleField((t, v) => t.Subtitle = v));
        ExtractRemixSubtitleCommand = new RelayCommand(ExecuteExtractRemixSubtitle);
        // The bool is true when the text before the separator is the artist, as in "Artist -
        // Title".
        ExtractArtistDashTitleCommand = new RelayCommand(_ => ExtractArtistTitleSplit('-', true));
        ExtractArtistSlashTitleCommand = new RelayCommand(_ => ExtractArtistTitleSplit('/', true));
        ExtractTitleDashArtistCommand = new RelayCommand(_ => ExtractArtistTitleSplit('-', false));
        ExtractTitleSlashArtistCommand = new RelayCommand(_ => ExtractArtistTitleSplit('/', false));

        #endregion
    }
    
    private RelayCommand _browseCommand;
    public RelayCommand BrowseCommand
    {
        get => _browseCommand;
        private set => _browseCommand = value;
    }
    
    private RelayCommand _selectAllCommand;
    public RelayCommand SelectAllCommand
    {
        get => _selectAllCommand;
        private set => _selectAllCommand = value;
    }
    
    private RelayCommand _selectNoneCommand;
    public RelayCommand SelectNoneCommand
    {
        get => _selectNoneCommand;
        private set => _selectNoneCommand = value;
    }

    /// <summary>
    /// Only the exact string "true" selects; null or any other string clears every row, and a
    /// non-string parameter throws InvalidCastException on the cast.
    /// </summary>
    public void DoSelect(object parameter)
    {
        var select = (string)parameter == "true";
        foreach (var track in Tracks)
            track.IsSelected = select;
    }
    #endregion


    #region ISplitTracksSource

    /// <summary>
    /// The dialog's track list loads subtracks itself; in standalone mode only a message is shown
    /// and a completed task is returned.
    /// </summary>
    public Task AddTracksFromSubtracksAsync(string filename)
    {
        if (TrackListControl != null)
            return TrackListControl.ViewModel.LoadSubtracksAsync(filename);

        MessageBoxWindow.ShowMessage("Adding tracks from subtracks isn't supported in Helium Splitter yet.", string.Empty);
        return Task.CompletedTask;
    }

    /// <summary>
    /// The part length comes in as a time of day and is converted to seconds. A zero result returns
    /// before ClearRows, so the existing rows stay as they were.
    /// </summary>
    public void AddTracksWithSameLength(string filename, DateTime length)
    {
        var lengthAsSeconds = SplitTrackItem.TimeToDouble(length);
        if (lengthAsSeconds <= 0)
            return;

        ClearRows();

        // The source file is loaded for its duration, and its tags are copied into every new row
        // by CreateSplitItem.
        var af = AudioFileFactory.GetInstance(false);
        af.LoadFile(filename, false);
        var total = af.GetAudioProperties.Duration;

        var offset = 0.0;
        // Only whole parts of the requested length are counted here; the remainder, if any, becomes
        // one extra final track. A 250 s file cut into 60 s parts gives four full parts and a last
        // track of 250 - 240 = 10 s.
        var numberOfParts = Math.Truncate(total / lengthAsSeconds);
        // When the duration is an exact multiple, for example 240 s in 60 s parts, this is 0 and
        // no extra row is added.
        var lastInterval = total - lengthAsSeconds * numberOfParts;

        for (var i = 0; i < numberOfParts; i++)
        {
            AddRow(CreateSplitItem(offset, lengthAsSeconds, i, af));
            offset += lengthAsSeconds;
        }

        if (lastInterval > 0)
            AddRow(CreateSplitItem(offset, lastInterval, (int)numberOfParts, af));
    }

    /// <summary>
    /// Each part gets the whole-second share of the duration, and the last part takes whatever
    /// remains. For 250 s in 3 parts, intervals is 83, so the rows run 0–83, 83–166 and 166–250.
    /// With parts of zero or less the rows are cleared and none are added.
    /// </summary>
    public void AddTracksFromEqualParts(string filename, int parts)
    {
        ClearRows();

        var af = AudioFileFactory.GetInstance(false);
        af.LoadFile(filename, false);
        var total = af.GetAudioProperties.Duration;

        double intervals = Math.Truncate(total / (double)parts);
        var offset = 0.0;

        for (var i = 0; i < parts; i++)
        {
            AddRow(i == parts - 1
                ? CreateSplitItem(offset, total - offset, i, af)
                : CreateSplitItem(offset, intervals, i, af));

            offset += intervals;
        }
    }

    /// <summary>
    /// Adds a 0–20 s row with empty tags, always to Tracks and never to the dialog's track list,
    /// numbered after the existing rows.
    /// </summary>
    public void AddSoleTrack()
    {
        Tracks.Add(CreateSplitItem(0, 20, Tracks.Count));
    }

    /// <summary>
    /// In standalone mode Tracks is emptied first, so a cue sheet that fails to read leaves no rows
    /// after the error message.
    /// </summary>
    public void AddTracksFromCueFile(string filename, string sourceFile)
    {
        // The dialog's track list reads the sheet into its own rows.
        if (TrackListControl != null)
        {
            TrackListControl.ViewModel.AddTracksFromCueFile(filename, sourceFile);
            return;
        }

        Tracks.Clear();

        var cue = new CueFileReader();
        try
        {
            cue.ReadCueFile(filename, sourceFile);
        }
        catch (Exception ex)
        {
            MessageBoxWindow.ShowMessage("Unable to read CUE file: " + ex.Message, string.Empty);
            return;
        }

        
        // Artist and title come from the cue entries and the album from the sheet's main title,
        // while subtitle, remix, genre, comment and year come from the source file's own tags.
        var af = AudioFileFactory.GetInstance(false);
        af.LoadFile(sourceFile, false);

        var row = 0;
        foreach (var item in cue.Tracks)
        {
            // Each entry ends at its offset plus its track length, and row numbers start at 0 in
            // cue order.
            Tracks.Add(new SplitTrackItem
            {
                Row = row,
                IsSelected = true,
                Artist = Capitalize(item.Artist),
                Title = Capitalize(item.Title),
                Album = Capitalize(cue.MainTitle),
                Subtitle = Capitalize(af.Subtitle),
                Remix = Capitalize(af.Remix),
                Genre = af.Genre,
                Comment = af.Comment,
                Year = af.ReleaseDate.Year,
                StartOffset = item.Offset,
                EndOffset = item.Offset + item.TrackLength
            });
            row++;
        }
    }

    #endregion

    #region helpers
    /// <summary>
    /// Null or empty values, and any value while the capitalizer is off, are returned unchanged.
    /// </summary>
    public string Capitalize(string value)
    {
        if (!UseCapitalizer || string.IsNullOrEmpty(value))
            return value;

        return ServiceLocator.Instance.WordReplacerCapitalizer.Process(value, CapitalizationType.UserDefined);
    }

    /// <summary>
    /// Unknown names, Year included, read as an empty string. As a result, switching with an
    /// unknown context field clears the target field.
    /// </summary>
    private static string GetField(SplitTrackItem item, string field) => field switch
    {
        "Artist" => item.Artist,
        "Title" => item.Title,
        "Subtitle" => item.Subtitle,
        "Remix" => item.Remix,
        "Album" => item.Album,
        "Genre" => item.Genre,
        "Comment" => item.Comment,
        _ => string.Empty
    };

    /// <summary>
    /// Unknown names are ignored, so SetField never throws on a bad field name.
    /// </summary>
    private static void SetField(SplitTrackItem item, string field, string value)
    {
        switch (field)
        {
            case "Artist": item.Artist = value; break;
            case "Title": item.Title = value; break;
            case "Subtitle": item.Subtitle = value; break;
            case "Remix": item.Remix = value; break;
            case "Album": item.Album = value; break;
            case "Genre": item.Genre = value; break;
            case "Comment": item.Comment = value; break;
        }
    }

    #endregion

    #region apply / switch

    /// <summary>
    /// The value is copied to every row in Tracks, selected or not, including the source row
    /// itself.
    /// </summary>
    private void ExecuteApplyToColumn(object param)
    {
        if (ContextFieldName == null || ContextRowIndex < 0 || ContextRowIndex >= Tracks.Count) return;

        var value = GetField(Tracks[ContextRowIndex], ContextFieldName);
        foreach (var track in Tracks)
            SetField(track, ContextFieldName, value);
    }

    /// <summary>
    /// With more than one row selected, every selected row except the first selected in list order
    /// gets the value. Otherwise all rows below the context row get it. With context row 1 and rows
    /// 1, 3 and 4 selected, rows 3 and 4 change; with only row 1 selected, rows 2 to the end
    /// change.
    /// </summary>
    private void ExecuteApplyDown(object param)
    {
        if (ContextFieldName == null || ContextRowIndex < 0 || ContextRowIndex >= Tracks.Count) return;

        var value = GetField(Tracks[ContextRowIndex], ContextFieldName);
        var selected = Tracks.Where(t => t.IsSelected).ToList();

        if (selected.Count > 1)
        {
            foreach (var target in selected.Skip(1))
                SetField(target, ContextFieldName, value);
        }
        else
        {
            for (var i = ContextRowIndex + 1; i < Tracks.Count; i++)
                SetField(Tracks[i], ContextFieldName, value);
        }
    }

    /// <summary>
    /// Swaps the context column with the target column on each selected row; when both are the same
    /// field, the row is unchanged.
    /// </summary>
    private void ExecuteSwitch(string targetField)
    {
        if (ContextFieldName == null) return;

        foreach (var track in Tracks.Where(t => t.IsSelected))
        {
            var tmp = GetField(track, ContextFieldName);
            SetField(track, ContextFieldName, GetField(track, targetField));
            SetField(track, targetField, tmp);
        }
    }

    #endregion

    #region extraction


    /// <summary>
    /// Each pattern keeps everything before a trailing bracket group as the title; inner groups
    /// can't contain brackets of the same kind. "Song (Club Mix)" gives title "Song" and inner
    /// "Club Mix", and "Song (a) (b)" gives title "Song (a)" and inner "b".
    /// </summary>
    private static readonly System.Text.RegularExpressions.Regex SingleParenRegex =
        new(@"^(?<title>.*?)\s*\((?<inner>[^()]*)\)\s*$");
    private static readonly System.Text.RegularExpressions.Regex SingleBracketRegex =
        new(@"^(?<title>.*?)\s*\[(?<inner>[^\[\]]*)\]\s*$");
    /// <summary>
    /// Two trailing groups: "Song (Club Mix) (Live)" or "Song (Club Mix) [Live]" gives title
    /// "Song", with a = "Club Mix" and b = "Live".
    /// </summary>
    private static readonly System.Text.RegularExpressions.Regex DoubleParenRegex =
        new(@"^(?<title>.*?)\s*\((?<a>[^()]*)\)\s*\((?<b>[^()]*)\)\s*$");
    private static readonly System.Text.RegularExpressions.Regex ParenBracketRegex =
        new(@"^(?<title>.*?)\s*\((?<a>[^()]*)\)\s*\[(?<b>[^\[\]]*)\]\s*$");

    /// <summary>
    /// The parenthesis pattern is tried first and square brackets second; titles with no trailing
    /// group are left as they are. Regex.Match throws on a null title.
    /// </summary>
    private void ExtractSingleField(Action<SplitTrackItem, string> setField)
    {
        foreach (var track in Tracks.Where(t => t.IsSelected))
        {
            var match = SingleParenRegex.Match(track.Title);
            if (!match.Success)
                match = SingleBracketRegex.Match(track.Title);
            if (match.Success)
            {
                track.Title = match.Groups["title"].Value.Trim();
                setField(track, match.Groups["inner"].Value.Trim());
            }
        }
    }

    /// <summary>
    /// The first group goes to Remix and the second to Subtitle; titles that don't end in two
    /// groups are left unchanged.
    /// </summary>
    private void ExecuteExtractRemixSubtitle(object param)
    {
        foreach (var track in Tracks.Where(t => t.IsSelected))
        {
            var m = DoubleParenRegex.Match(track.Title);
            if (!m.Success)
                m = ParenBracketRegex.Match(track.Title);
            if (m.Success)
            {
                track.Title = m.Groups["title"].Value.Trim();
                track.Remix = m.Groups["a"].Value.Trim();
                track.Subtitle = m.Groups["b"].Value.Trim();
            }
        }
    }

    /// <summary>
    /// Splits at the first separator only: "Artist - Song - Edit" with '-' gives "Artist" and "Song
    /// - Edit". Rows whose title has no separator are skipped.
    /// </summary>
    private void ExtractArtistTitleSplit(char separator, bool artistFirst)
    {
        foreach (var track in Tracks.Where(t => t.IsSelected))
        {
            var idx = track.Title.IndexOf(separator);
            if (idx < 0) continue;

            var first = track.Title[..idx].Trim();
            var second = track.Title[(idx + 1)..].Trim();

            if (artistFirst)
            {
                track.Artist = first;
                track.Title = second;
            }
            else
            {
                track.Title = first;
                track.Artist = second;
            }
        }
    }

    #endregion

    #region creation

    /// <summary>
    /// Empties whichever row list is in use; AddRow must write to that same list afterwards.
    /// </summary>
    private void ClearRows()
    {
        if (TrackListControl != null)
            TrackListControl.ViewModel.ClearTagsFromMemory();
        else
            Tracks.Clear();
    }

    /// <summary>
    /// A part becomes a row of Tracks, or of the dialog's track list (a tag row numbered after the others, with the
    /// placeholder file name the tag editor's split rows carry).
    /// </summary>
    private void AddRow(SplitTrackItem item)
    {
        if (TrackListControl == null)
        {
            Tracks.Add(item);
            return;
        }

        var tags = TrackListControl.ViewModel.Tags;
        tags.Add(new TagItem
        {
            Row = tags.Count,
            CurrentTrack = tags.Count + 1,
            Filename = "1.mp3",
            IsSelected = item.IsSelected,
            Artist = item.Artist,
            Title = item.Title,
            Album = item.Album,
            Subtitle = item.Subtitle,
            Remix = item.Remix,
            Genre = item.Genre,
            Comment = item.Comment,
            ReleaseYear = item.Year,
            StartOffset = item.StartOffset,
            EndOffset = item.EndOffset
        });
    }

    /// <summary>
    /// The rows to split: Tracks, or the dialog's track list rows read as parts.
    /// </summary>
    private IEnumerable<SplitTrackItem> Rows =>
        TrackListControl == null ? Tracks : TrackListControl.ViewModel.Tags.Select(ToSplitTrackItem);

    /// <summary>
    /// Builds a new copy on each call, so changing the returned item never changes the tag row.
    /// </summary>
    private static SplitTrackItem ToSplitTrackItem(TagItem tag) => new()
    {
        Row = tag.Row,
        IsSelected = tag.IsSelected,
        Artist = tag.Artist,
        Title = tag.Title,
        Album = tag.Album,
        Subtitle = tag.Subtitle,
        Remix = tag.Remix,
        Genre = tag.Genre,
        Comment = tag.Comment,
        Year = tag.ReleaseYear,
        StartOffset = tag.StartOffset,
        EndOffset = tag.EndOffset
    };

    /// <summary>
    /// Without an audio file, all tags are empty and the year is 0; offsets pass through
    /// DoubleToDateTime.
    /// </summary>
    private static SplitTrackItem CreateSplitItem(double offset, double length, int row, IMAudioFile af = null) => new()
    {
        IsSelected = true,
        Row = row,
        Artist = af?.Artist ?? string.Empty,
        Title = af?.Title ?? string.Empty,
        Album = af?.Album ?? string.Empty,
        Subtitle = af?.Subtitle ?? string.Empty,
        Remix = af?.Remix ?? string.Empty,
        Genre = af?.Genre ?? string.Empty,
        Comment = af?.Comment ?? string.Empty,
        Year = af?.ReleaseDate.Year ?? 0,
        StartOffset = DoubleToDateTime(offset),
        EndOffset = DoubleToDateTime(offset + length)
    };

    /// <summary>
    /// The cast to long drops fractions before the conversion: 83.9 s becomes 83 s.
    /// </summary>
    private static DateTime DoubleToDateTime(double d) => CueFileReader.ConvertDurationToCueTime((long)d);

    #endregion

    #region player commands


    /// <summary>
    /// A trailing backslash is added so that CreateSplitFiles can join the folder and the file name
    /// by plain concatenation.
    /// </summary>
    private void DoBrowse(object parameter)
    {
        GeneralToolHelpers.SelectFolder(DestPath, folder =>
        {
            DestPath = FileSystemHelper.IncludeTrailingBackslash(folder);
        }, string.Empty);
    }

    /// <summary>
    /// The dialog opens for the selected format, and SettingInfo is refreshed after it closes,
    /// whatever the dialog result.
    /// </summary>
    private void ExecuteOptions(object parameter)
    {
        var options = new EncoderOptions();
        options.Populate(_selectedConversionComboItem.Mode, TalrofenHelpers.EncoderSettingsFile, false);
        options.ShowDialog();

        var settings = ServiceLocator.Instance.EncoderSettings;
        SettingInfo = settings.EncoderDisplayText(_selectedConversionComboItem.Mode);
    }

    /// <summary>
    /// Reads Rows, so in dialog mode it uses fresh copies of the track list's tag rows.
    /// </summary>
    public void CreateSplitFiles()
    {
        if (OutputToSameFolder)
        {
            // Writing the backing field sends no change notification and skips UpdateCanSplit; the
            // destination becomes the source file's folder.
            _destPath = Path.GetDirectoryName(_activeFile);
        }

        var conversionMode = SelectedConversionComboItem.Mode;
        SplitList.Clear();

        // The counter advances for every row, selected or not, so file numbers follow row
        // positions: with rows 1 and 3 selected, the files start "01" and "03".
        var track = 1;
        foreach (var selected in Rows)
        {
            if (selected.IsSelected)
            {
                var item = ServiceLocator.Instance.Resolve<SplitCueItem>();

                item.StartOffset = SplitTrackItem.TimeToDouble(selected.StartOffset);
                item.EndOffset = SplitTrackItem.TimeToDouble(selected.EndOffset);
                
                var title = $"{track:00} - {selected.Artist} - {selected.Title}";

                var path = FileSystemHelper.IncludeTrailingBackslash(_destPath);
                var name = FileSystemHelper.ReplaceIllegalChars(title);
                var extension = ConvertHelpers.FileExt(conversionMode);
                var filename = path + name + extension;
                // Names are trimmed to fit 255 characters in total: a 200-character folder and a
                // 5-character extension leave 50 characters for the name. If the folder and
                // extension alone reach 255, the slice throws ArgumentOutOfRangeException.
                if (filename.Length > 255)
                {
                    var pathsOnly = path;
                    var pathLength = path.Length;
                    var extensionLength = extension.Length;
                    var totalLength = pathLength + extensionLength;
                    var charsLeftForFilename = 255 - totalLength;
                    var shortName = name[..charsLeftForFilename];
                    filename = Path.Combine(pathsOnly, shortName + extension);
                }

                item.Filename = filename;
                item.SetTempFilename(conversionMode);

                // A fresh audio-file instance is used only to carry the row's tags into the ID3v2
                // and ID3v1 cache files whose paths the split item provides.
                var af = AudioFileFactory.GetInstance(false);
                af.SetArtist(selected.Artist);
                af.SetTitle(selected.Title);
                af.SetAlbum(selected.Album);
                af.SetSubtitle(selected.Subtitle);
                af.SetRemix(selected.Remix);
                af.SetGenre(selected.Genre);
                af.SetComment(selected.Comment);

                // A year of 0 or less means no year, and no release date is written.
                if (selected.Year > 0)
                {
                    af.SetReleaseDate(new ZalreLia.Abstractions.Structs.ImDate(selected.Year));
                }

                af.SaveId3V2CacheAsFile(item.Id3V2Filename, true);
                af.SaveId3V1CacheAsFile(item.Id3V1Filename, true);

                SplitList.Add(item);
            }

            track++;
        }
    }

    private void ExecuteRewind(object param)
    {
        _player.RewindSole();
    }

    /// <summary>
    /// Does nothing if the active file doesn't exist. A paused player resumes at its current
    /// position; otherwise playback starts at the selected row's start, counting hours, minutes and
    /// seconds only, so 01:02:03 gives 3723 s.
    /// </summary>
    private void ExecutePlay(object param)
    {
        if (!File.Exists(ActiveFile)) return;

        if (_player.IsPaused)
        {
            _player.ResumeFromPositionSole(_player.PositionAsDouble);
        }
        else
        {
            var startPositionInSeconds = 0;
            var selectedTrack = SelectedTrack;
            if (selectedTrack != null)
            {
                var startPosition = selectedTrack.StartOffset;
                startPositionInSeconds = startPosition.Hour * 3600 + startPosition.Minute * 60 + startPosition.Second;
            }

            GeneralAppHelpers.PlayFileInMainPlayer(ActiveFile, startPositionInSeconds);
        }

        PlayerTimerStateAction?.Invoke(true);
    }

    /// <summary>
    /// After the pause call, the timer keeps running only if the player doesn't report being
    /// paused.
    /// </summary>
    private void ExecutePause(object param)
    {
        GeneralAppHelpers.PauseFileInMainPlayer();
        var stateIsPaused = _player.IsPaused;

        PlayerTimerStateAction?.Invoke(!stateIsPaused);
    }

    private void ExecuteStop(object param)
    {
        GeneralAppHelpers.StopFileInMainPlayer();
        PlayerTimerStateAction?.Invoke(false);
    }

    private void ExecuteForward(object param)
    {
        _player.ForwardSole();
    }

    /// <summary>
    /// Choosing a file goes through the ActiveFile setter, which also recomputes CanSplit.
    /// </summary>
    private void ExecuteOpenFile(object param)
    {
        
        var dlg = new Microsoft.Win32.OpenFileDialog
        {
            Filter = "Audio Files (*.mp3;*.wav;*.flac)|*.mp3;*.wav;*.flac|All Files (*.*)|*.*"
        };

        if (dlg.ShowDialog() == true)
        {
            ActiveFile = dlg.FileName;
        }
    }

    /// <summary>
    /// The properties dialog is given a single track built from the active file's name.
    /// </summary>
    private async Task ExecutePropertiesAsync()
    {
        if (ActiveFile == null) return;

        var window = new FilePropertiesDialog();
        await window.InitializeToolAsync(new List<HeliumTrack> { new() { Filename = ActiveFile } });
        window.ShowDialog();    
    }

    private void ExecuteDownload(object param)
    {
        MessageBoxWindow.ShowMessage("Downloading tags isn't supported in Helium Splitter yet.", string.Empty);
    }

    /// <summary>
    /// The menu is closed first, and the window gets this view model. Results are processed only
    /// when the dialog returns true.
    /// </summary>
    private async void ExecuteAddTracks(object param)
    {
        CloseMenuAction?.Invoke();

        var window = new SplitFileAddTracksWindow
        {
            ActiveFile = ActiveFile,
            Vm = this
        };

        window.ShowDialog();
        if (window.DialogResult != true) return;

        await window.ProcessResultAsync();
    }
    
    #endregion
    
    /// <summary>
    /// An index outside the list, including the initial -1, yields null. In the dialog it is the track list's row
    /// worked on (the first selected, else the first).
    /// </summary>
    public SplitTrackItem SelectedTrack =>
        TrackListControl != null
            ? TrackListControl.ViewModel.ActiveTagItem is { } tag ? ToSplitTrackItem(tag) : null
            : SelectedRowIndex >= 0 && SelectedRowIndex < Tracks.Count
                ? Tracks[SelectedRowIndex]
                : null;

    /// <summary>
    /// Loads the active file again on every read and returns its duration as reported by the audio
    /// properties.
    /// </summary>
    public double GetLengthForActivefile
    {
        get
        {
            var af = AudioFileFactory.GetInstance(true);
            af.LoadFile(ActiveFile, false);
            return af.GetAudioProperties.Duration;
        }
    }
}
