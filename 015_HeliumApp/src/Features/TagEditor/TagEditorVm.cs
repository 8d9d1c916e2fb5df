/*
 * Holds the tag editor grid's rows, one TagItem per audio file, and the work done on them. Loading
 * runs SetSourceFileList, then optionally SetActiveAlbum, then LoadDataAsync: files are read on a
 * worker thread through FromAudioFile, and SetRows puts the rows into Tags. The grid's selection
 * events keep SelectedRows and SelectedCells as indexes into Tags. ActiveTagItem, ToolCell and
 * RowsToWorkOn turn those indexes into the rows that the tools and downloads act on, and most
 * tools that change rows call CreateUndoData first. Saving goes the other way: StorePicture sets a
 * newly chosen cover on every row, and SaveTags writes each row through ToAudioFile into tag cache
 * files for the library update.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text.Json;
using System.Windows.Input;
using Helium.Abstractions.Interfaces;
using Helium.Abstractions.Interfaces.Helpers;
using Helium.Abstractions.Interfaces.TagToFilename;
using Helium.Abstractions.Interfaces.WordReplacerCapitalizer;
using Helium.Abstractions.Models;
using Helium.App.Classes;
using Helium.App.Classes.BassHelpers;
using Helium.App.Dialogs;
using Helium.App.Features.TagEditor;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.FilenameToTag;
using BrateRix.Abstractions.Entities;
using ZalreLia;
using ZalreLia.Abstractions.Structs;
using ZalreLia.Abstractions.Types;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Helium.App.Features;

/// <summary>
/// The tag editor grid's data (TrackListControl.ViewModel): one <see cref="TagItem"/> a file, read from the
/// files of <see cref="FileList"/> (all at once, or one album at a time in grouped mode), edited in the grid and
/// its services, and written back to the files and the library by <see cref="SaveTags"/>.
/// </summary>
public class TagEditorVm : ViewModelBase, ITagEditor
{
    /// <summary>
    /// May be null. The constructor then wires no selection events, and EditedCell returns null.
    /// </summary>
    private readonly RadGridView _grid;
    private readonly ITagToString _tagToString;
    private readonly IPictureCache _pictureCache;
    private readonly IMusicKeyEngine _musicKeyEngine;
    private readonly IBassPlayer _bassPlayer;
    private readonly IWordReplacerCapitalizer _wordReplacerCapitalizer;
    private readonly IFilenameToTagSettingsService _filenameToTagSettingsService;
    /// <summary>
    /// Used in grouped mode: one file list per folder, in the same order as GroupedAlbums, so
    /// ActiveAlbumIndex indexes both lists.
    /// </summary>
    private readonly List<IMFileList> _albums = new();
    /// <summary>
    /// One source shared by the lyrics download, the BPM calculation and the key calculation. Each
    /// run reads its token from this field when it starts.
    /// </summary>
    private CancellationTokenSource _cancellationTokenSource = new();
    private ObservableCollection<TagItem> _tags = new();
    private bool _isBusy;
    private bool _albumPaneVisible;
    private bool _downloadPaneVisible;
    private string _selectedPicture;
    /// <summary>
    /// The picture file the editor loaded or got from the cache. StorePicture compares
    /// SelectedPicture with it to tell whether the user chose another picture.
    /// </summary>
    private string _loadedPicture;
    /// <summary>
    /// A JSON snapshot of the rows, made by CreateUndoData and passed to
    /// PluginService.AddPluginTracks. Each new snapshot replaces the last one.
    /// </summary>
    private string _undoData;

    public TagEditorVm(RadGridView grid, ITagToString tagToString, IPictureCache pictureCache, IMusicKeyEngine musicKeyEngine,
        IBassPlayer bassPlayer, IWordReplacerCapitalizer wordReplacerCapitalizer,
        IFilenameToTagSettingsService filenameToTagSettingsService)
    {
        _grid = grid;
        _tagToString = tagToString;
        _pictureCache = pictureCache;
        _musicKeyEngine = musicKeyEngine;
        _bassPlayer = bassPlayer;
        _wordReplacerCapitalizer = wordReplacerCapitalizer;
        _filenameToTagSettingsService = filenameToTagSettingsService;
        DownloadLyricsCommand = new RelayCommand(_ => DownloadLyricsAsync());
        // The command parameter is cast to string, so the binding must pass the script name as a
        // string.
        DownloadLyricsViaScriptCommand = new RelayCommand(async script =>
            await PluginService.DownloadLyricsUsingScript(RowsToWorkOn(), Tags, (string)script, ProgressAction));
        // Runs only when there is an active row. Nothing happens if the host has not set
        // ShowFilenameToTagAction.
        FilenameToTagCommand = new RelayCommand(_ =>
        {
            if (ActiveTagItem != null) ShowFilenameToTagAction?.Invoke(ActiveTagItem);
        });
        // Without a grid, SelectedRows and SelectedCells change only when outside code sets them.
        if (_grid == null) return;
        // The grid's selection as row indexes and cells, which the grid services and download windows read.
        _grid.SelectionChanged += (_, _) =>
            SelectedRows = _grid.SelectedItems.OfType<TagItem>().Select(x => Tags.IndexOf(x)).Where(x => x >= 0).ToList();
        // Cells whose item is not a TagItem are dropped. Row is -1 when the item is no longer in
        // Tags, and ToolCell then falls back to the active row's title.
        _grid.SelectedCellsChanged += (_, _) =>
            SelectedCells = _grid.SelectedCells.Where(x => x.Item is TagItem)
                .Select(x => new CellInfo { Column = x.Column?.UniqueName, Row = Tags.IndexOf((TagItem)x.Item) }).ToList();
    }

    #region Rows and selection

    /// <summary>
    /// SetRows replaces the whole collection, so bindings are told through this setter. Add and
    /// Clear on the same collection raise collection events instead.
    /// </summary>
    public ObservableCollection<TagItem> Tags
    {
        get => _tags;
        private set
        {
            _tags = value;
            OnPropertyChanged(nameof(Tags));
        }
    }

    /// <summary>
    /// Indexes (in Tags) of the selected rows, in selection order.
    /// </summary>
    public List<int> SelectedRows { get; set; } = new();

    /// <summary>
    /// Each entry is a column unique name and a row index into Tags. ToolCell reads only the first
    /// entry.
    /// </summary>
    public List<CellInfo> SelectedCells { get; set; } = new();

    /// <summary>
    /// The row the user works on: the first selected row, else the first row.
    /// </summary>
    public TagItem ActiveTagItem =>
        SelectedRows is { Count: > 0 } && SelectedRows[0] >= 0 && SelectedRows[0] < Tags.Count
            ? Tags[SelectedRows[0]]
            : Tags.FirstOrDefault();

    /// <summary>
    /// The files the editor was opened with.
    /// </summary>
    public IMFileList FileList { get; set; } = new();

    /// <summary>
    /// A null album counts as an empty string, so rows with null and "" albums count as one album.
    /// An empty grid gives zero distinct albums and so true. PropertyChanged for this property is
    /// raised only by SetRows.
    /// </summary>
    public bool IsOneAlbum => Tags.Select(x => x.Album ?? string.Empty).Distinct().Count() <= 1;

    /// <summary>
    /// The splitter splits only rows whose check box is set.
    /// </summary>
    public bool AnyItemsSelectedForSplitting => Tags.Any(x => x.IsSelected);

    /// <summary>
    /// Passed to every PluginService call in AddPluginTracks.
    /// </summary>
    public PluginMergeMode PluginMergeMode { get; set; }

    /// <summary>
    /// While this is true, CalculateBpm returns at once. CalculateBpm sets it and
    /// CancelBpmCalculation clears it.
    /// </summary>
    public bool IsCalculateBpmRunning { get; set; }

    #endregion

    #region State the views bind to

    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            _isBusy = value;
            OnPropertyChanged(nameof(IsBusy));
            // Every change of IsBusy is also passed to the host's busy animation.
            SetAnimationState?.Invoke(value);
        }
    }

    public bool AlbumPaneVisible
    {
        get => _albumPaneVisible;
        set
        {
            _albumPaneVisible = value;
            OnPropertyChanged(nameof(AlbumPaneVisible));
        }
    }

    public bool DownloadPaneVisible
    {
        get => _downloadPaneVisible;
        set
        {
            _downloadPaneVisible = value;
            OnPropertyChanged(nameof(DownloadPaneVisible));
        }
    }

    /// <summary>
    /// The album picture file the editor shows and stores (StorePicture).
    /// </summary>
    public string SelectedPicture
    {
        get => _selectedPicture;
        set
        {
            _selectedPicture = value;
            OnPropertyChanged(nameof(SelectedPicture));
        }
    }

    /// <summary>
    /// Grouped mode: the files split by folder, one album at a time in the grid.
    /// </summary>
    public bool GroupedMode { get; private set; }

    /// <summary>
    /// Folder names, the last path segment of each group key, in the same order as _albums.
    /// </summary>
    public ObservableCollection<string> GroupedAlbums { get; } = new();

    /// <summary>
    /// Set to 0 by SetSourceFileList in grouped mode. It changes otherwise only through
    /// SetActiveAlbum, which keeps it within _albums.
    /// </summary>
    public int ActiveAlbumIndex { get; private set; }

    #endregion

    #region Host callbacks

    /// <summary>
    /// Set by the hosting view. Calls made in this class go through ?.Invoke, so an unset callback
    /// is skipped there.
    /// </summary>
    public Action LsbDownloadAction { get; set; }
    public Action DownloadInfoAction { get; set; }
    public Action<bool> SetAnimationState { get; set; }
    public Action<bool> SetProgressStyleAction { get; set; }
    /// <summary>
    /// Reports (done, total). LoadDataAsync and SaveTags report i + 1, while the lyrics download
    /// reports i before each row, so it counts from 0.
    /// </summary>
    public Action<int, int> ProgressAction { get; set; }
    public Action ApplyChangesAction { get; set; }
    public Action SelectPreviousAlbumAction { get; set; }
    public Action SelectNextAlbumAction { get; set; }
    public Action<TagItem> ShowFilenameToTagAction { get; set; }

    /// <summary>
    /// The subtrack editor hands in the file whose subtracks the rows are.
    /// </summary>
    public Func<string> GetSubtrackSourceFile { get; set; }

    public ICommand DownloadLyricsCommand { get; }
    public ICommand DownloadLyricsViaScriptCommand { get; }
    public ICommand FilenameToTagCommand { get; }

    #endregion

    #region Loading

    /// <summary>
    /// The files to edit. With groupFiles the files are split by folder (one album each) and only the first
    /// album is loaded; SetActiveAlbum moves to another.
    /// </summary>
    public void SetSourceFileList(IMFileList files, bool groupFiles)
    {
        // FileList always keeps all files, even in grouped mode, where only one folder's files are
        // loaded.
        FileList = files;
        _albums.Clear();
        GroupedAlbums.Clear();
        // Example: C:\A\1.mp3, C:\A\2.mp3 and C:\B\3.mp3 give two groups, C:\A and C:\B, shown as
        // "A" and "B". A path with no directory name falls into the "" group.
        var groups = files.FileList.GroupBy(x => Path.GetDirectoryName(x.Filename) ?? string.Empty).ToList();
        // With a single folder, groupFiles has no effect, and ActiveFiles is FileList.
        GroupedMode = groupFiles && groups.Count > 1;
        // Outside grouped mode, ActiveAlbumIndex keeps its old value, but ActiveFiles does not
        // read it.
        if (!GroupedMode) return;
        foreach (var group in groups)
        {
            var album = new IMFileList();
            foreach (var file in group) album.AddItemFromExisting(file);
            _albums.Add(album);
            GroupedAlbums.Add(Path.GetFileName(group.Key));
        }
        ActiveAlbumIndex = 0;
    }

    /// <summary>
    /// Only moves the index. The rows stay as they are until LoadDataAsync runs again.
    /// </summary>
    public void SetActiveAlbum(int index)
    {
        if (!GroupedMode || index < 0 || index >= _albums.Count) return;
        ActiveAlbumIndex = index;
    }

    private IMFileList ActiveFiles => GroupedMode ? _albums[ActiveAlbumIndex] : FileList;

    public void LoadData()
    {
        // Blocks the caller until the load finishes, and reports no progress.
        LoadDataAsync(null).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Reads the tags of the active files into rows; progress is (files read, total).
    /// </summary>
    public async Task LoadDataAsync(Action<int, int> progress)
    {
        // The list is copied before the worker thread starts, so later changes to the file list do
        // not affect this load.
        var files = ActiveFiles.FileList.ToList();
        // The files are read off the calling thread, so progress is invoked on the worker thread.
        var rows = await Task.Run(() =>
        {
            var list = new List<TagItem>();
            // One audio file instance is loaded with each file in turn.
            var audioFile = AudioFileFactory.GetInstance();
            for (var i = 0; i < files.Count; i++)
            {
                // Called before each file is read. For three files the calls are (1,3), (2,3) and
                // (3,3).
                progress?.Invoke(i + 1, files.Count);
                audioFile.LoadFile(files[i].Filename);
                var item = FromAudioFile(audioFile, files[i].Filename, i);
                // Links the row to its library track. SetDefaultImage and SaveTags read this link.
                item.DatabaseId = files[i].DatabaseId;
                list.Add(item);
            }
            return list;
        });
        // Runs after the await, back on the caller's context, so Tags is replaced there.
        SetRows(rows);
        // The first front cover in row order. Rows whose Pictures is null are skipped.
        var picture = rows.SelectMany(x => x.Pictures ?? new List<ImPictureFrame>())
            .FirstOrDefault(x => x.PictureType == ImPictureTypes.CoverArtFront);
        // Both fields get the same file, so StorePicture sees no change until the user picks
        // another picture. Both are null when no row has a front cover.
        SelectedPicture = _loadedPicture = picture?.SaveToFile();
    }

    /// <summary>
    /// Rows for library tracks (tag download of tracks not opened in the editor).
    /// </summary>
    public void PopulateFromTracks(List<HeliumTrack> tracks)
    {
        var rows = new List<TagItem>();
        foreach (var track in tracks)
        {
            var item = CDRipperDownload.CdRipperDownloadHelpers.MapFromHeliumTrack(track);
            item.Filename = track.FullFilename;
            // Numbered here for the running count. SetRows numbers the rows again the same way.
            item.Row = rows.Count;
            rows.Add(item);
        }
        // FileList is rebuilt from the tracks, so it follows them rather than any files opened
        // before.
        FileList = tracks.ToIMFileList();
        SetRows(rows);
    }

    /// <summary>
    /// Rows handed in by another editor (filename to tag on the editor's rows).
    /// </summary>
    public void PopulateFromFilenames(List<TagItem> tags)
    {
        // The given row objects are used as they are and renumbered. FileList is not changed.
        SetRows(tags);
    }

    public async Task PopulateFromAudioFilesAsync(IMFileList files)
    {
        // Grouping is turned off, so the whole list is loaded at once.
        SetSourceFileList(files, false);
        await LoadDataAsync(ProgressAction);
    }

    /// <summary>
    /// Builds a new collection instead of clearing the old one, so the grid rebinds once through
    /// the Tags setter. Row is renumbered 0..n-1 to match the index. SelectedRows is emptied
    /// because its indexes refer to the old rows.
    /// </summary>
    private void SetRows(IEnumerable<TagItem> rows)
    {
        Tags = new ObservableCollection<TagItem>();
        foreach (var row in rows)
        {
            row.Row = Tags.Count;
            Tags.Add(row);
        }
        SelectedRows = new List<int>();
        // The only place where a change of IsOneAlbum is announced.
        OnPropertyChanged(nameof(IsOneAlbum));
    }

    /// <summary>
    /// One row from a file's tags.
    /// </summary>
    public static TagItem FromAudioFile(IMAudioFile af, string filename, int row)
    {
        // Rating is downsized here and upsized again in ToAudioFile. Bpm is parsed with the
        // invariant culture: "120.5" becomes 120.5, and empty or unparsable text becomes 0, which
        // ToAudioFile writes back as empty. TrackLength is 0 when the file has no audio
        // properties.
        var item = new TagItem
        {
            Row = row, Filename = filename, Artist = af.Artist, Title = af.Title, Album = af.Album,
            AlbumArtist = af.AlbumArtist, Subtitle = af.Subtitle, Remix = af.Remix, Genre = af.Genre,
            Label = af.Publisher, Composer = af.Composer, Lyricist = af.Lyricist, Lyrics = af.Lyrics, Isrc = af.ISRC,
            Copyright = af.Copyright, EncodedBy = af.EncodedBy, Studio = af.Studio, Media = af.Media,
            PartOfSeries = af.PartOfSeries, Grouping = af.ContentGroupDescription, Mood = af.Mood,
            Situation = af.Situation, Tempo = af.Tempo, Preference = af.Preference, InitialKey = af.InitialKey,
            BandOrch = af.BandOrchestra, Conductor = af.Conductor, OrgArtist = af.OriginalArtist,
            OrgTitle = af.OriginalTitle, OrgLyricist = af.OriginalLyricist, Language = af.Language,
            AlbumSubtitle = af.AlbumSubtitle, AlbumVersion = af.Albumversion, CatalogNumber = af.CatalogNumber,
            Produced = af.ProducedNotice, InvolvedPeoples = af.InvolvedPeoples, Mcl = af.MusicianCreditsList,
            TitleSortOrder = af.TitleSortOrder, ArtistSortOrder = af.ArtistSortOrder, AlbumSortOrder = af.AlbumSortOrder,
            AlbumArtistSortOrder = af.AlbumArtistSortOrder, MultipleArtistString = af.MultipleArtists,
            Custom1 = af.CustomTagField1, Custom2 = af.CustomTagField2, Custom3 = af.CustomTagField3,
            Custom4 = af.CustomTagField4, Custom5 = af.CustomTagField5, Custom6 = af.CustomTagField6,
            Custom7 = af.CustomTagField7, Custom8 = af.CustomTagField8, Custom9 = af.CustomTagField9,
            Custom10 = af.CustomTagField10, CurrentTrack = af.CurrentTrack, TotalTracks = af.TotalTracks,
            CurrentCd = af.CurrentCd, TotalCds = af.TotalCds, Rating = TalrofenHelpers.DownsizeRating(af.Rating),
            Popularity = af.Obscure, ReleaseType = af.ReleaseType, Quality = af.Quality,
            Bpm = float.TryParse(af.Bpm, NumberStyles.Float, CultureInfo.InvariantCulture, out var bpm) ? bpm : 0,
            TrackGain = af.TrackGain, AlbumGain = af.AlbumGain, Pictures = af.Pictures,
            Comment = af.Comment,
            TrackLength = TimeSpan.FromSeconds(af.GetAudioProperties?.Duration ?? 0),
            ReleaseYear = af.ReleaseDate.Year, RelDateMonth = af.ReleaseDate.Month, RelDateDay = af.ReleaseDate.Day,
            RecordingYear = af.RecordingDate.Year, RecDateMonth = af.RecordingDate.Month,
            RecDateDay = af.RecordingDate.Day, OrgYear = af.OriginalRecordingDate.Year,
            OrgDateMonth = af.OriginalRecordingDate.Month, OrgDateDay = af.OriginalRecordingDate.Day
        };
        // The row's artist list is built from Artist, its sort order and the stored
        // multiple-artist string.
        item.MultipleArtists.Populate(item.Artist ?? string.Empty, item.ArtistSortOrder ?? string.Empty, item.MultipleArtistString);
        return item;
    }

    #endregion

    #region Rows from other sources

    public void AddTrack(string filename)
    {
        var audioFile = AudioFileFactory.GetInstance();
        audioFile.LoadFile(filename);
        // Appends the row with the next index, without SetRows. Selection, FileList and IsOneAlbum
        // are not touched.
        Tags.Add(FromAudioFile(audioFile, filename, Tags.Count));
    }

    /// <summary>
    /// One empty row for the file being split (splitter with no CUE sheet or subtracks).
    /// </summary>
    public void AddSoleTrack()
    {
        // On an empty grid this gives Row 0 and track 1, and on a grid of two rows it gives Row 2
        // and track 3. IsSelected is set so that the splitter includes the row.
        Tags.Add(new TagItem { Row = Tags.Count, CurrentTrack = Tags.Count + 1, IsSelected = true, Filename = "1.mp3" });
    }

    /// <summary>
    /// CueService appends the sheet's tracks to Tags.
    /// </summary>
    public void AddTracksFromCueFile(string cueFile, string filename) => CueService.AddTracksFromCueFile(cueFile, filename, Tags);

    public void LoadSubtracks(string filename) => LoadSubtracksAsync(filename).GetAwaiter().GetResult();

    /// <summary>
    /// SubtrackService appends the file's subtracks to Tags.
    /// </summary>
    public Task LoadSubtracksAsync(string filename) => SubtrackService.AddTracksFromSubtracksAsync(filename, Tags);

    /// <summary>
    /// Downloaded tracks into the rows: with cdRipMode one row per track (of the grid, or of the download when the
    /// download page's grid is still empty), else merged into the rows
    /// by position (kept for undo first) or made the rows of an empty grid.
    /// </summary>
    public void AddPluginTracks<T>(List<T> trackList, bool cdRipMode)
    {
        // Items that are not PluginTrackInformation are dropped, so T can be any type.
        var tracks = trackList.OfType<PluginTrackInformation>().ToList();
        // The row count passed is the larger of the grid and the download. Example: 10 rows and 12
        // tracks give 12.
        if (cdRipMode)
            PluginService.AddPluginTracksFromCdRipper(tracks, Math.Max(Tags.Count, tracks.Count), Tags, PluginMergeMode);
        else if (Tags.Count == 0)
            PluginService.AddPluginTracksToEmptyGrid(tracks, Tags, PluginMergeMode);
        else
        {
            // Must run before the merge, because the service receives the snapshot through
            // _undoData.
            CreateUndoData();
            PluginService.AddPluginTracks(tracks, _undoData, Tags, PluginMergeMode);
        }
    }

    #endregion

    #region Editing

    /// <summary>
    /// Keeps the rows as they are now, so a download or batch change can be taken back.
    /// </summary>
    public void CreateUndoData()
    {
        // Serializes the whole row list with System.Text.Json, replacing any earlier snapshot, so
        // only one level of undo is kept.
        _undoData = JsonSerializer.Serialize(Tags.ToList());
    }

    public void UpdateReleaseTypeForActiveAlbum(byte releaseType)
    {
        // Sets the byte, cast to ReleaseTypes, on every row, not just the selected ones.
        foreach (var item in Tags) item.ReleaseType = (ReleaseTypes)releaseType;
    }

    /// <summary>
    /// Applies the active row's filename-to-tag template to its file name.
    /// </summary>
    public void RecalculateTagsFromActiveItem()
    {
        var item = ActiveTagItem;
        // The row needs both a template and a file name. Without either, it is left unchanged.
        if (item == null || string.IsNullOrEmpty(item.Template) || string.IsNullOrEmpty(item.Filename)) return;
        // Uses the parse mode from the filename-to-tag settings. Extract, by contrast, always uses
        // Normal.
        var engine = new StringToTag(_filenameToTagSettingsService, _wordReplacerCapitalizer,
            _filenameToTagSettingsService.Settings.ParseMode);
        // With UseFullPath the whole path is matched. Otherwise only the file name is matched, and
        // the last argument tells the engine so.
        var name = item.UseFullPath ? item.Filename : Path.GetFileName(item.Filename);
        var res = engine.GetResultSet(item.Template, name, !item.UseFullPath);
        // A template that does not match leaves the row unchanged.
        if (res is not { Match: true }) return;
        if (HeliumGlobal.Instance.CapitalizerActive) res.CapitalizeData(_wordReplacerCapitalizer);
        // Each non-empty string property of the result goes to the TagItem property of the same
        // name. String targets take the text. Int targets take it only if it parses, so "07"
        // becomes 7 and "7a" is skipped. Targets of other types, such as the float Bpm, are not
        // set.
        foreach (var prop in typeof(ResultSet).GetProperties().Where(p => p.PropertyType == typeof(string)))
        {
            var value = (string)prop.GetValue(res);
            if (string.IsNullOrEmpty(value)) continue;
            var target = typeof(TagItem).GetProperty(prop.Name);
            if (target?.PropertyType == typeof(string))
                target.SetValue(item, value);
            else if (target?.PropertyType == typeof(int) && int.TryParse(value, out var number))
                target.SetValue(item, number);
        }
        // The artist list is rebuilt from the new artist, with the artist also passed in as its
        // sort order.
        if (!string.IsNullOrEmpty(res.Artist)) item.MultipleArtists.Populate(res.Artist, res.Artist, string.Empty);
        // With auto sort order on, the four sort-order fields are rebuilt from the values just
        // set.
        TagEditorUtils.AdjustSortOrder(item, HeliumGlobal.Instance.AutoSetSortOrder);
    }

    public void CancelTask()
    {
        // Runs that already hold the old token see it cancelled. Runs started later get a fresh
        // token from the new source.
        _cancellationTokenSource.Cancel();
        _cancellationTokenSource = new CancellationTokenSource();
    }

    /// <summary>
    /// Returns a copy of the selection in selection order. With no selection, it returns every row:
    /// four rows give 0, 1, 2, 3.
    /// </summary>
    private List<int> RowsToWorkOn() => SelectedRows is { Count: > 0 } ? SelectedRows.ToList() : Enumerable.Range(0, Tags.Count).ToList();

    /// <summary>
    /// Lyrics of the chosen rows from the preferred lyrics plug-in (else the first); a row keeps its lyrics when
    /// none are found.
    /// </summary>
    private async void DownloadLyricsAsync()
    {
        var plugins = ServiceLocator.Instance.HeliumDownloadPluginEngine.AllLyricsPlugins;
        // Uses the plug-in marked as preferred for lyrics, else the first one found. With no
        // lyrics plug-in, nothing happens.
        var plugin = plugins.FirstOrDefault(x => x.PreferredForLyrics) ?? plugins.FirstOrDefault();
        if (plugin == null) return;
        var rows = RowsToWorkOn();
        var token = _cancellationTokenSource.Token;
        // Cancellation is checked between rows, so the row in progress still finishes.
        for (var i = 0; i < rows.Count && !token.IsCancellationRequested; i++)
        {
            ProgressAction?.Invoke(i, rows.Count);
            var row = Tags[rows[i]];
            // Row is a fresh variable each pass, so each callback writes to the row it was started
            // for.
            await plugin.DownloadLyrics(new PluginLyricsInput { Artist = row.Artist, Title = row.Title }, token, result =>
            {
                // The lyrics are set on the UI thread. A null or empty result leaves the row's
                // lyrics as they were.
                if (!string.IsNullOrEmpty(result?.Lyrics)) GeneralAppHelpers.InvokeOnUiThread(() => row.Lyrics = result.Lyrics);
            });
        }
    }

    #endregion

    #region Tools

    /// <summary>
    /// The editor's Apply, Switch, Extract and Calculate drop-downs: one item a tool of the grid's services.
    /// </summary>
    public void FillToolMenus(System.Windows.Controls.ItemsControl applyMenu, System.Windows.Controls.ItemsControl switchMenu,
        System.Windows.Controls.ItemsControl extractMenu, System.Windows.Controls.ItemsControl calculateMenu)
    {
        // Each menu item calls its action on Click.
        void Add(System.Windows.Controls.ItemsControl menu, string header, Action action)
        {
            var item = new RadMenuItem { Header = header };
            item.Click += (_, _) => action();
            menu.Items.Add(item);
        }

        Add(applyMenu, TranslationHelper.GetString("Apply"), ApplyToColumn);
        Add(applyMenu, TranslationHelper.GetString("ApplyDown"), ApplyDown);
        Add(applyMenu, "Replace", Replace);
        Add(applyMenu, TranslationHelper.GetString("AutoTrack"), AutoTrack);
        // One switch item for each of the five target columns. The header comes from the
        // translation key "SwitchWith" plus the column name.
        foreach (var target in new[] { "Artist", "Title", "Album", "Remix", "Subtitle" })
            Add(switchMenu, TranslationHelper.GetString("SwitchWith" + target), () => Switch(target));
        // One item for each ExtractModes value. The header is the mode's template with {{x}} shown
        // as <x>.
        foreach (var mode in Enum.GetValues<ExtractModes>())
            Add(extractMenu, ExtractModeHelper.GetTemplate(mode).Replace("{{", "<").Replace("}}", ">"), () => Extract(mode));
        Add(extractMenu, "Multiple artists", ExtractMultipleArtists);
        Add(calculateMenu, TranslationHelper.GetString("CalculateBpm"), CalculateBpm);
        Add(calculateMenu, TranslationHelper.GetString("CalcMusicKey"), CalculateMusicKey);
    }

    /// <summary>
    /// The column and row the tools work on: the first selected cell, else the active row's title.
    /// </summary>
    private (string Cell, int Row) ToolCell => SelectedCells is { Count: > 0 } && SelectedCells[0].Row >= 0
        ? (SelectedCells[0].Column, SelectedCells[0].Row)
        : ("Title", Math.Max(0, Tags.IndexOf(ActiveTagItem)));

    /// <summary>
    /// Searches the grid's visual tree for a cell in edit mode. Returns null without a grid, or
    /// when no cell is being edited.
    /// </summary>
    private GridViewCell EditedCell => _grid?.ChildrenOfType<GridViewCell>().FirstOrDefault(x => x.IsInEditMode);

    /// <summary>
    /// CreateUndoData is passed as a callback, so the service takes the snapshot itself.
    /// </summary>
    public void ApplyToColumn() => ApplyService.DoApplyToColumn(ToolCell.Cell, ToolCell.Row, Tags, EditedCell,
        HeliumGlobal.Instance.AutoSetSortOrder, CreateUndoData);

    /// <summary>
    /// Like Apply, but the service also gets the selected row indexes.
    /// </summary>
    public void ApplyDown() => ApplyService.DoApplyDown(ToolCell.Cell, ToolCell.Row, Tags, EditedCell,
        HeliumGlobal.Instance.AutoSetSortOrder, CreateUndoData, SelectedRows);

    public void Replace()
    {
        // An empty find string means nothing happens and no undo snapshot is taken.
        var (ok, find, with, isRegExp) = ReplaceWindow.ShowReplaceDialog();
        if (string.IsNullOrEmpty(find)) return;
        CreateUndoData();
        ReplaceService.ExecuteReplace(new ReplacePayload(ok, find, with, isRegExp), Tags, SelectedRows, ToolCell.Row, ToolCell.Cell);
    }

    public void AutoTrack()
    {
        // The service fills in this counter by ref. It is not read afterwards.
        var files = 0;
        CreateUndoData();
        AutoTrackService.ExecuteAutoTrack(Tags, ToolCell.Row, SelectedRows, ToolCell.Cell, ref files);
    }

    /// <summary>
    /// Swaps the tool cell's column with the target column in the chosen rows.
    /// </summary>
    public void Switch(string targetColumn)
    {
        // Returns without change when the tool cell is the target, is read-only, or is not a
        // string column. For example, TrackLength or CurrentTrack does nothing.
        var cell = ToolCell.Cell;
        if (cell == targetColumn || TagEditorUtils.IsReadonlyCell(cell) || !IsTextCell(cell)) return;
        CreateUndoData();
        foreach (var row in RowsToWorkOn().Select(i => Tags[i]))
        {
            // The values are swapped through reflection, by property name.
            var value = ObjectHelpers.GetPropValue(row, cell);
            row.SetPropValue(cell, ObjectHelpers.GetPropValue(row, targetColumn));
            row.SetPropValue(targetColumn, value);
            // When Artist is one of the two columns, the artist list is rebuilt from the new
            // Artist with no stored multiple-artist string.
            if (cell == "Artist" || targetColumn == "Artist")
                row.MultipleArtists.Populate(row.Artist ?? string.Empty, row.ArtistSortOrder ?? string.Empty, string.Empty);
        }
    }

    /// <summary>
    /// Splits the title of the chosen rows by the mode's template (ExtractService).
    /// </summary>
    public void Extract(ExtractModes mode)
    {
        // Always Normal parse mode, whatever the filename-to-tag settings say.
        var engine = new StringToTag(_filenameToTagSettingsService, _wordReplacerCapitalizer, ParseMode.Normal);
        CreateUndoData();
        foreach (var row in RowsToWorkOn().Select(i => Tags[i]))
        {
            var title = row.Title ?? string.Empty;
            // The mode's template is matched against the title only, and the title is treated as a
            // name, not a path.
            var res = engine.GetResultSet(ExtractModeHelper.GetTemplate(mode), title, true);
            // Each row gets a fresh artist list and the original title.
            ExtractService.GenericExtract(mode, row, res, new MultipleArtists(), engine, title);
        }
    }

    public void ExtractMultipleArtists()
    {
        CreateUndoData();
        // Uses the tool cell's column if it is a string column. Otherwise it uses Artist.
        ExtractService.ExecuteExtractMultipleArtists(RowsToWorkOn(), Tags, IsTextCell(ToolCell.Cell) ? ToolCell.Cell : "Artist",
            ServiceLocator.Instance.Resolve<IExtractArtistHelper>());
    }

    /// <summary>
    /// True only for a TagItem property with that exact name and of type string. A null name
    /// becomes "", which matches no property.
    /// </summary>
    private static bool IsTextCell(string cell) => typeof(TagItem).GetProperty(cell ?? string.Empty)?.PropertyType == typeof(string);

    public async void CalculateBpm()
    {
        // A second call while a run is going returns at once.
        if (IsCalculateBpmRunning) return;
        IsCalculateBpmRunning = true;
        // The rows are fixed into a list before the service runs, and the view model is passed to
        // the service along with them.
        await CalculateBpmService.ExecuteCalculateBpm(RowsToWorkOn().Select(i => Tags[i]).ToList(), ProgressAction, this,
            _cancellationTokenSource.Token);
    }

    /// <summary>
    /// Only clears the flag. The shared token is cancelled by CancelTask.
    /// </summary>
    public void CancelBpmCalculation() => IsCalculateBpmRunning = false;

    public async void CalculateMusicKey()
    {
        // The status callback is a no-op, so only ProgressAction reports progress.
        await CalcMusicKeyService.GetMusicKeyExecute(RowsToWorkOn().Select(i => Tags[i]).ToList(), ProgressAction, _ => { },
            _cancellationTokenSource.Token);
    }

    #endregion

    #region Saving

    /// <summary>
    /// Writes every row to its tag caches, then updates the library and its caches from them and queues the
    /// writes to the files (GeneralToolHelpers.UpdateTagsInDatabase); progress is (files done, total), then
    /// (-1, -1) for the library update.
    /// </summary>
    public async Task SaveTags(Action<int, int> progress)
    {
        // Only rows whose file exists are saved. For example, a row named "1.mp3" from
        // AddSoleTrack is skipped unless such a file exists in the current directory.
        var rows = Tags.Where(x => !string.IsNullOrEmpty(x.Filename) && File.Exists(x.Filename)).ToList();
        var fileList = new IMFileList();
        // All rows are mapped and their cache files written on a worker thread. The library update
        // follows afterwards.
        await Task.Run(() =>
        {
            for (var i = 0; i < rows.Count; i++)
            {
                progress?.Invoke(i + 1, rows.Count);
                var row = rows[i];
                // Each save gets a new Uid and is marked as changed. The item also supplies the
                // temporary file names that the caches are saved to.
                var fileItem = new IMFileItem
                {
                    Filename = row.Filename, DatabaseId = row.DatabaseId, IsChanged = true, Uid = Guid.NewGuid().ToString()
                };
                var audioFile = AudioFileFactory.GetInstance();
                audioFile.LoadFile(row.Filename);
                // The file's active tag is copied into the ID3v2 cache before the row is written
                // over it. ID3v1 is then copied from that cache, so it carries the row's values
                // too.
                audioFile.CopyActiveTagTypeToId3V2();
                ToAudioFile(row, audioFile);
                audioFile.SaveId3V2CacheAsFile(fileItem.TempFilename, true);
                audioFile.CopyToId3V1();
                audioFile.SaveId3V1CacheAsFile(fileItem.TempFilenameId3v1, true);
                // A Lyrics3 cache file is written only when the file already has a Lyrics3 tag.
                if (audioFile.Lyrics3Tag.Exists) audioFile.SaveLyrics3V2CacheAsFile(fileItem.TempFilenameLyrics32, true);
                fileList.AddItemFromExisting(fileItem);
            }
        });
        // (-1, -1) tells the caller that the file phase is over and the library update has begun.
        progress?.Invoke(-1, -1);
        await GeneralToolHelpers.UpdateTagsInDatabase(fileList, false);
    }

    /// <summary>
    /// A row's fields into a file's tag (cache mode).
    /// </summary>
    public static void ToAudioFile(TagItem row, IMAudioFile af)
    {
        af.SetArtist(row.Artist); af.SetTitle(row.Title); af.SetAlbum(row.Album); af.SetAlbumArtist(row.AlbumArtist);
        af.SetComment(row.Comment); af.SetSubtitle(row.Subtitle); af.SetRemix(row.Remix); af.SetGenre(row.Genre); af.SetPublisher(row.Label);
        af.SetComposer(row.Composer); af.SetLyricist(row.Lyricist); af.SetLyrics(row.Lyrics); af.SetISRC(row.Isrc);
        af.SetCopyright(row.Copyright); af.SetEncodedBy(row.EncodedBy); af.SetStudio(row.Studio); af.SetMedia(row.Media);
        af.SetPartOfSeries(row.PartOfSeries); af.SetContentGroupDescription(row.Grouping); af.SetMood(row.Mood);
        af.SetSituation(row.Situation); af.SetTempo(row.Tempo); af.SetPreference(row.Preference);
        af.SetInitialKey(row.InitialKey); af.SetBandOrchestra(row.BandOrch); af.SetConductor(row.Conductor);
        af.SetOriginalArtist(row.OrgArtist); af.SetOriginalTitle(row.OrgTitle); af.SetOriginalLyricist(row.OrgLyricist);
        af.SetLanguage(row.Language); af.SetAlbumSubtitle(row.AlbumSubtitle); af.SetAlbumversion(row.AlbumVersion);
        af.SetCatalogNumber(row.CatalogNumber); af.SetProducedNotice(row.Produced);
        af.SetInvolvedPeoples(row.InvolvedPeoples); af.SetMusicianCreditsList(row.Mcl);
        af.SetTitleSortOrder(row.TitleSortOrder); af.SetArtistSortOrder(row.ArtistSortOrder);
        af.SetAlbumSortOrder(row.AlbumSortOrder); af.SetAlbumArtistSortOrder(row.AlbumArtistSortOrder);
        // The stored multiple-artist string is written only when the row has multiple artists.
        // Otherwise it is cleared with an empty string.
        af.SetMultipleArtists(row.HasMultipleArtists ? row.MultipleArtists.GetContentStringForSave : string.Empty);
        af.SetCustomTagField1(row.Custom1); af.SetCustomTagField2(row.Custom2); af.SetCustomTagField3(row.Custom3);
        af.SetCustomTagField4(row.Custom4); af.SetCustomTagField5(row.Custom5); af.SetCustomTagField6(row.Custom6);
        af.SetCustomTagField7(row.Custom7); af.SetCustomTagField8(row.Custom8); af.SetCustomTagField9(row.Custom9);
        af.SetCustomTagField10(row.Custom10);
        // Current and total values go out as one pair, and the CD values do the same on the next
        // line.
        af.SetTrack(ImTrackNumber.Create(row.CurrentTrack, row.TotalTracks));
        af.SetCD(ImTrackNumber.Create(row.CurrentCd, row.TotalCds));
        // The reverse of DownsizeRating in FromAudioFile.
        af.SetRating(TalrofenHelpers.UpsizeRating(row.Rating));
        af.SetObscure(row.Popularity);
        af.SetReleaseType(row.ReleaseType);
        af.SetQuality(row.Quality);
        // Zero or a negative value is written as empty. 128.5 is written as "128.5" in any locale.
        af.SetBpm(row.Bpm > 0 ? row.Bpm.ToString(CultureInfo.InvariantCulture) : string.Empty);
        // Each date is built from its year, with month and day set on top.
        af.SetReleaseDate(new ImDate(row.ReleaseYear) { Month = row.RelDateMonth, Day = row.RelDateDay });
        af.SetRecordingDate(new ImDate(row.RecordingYear) { Month = row.RecDateMonth, Day = row.RecDateDay });
        af.SetOriginalRecordingDate(new ImDate(row.OrgYear) { Month = row.OrgDateMonth, Day = row.OrgDateDay });
        // A row whose Pictures is null leaves the pictures already in the cache as they are.
        if (row.Pictures != null) af.SetPictures(row.Pictures);
    }

    /// <summary>
    /// A picture chosen in the editor (not the one it loaded) as the front cover of every row; run before
    /// SaveTags, which writes it with the tags.
    /// </summary>
    public Task StorePicture()
    {
        // Skipped when no picture is chosen, when it is the loaded picture, or when its file is
        // missing.
        if (string.IsNullOrEmpty(SelectedPicture) || SelectedPicture == _loadedPicture || !File.Exists(SelectedPicture))
            return Task.CompletedTask;
        // Works synchronously and returns a completed task.
        InternalUpdateAlbumPictureFromFile(SelectedPicture);
        return Task.CompletedTask;
    }

    public void InternalUpdateAlbumPictureFromFile(string file)
    {
        if (string.IsNullOrEmpty(file) || !File.Exists(file)) return;
        // Only SelectedPicture changes, not _loadedPicture, so a later StorePicture applies the
        // same file again.
        SelectedPicture = file;
        foreach (var row in Tags)
        {
            row.Pictures ??= new List<ImPictureFrame>();
            // An existing front cover frame is reused, so each row keeps a single front cover.
            // Pictures of other types are not touched.
            var front = row.Pictures.FirstOrDefault(x => x.PictureType == ImPictureTypes.CoverArtFront);
            if (front == null)
            {
                front = new ImPictureFrame();
                row.Pictures.Add(front);
            }
            // The row's album name is passed in with the picture.
            front.LoadFromFile(file, ImPictureTypes.CoverArtFront, row.Album ?? string.Empty);
            row.PicturesChanges();
        }
    }

    /// <summary>
    /// The album's picture from the picture cache when the first row is a library track; else none.
    /// </summary>
    public void SetDefaultImage()
    {
        // Only the first row decides. A DatabaseId above 0 marks a library track.
        var first = Tags.FirstOrDefault();
        var track = first != null && first.DatabaseId > 0 ? ServiceLocator.Instance.TracksCache.GetById(first.DatabaseId) : null;
        // Both fields get the same cache file, so StorePicture sees no change until the user picks
        // another picture.
        SelectedPicture = _loadedPicture = track != null ? _pictureCache.GetAlbumPictureCacheFilename(track.AlbumId) : null;
    }

    /// <summary>
    /// The library albums the last save touched.
    /// </summary>
    public List<int> AffectedAlbums() => ServiceLocator.Instance.TrackViewBusiness.AffectedAlbumIds?.ToList() ?? new List<int>();

    public IMFileList GetSelectedFileList()
    {
        var list = new IMFileList();
        // The items carry only the file name and library id of the chosen rows, or of all rows
        // when none are selected.
        foreach (var row in RowsToWorkOn().Select(i => Tags[i]))
            list.AddItemFromExisting(new IMFileItem { Filename = row.Filename, DatabaseId = row.DatabaseId });
        return list;
    }

    public void ClearTagsFromMemory()
    {
        // Pictures are dropped from each row before the collection is cleared.
        foreach (var row in Tags) row.Pictures = null;
        Tags.Clear();
    }

    public void CleanupMemory()
    {
        // Clears the undo snapshot, the per-folder lists and the selection. Tags, FileList and
        // GroupedAlbums are left as they are.
        _undoData = null;
        _albums.Clear();
        SelectedRows = new List<int>();
        SelectedCells = new List<CellInfo>();
    }

    #endregion
}
