/*
 * Backs a screen for assigning album pictures. Each album is wrapped in an AlbumDownloadContainer,
 * the full set is held in Albums, and a filtered copy is held in DisplayAlbums. Commands select
 * albums, collect candidate pictures from folders, embedded tags or drag-and-drop, and then save,
 * write to tags or remove them. AssignSelectedAlbumsAsync must finish before UpdateAlbums is
 * called with NodeType.SelectedAlbums, because that branch copies the list it prepared. Changing
 * the filter or SelectedOnly rebuilds DisplayAlbums, which refreshes the status bar. The selection
 * and save commands walk all of Albums, while the load, tag, drop and remove commands act on the
 * selected items of DisplayAlbums.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.Models;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;
using ZalreLia;
using Telerik.Windows.Controls;

namespace Helium.App.Features.NewAlbumPictureManager;

public class NewAlbumPictureManagerViewModel : ViewModelBase
{

    /// <summary>
    /// Only wires the commands; Albums and DisplayAlbums remain null until UpdateAlbums has run.
    /// </summary>
    public NewAlbumPictureManagerViewModel()
    {
        // Commands
        SelectAllCommand = new RelayCommand(SelectAllExecute);
        SelectNoneCommand = new RelayCommand(SelectNoneExecute);
        SelectAllWithoutPicturesCommand = new RelayCommand(SelectAllWithoutPicturesExecute);
        SaveChangesCommand = new RelayCommand(SaveChangesExecute);
        CheckedCommand = new RelayCommand(CheckedExecute);
        LoadFromFoldersCommand = new RelayCommand(LoadFromFoldersExecute);
        LoadFromTagsCommand = new RelayCommand(LoadFromTagsExecute);
        SaveToTagsCommand = new RelayCommand(SaveToTagsExecute);
        DropPictureCommand = new RelayCommand(DropPictureExecute);
        RemoveSelectedCommand = new RelayCommand(RemoveSelectedExecute);
    }

    #region Properties

    // Commands
    public RelayCommand SelectAllCommand { get; }
    public RelayCommand SelectNoneCommand { get; }
    public RelayCommand SelectAllWithoutPicturesCommand { get; }
    public RelayCommand SaveChangesCommand { get; }
    public RelayCommand CheckedCommand { get; }
    public RelayCommand LoadFromFoldersCommand { get; }
    public RelayCommand LoadFromTagsCommand { get; }
    public RelayCommand SaveToTagsCommand { get; }
    public RelayCommand DropPictureCommand { get; }
    public RelayCommand RemoveSelectedCommand { get; }


    // Other
    private bool _selectedOnly = false;
    /// <summary>
    /// The setter re-filters at once, so toggling it rebuilds DisplayAlbums and, through that
    /// setter, the status bar text.
    /// </summary>
    public bool SelectedOnly
    {
        get => _selectedOnly;
        set
        {
            _selectedOnly = value;
            OnPropertyChanged(() => SelectedOnly);
            UpdateDisplayAlbums();
        }
    }

    /// <summary>
    /// Filled by AssignSelectedAlbumsAsync and copied into a new ObservableCollection by
    /// UpdateAlbums for the selected-albums node; the collections differ but share the same
    /// container objects.
    /// </summary>
    private List<AlbumDownloadContainer> SelectedAlbums { get; set; } = [];

    /// <summary>
    /// Starts true, so the busy state shows until something clears it; within this class only
    /// SaveChangesExecute sets it back to false.
    /// </summary>
    private bool _isBusy = true;

    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            _isBusy = value;
            OnPropertyChanged(nameof(IsBusy));
        }
    }

    private string _progressText = string.Empty;

    public string ProgressText
    {
        get => _progressText;
        set
        {
            _progressText = value;
            OnPropertyChanged(nameof(ProgressText));
        }
    }

    private bool _isDownloading = false;

    public bool IsDownloading
    {
        get => _isDownloading;
        set
        {
            _isDownloading = value;
            OnPropertyChanged(nameof(IsDownloading));
        }
    }

    /// <summary>
    /// The setter rebuilds DisplayAlbums just as SelectedOnly does.
    /// </summary>
    private PictureFilters _pictureFilter;

    public PictureFilters PictureFilter
    {
        get => _pictureFilter;
        set
        {
            _pictureFilter = value;
            OnPropertyChanged(() => PictureFilter);
            UpdateDisplayAlbums();
        }
    }

    private ObservableCollection<AlbumDownloadContainer>? _albums;

    public ObservableCollection<AlbumDownloadContainer>? Albums
    {
        get
        {
            return _albums;
        }
        set
        {
            _albums = value;
            OnPropertyChanged(() => Albums);
        }
    }

    private ObservableCollection<AlbumDownloadContainer>? _displayAlbums;

    /// <summary>
    /// Every assignment recounts the status bar, so any re-filter also keeps the displayed and
    /// selected counts in step.
    /// </summary>
    public ObservableCollection<AlbumDownloadContainer>? DisplayAlbums
    {
        get => _displayAlbums;
        set
        {
            _displayAlbums = value;
            OnPropertyChanged(() => DisplayAlbums);
            UpdateStatusbarText();
        }
    }

    private string? _statusbarText;
    public string? StatusbarText
    {
        get => _statusbarText;
        set
        {
            _statusbarText = value;
            OnPropertyChanged(() => StatusbarText);
        }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Clears the previous list first, so null or empty input leaves SelectedAlbums empty rather
    /// than stale. Discogs release ids are fetched once in bulk and looked up per album. A
    /// container whose InitialInit throws is logged and skipped, so the list can end up shorter
    /// than the input.
    /// </summary>
    public async Task AssignSelectedAlbumsAsync(IEnumerable<HeliumAlbum> albums)
    {
        SelectedAlbums.Clear();

        if (albums == null)
        {
            return;
        }

        // Materializes the sequence only when it is not already a read-only list, so Count and the
        // loop do not enumerate a lazy source twice.
        var albumList = albums as IReadOnlyList<HeliumAlbum> ?? albums.ToList();
        if (albumList.Count == 0)
        {
            return;
        }

        var releaseIds = await GeneralAppHelpers.GetDiscogsReleaseIdsBulkAsync();

        foreach (var album in albumList)
        {
            // An album with no stored release id leaves discogsReleaseId null, which is stored as
            // an empty string.
            releaseIds.TryGetValue(album.AlbumId, out var discogsReleaseId);
            AlbumDownloadContainer adc = new()
            {
                Album = album,
                DiscogsReleaseId = discogsReleaseId ?? string.Empty,
                ShowMissingOriginal = !File.Exists(album.AlbumPicturePath),
                ActivePictureFile = album.AlbumPicturePath
            };

            try
            {
                adc.InitialInit();
                SelectedAlbums.Add(adc);
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.Log.Warning("Error: AssignSelectedAlbums: " + ex.Message);
                continue;
            }
        }
    }



    /// <summary>
    /// For NodeType.SelectedAlbums the albums argument is ignored and the prepared SelectedAlbums
    /// are shown instead. Other nodes get fresh containers without a Discogs id, and an exception
    /// from InitialInit propagates to the caller with Albums left unchanged.
    /// </summary>
    public void UpdateAlbums(List<HeliumAlbum> albums, NodeType nodeType)
    {
        if (nodeType == NodeType.SelectedAlbums)
        {
            Albums = new(SelectedAlbums);
            UpdateDisplayAlbums();
            return;
        }

        List<AlbumDownloadContainer> list = [];
        foreach (var album in albums)
        {
            AlbumDownloadContainer adc = new()
            {
                Album = album,
                ShowMissingOriginal = !File.Exists(album.AlbumPicturePath),
                ActivePictureFile = album.AlbumPicturePath
            };
            adc.InitialInit();

            list.Add(adc);
        }
        Albums = new(list);
        UpdateDisplayAlbums();
    }

    public void UpdateStatusbarText()
    {
        // Counts selection only among displayed items; with 12 displayed and 3 of them selected,
        // the translated format receives 12 and 3 as its two arguments.
        int selectedCount = _displayAlbums.Where(x => x.IsSelected).Count();
        StatusbarText = string.Format(TranslationHelper.GetString("DlAlbumsStatusBar"), _displayAlbums.Count, selectedCount);
    }

    /// <summary>
    /// Combines the picture filter with SelectedOnly into six cases. NoPictures keeps albums whose
    /// picture path is null or empty, and any other non-None filter keeps the rest. Only the path
    /// string is tested, not whether the file exists, so an album pointing at a missing file counts
    /// as having a picture. Each call assigns a new collection, which also recounts the status bar.
    /// </summary>
    public void UpdateDisplayAlbums()
    {

        if (Albums == null)
        {
            return;
        }

        if (_pictureFilter == PictureFilters.None)
        {
            if (_selectedOnly)
            {
                DisplayAlbums = Albums.Where(x => x.IsSelected).ToObservableCollection();
            }
            else
            {
                DisplayAlbums = Albums.ToObservableCollection();
            }
        }
        else if (_pictureFilter == PictureFilters.NoPictures)
        {
            if (_selectedOnly)
            {
                DisplayAlbums = Albums.Where(x => string.IsNullOrEmpty(x.Album.AlbumPicturePath) && x.IsSelected).ToObservableCollection();
            }
            else
            {
                DisplayAlbums = Albums.Where(x => string.IsNullOrEmpty(x.Album.AlbumPicturePath)).ToObservableCollection();
            }

        }
        else
        {
            if (_selectedOnly)
            {
                DisplayAlbums = Albums.Where(x => !string.IsNullOrEmpty(x.Album.AlbumPicturePath) && x.IsSelected).ToObservableCollection();
            }
            else
            {
                DisplayAlbums = Albums.Where(x => !string.IsNullOrEmpty(x.Album.AlbumPicturePath)).ToObservableCollection();
            }
        }
    }

    /// <summary>
    /// Only containers left in Downloading go back to Pending; every other state is kept.
    /// </summary>
    public void ResetDownloadState()
    {
        if (_albums == null)
        {
            return;
        }

        foreach (AlbumDownloadContainer album in _albums)
        {
            if (album.DownloadState == PictureDownloadStates.Downloading)
            {
                album.DownloadState = PictureDownloadStates.Pending;
            }
        }
    }
    #endregion

    #region Commands

    /// <summary>
    /// Selects every album, including ones hidden by the current filter. DisplayAlbums is not
    /// rebuilt, so with SelectedOnly on, newly selected hidden albums appear only after the next
    /// re-filter.
    /// </summary>
    private void SelectAllExecute(object param)
    {
        if (_albums == null)
        {
            return;
        }

        foreach (AlbumDownloadContainer album in _albums)
        {
            album.IsSelected = true;
        }

        UpdateStatusbarText();
    }

    private void SelectNoneExecute(object param)
    {
        if (_albums == null)
        {
            return;
        }

        foreach (AlbumDownloadContainer album in _albums)
        {
            album.IsSelected = false;
        }

        UpdateStatusbarText();
    }

    /// <summary>
    /// Assigns rather than adds: albums that have a picture path are deselected. Containers with a
    /// null Album keep their previous selection.
    /// </summary>
    private void SelectAllWithoutPicturesExecute(object param)
    {
        if (_albums == null)
        {
            return;
        }

        foreach (AlbumDownloadContainer album in _albums)
        {
            if (album.Album != null)
            {
                album.IsSelected = string.IsNullOrEmpty(album.Album.AlbumPicturePath);
            }
        }

        UpdateStatusbarText();
    }

    /// <summary>
    /// async void lets the command await the background save; IsBusy brackets the work. Unchanged
    /// containers are skipped. The picture to store comes either from ActivePictureFile or from the
    /// chosen search result, and the re-filter runs after the await returns.
    /// </summary>
    private async void SaveChangesExecute(object param)
    {

        ProgressText = TranslationHelper.GetString("Saving");
        IsBusy = true;


        await Task.Run(() =>
        {
            if (_albums != null)
            {
                foreach (AlbumDownloadContainer album in _albums)
                {
                    if (album == null || !album.IsChanged)
                    {
                        continue;
                    }

                    //No results -> existing picture
                    if (!album.HasNoResults && !album.HasResults)
                    {
                        var imgFile = PluginHelper.DownloadImageIfNeeded(album.ActivePictureFile);

                        SelectPictureFileHelper.UpdateAlbumPicture(album.Album, imgFile, null, null);
                        album.IsChanged = false;
                        album.DownloadState = PictureDownloadStates.Pending;
                    }
                    else
                    {
                        // A SelectedIndex at or past Results.Count skips the album entirely,
                        // leaving it marked as changed.
                        if (album.SelectedIndex < album.Results.Count)
                        {
                            var imgFile = PluginHelper.DownloadImageIfNeeded(album.Results[album.SelectedIndex]);
                            SelectPictureFileHelper.UpdateAlbumPicture(album.Album, imgFile, null, null);
                            album.IsChanged = false;
                            album.DownloadState = PictureDownloadStates.Pending;

                            // Once UpdateAlbumPicture has been given the chosen result, that
                            // result file is deleted; a failed delete is only logged and the save
                            // still counts.
                            try
                            {
                                if (File.Exists(album.Results[album.SelectedIndex]))
                                    File.Delete(album.Results[album.SelectedIndex]);
                            }
                            catch (Exception ex)
                            {
                                ServiceLocator.Instance.Log.Warning("Could not update album picture (SaveChangesExecute)\nMessage:" + ex.Message + "\nStack:" + ex.StackTrace);
                            }
                        }
                    }
                }
            }
        });

        UpdateDisplayAlbums();
        IsBusy = false;
    }

    /// <summary>
    /// Recounts only; DisplayAlbums is not rebuilt, so with SelectedOnly on, an unchecked album
    /// stays listed until the next re-filter.
    /// </summary>
    private void CheckedExecute(object param)
    {
        UpdateStatusbarText();
    }


    /// <summary>
    /// The folder dialog reports its choice through the callback, and an empty result ends the
    /// command. All .jpg, .jpeg and .png files under the chosen root, in every subfolder, become
    /// candidates. Each selected displayed album is then matched by the name "Artist - Album", with
    /// characters invalid in file names replaced by '_'. For example, "AC/DC - Back" becomes "AC_DC
    /// - Back", and the first file whose name without extension equals that, ignoring case, is
    /// used.
    /// </summary>
    private void LoadFromFoldersExecute(object param)
    {
        string pictureFolder = string.Empty;
        GeneralToolHelpers.SelectFolder(HeliumGlobal.Instance.AlbumImageFolder, (string folder) =>
        {
            pictureFolder = folder;
        },
        "Select pictures root folder");

        if (string.IsNullOrEmpty(pictureFolder))
        {
            return;
        }

        var imageFiles = new List<string>();
        string[] allFiles;
        try
        {
            allFiles = Directory.GetFiles(pictureFolder, "*.*", SearchOption.AllDirectories);
        }
        catch (Exception ex)
        {
            ServiceLocator.Instance.Log.Warning("LoadFromFoldersExecute, cannot read: " + pictureFolder + ". Ex: " + ex.Message);
            return;
        }
        foreach (string file in allFiles)
        {
            if (file == null)
            {
                break;
            }
            string extension = Path.GetExtension(file)?.ToLowerInvariant();
            if (extension == ".jpg" || extension == ".jpeg" || extension == ".png")
            {
                imageFiles.Add(file);
            }
        }

        int count = 0;

        foreach (AlbumDownloadContainer adc in _displayAlbums.Where(x => x.IsSelected))
        {
            string albumName = adc.Album.AlbumArtist + " - " + adc.Album.AggregatedAlbumName;
            // The pattern is a character class of every invalid file-name character, escaped so
            // that none of them acts as a regex metacharacter.
            Regex regex = new Regex("[" + Regex.Escape(new string(Path.GetInvalidFileNameChars())) + "]", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.CultureInvariant);
            albumName = regex.Replace(albumName, "_");
            var pictureFile = imageFiles.FirstOrDefault((string x) => Path.GetFileNameWithoutExtension(x)?.Equals(albumName, StringComparison.InvariantCultureIgnoreCase) == true) ?? "";
            // With no match under the root, the album's own folder is searched. Later checks
            // overwrite earlier ones, so "Cover" beats "Folder", which beats an album-name match.
            // For example, a folder with front.jpg and folder.png yields folder.png, and adding
            // cover.jpg yields cover.jpg. If nothing matched, the first image found is taken.
            if (string.IsNullOrEmpty(pictureFile))
            {
                List<string> albumImages = [];
                // A missing album folder gives no candidates, and the album is left as it was.
                if (Directory.Exists(adc.Album.AlbumPath))
                {
                    foreach (string albumFile in Directory.GetFiles(adc.Album.AlbumPath, "*.*", SearchOption.AllDirectories))
                    {
                        string albumFileExtension = Path.GetExtension(albumFile)?.ToLowerInvariant();
                        if (albumFileExtension == ".jpg" || albumFileExtension == ".jpeg" || albumFileExtension == ".png")
                        {
                            albumImages.Add(albumFile);
                        }
                    }
                }
                if (albumImages.Any())
                {
                    List<string> nameMatches = albumImages.Select(Path.GetFileNameWithoutExtension).ToList();
                    if (nameMatches.Exists(delegate (string match)
                    {
                        return match.Equals(albumName, StringComparison.InvariantCultureIgnoreCase);
                    }))
                    {
                        pictureFile = albumImages.First((string match) => Path.GetFileNameWithoutExtension(match).Equals(albumName, StringComparison.InvariantCultureIgnoreCase));
                    }
                    if (nameMatches.Exists(delegate (string match)
                    {
                        return match.Equals("Folder", StringComparison.InvariantCultureIgnoreCase);
                    }))
                    {
                        pictureFile = albumImages.First((string match) => Path.GetFileNameWithoutExtension(match).Equals("Folder", StringComparison.InvariantCultureIgnoreCase));
                    }
                    if (nameMatches.Exists(delegate (string match)
                    {
                        return match.Equals("Cover", StringComparison.InvariantCultureIgnoreCase);
                    }))
                    {
                        pictureFile = albumImages.First((string match) => Path.GetFileNameWithoutExtension(match).Equals("Cover", StringComparison.InvariantCultureIgnoreCase));
                    }
                    else if (string.IsNullOrEmpty(pictureFile))
                    {
                        pictureFile = albumImages.First();
                    }
                }
            }
            // Albums for which nothing was found keep their current picture state.
            if (!string.IsNullOrEmpty(pictureFile))
            {
                adc.AssignResult(pictureFile);
            }
            count++;
        }
    }

    /// <summary>
    /// Returns early when no displayed album is selected. One audio file reader is reused for every
    /// track. For each album, tracks are tried in the order GetTracksForAlbum returns them, missing
    /// files are skipped, and the first non-empty extracted front picture wins. If assigning it
    /// throws, the error is logged and the container's image is reset.
    /// </summary>
    private void LoadFromTagsExecute(object param)
    {
        if (_displayAlbums == null)
        {
            return;
        }
        if (!_displayAlbums.Where(x => x.IsSelected).Any())
        {
            return;
        }
        var albumviewBusiness = ServiceLocator.Instance.AlbumViewBusiness;
        var af = AudioFileFactory.GetInstance(false);
        foreach (var ai in _displayAlbums.Where(x => x.IsSelected))
        {
            var tracks = albumviewBusiness.GetTracksForAlbum(ai.Album.AlbumId);
            string extractedOptimalFrontPicture = string.Empty;
            foreach (var track in tracks)
            {
                var f = track.FullFilename;
                if (!File.Exists(f)) continue;

                af.LoadFile(f, false);
                var cur = af.ExtractOptimalFrontPicture;

                if (!string.IsNullOrEmpty(cur))
                {
                    extractedOptimalFrontPicture = cur;
                    break;
                }
            }

            if (!string.IsNullOrEmpty(extractedOptimalFrontPicture))
            {
                try
                {
                    ai.AssignResult(extractedOptimalFrontPicture);
                }
                catch (Exception ex)
                {
                    ServiceLocator.Instance.Log.Warning($"Exception when loading tags for {ai.Album.AlbumId}: {ex.Message}");
                    ai.ResetImage();
                }
            }
        }
    }

    /// <summary>
    /// Hands over a deferred query of the selected displayed albums' Album objects, so the
    /// selection is read when SaveAlbumPictureToTags enumerates it.
    /// </summary>
    private void SaveToTagsExecute(object param)
    {
        SaveAlbumPictureToTagsWindow.SaveAlbumPictureToTags(_displayAlbums
                .Where(x => x.IsSelected)
                .Select(x => x.Album)
        );
    }


    /// <summary>
    /// The parameter must be a DropHelper, otherwise the cast throws. A drop whose id matches no
    /// displayed album is ignored.
    /// </summary>
    private void DropPictureExecute(object param)
    {
        DropHelper dh = (DropHelper)param;
        var adc = _displayAlbums.FirstOrDefault(x => x.Album.AlbumId == dh.Id);
        adc?.AssignResult(dh.Filename);
    }

    /// <summary>
    /// Snapshots the selection with ToList before removing each album's picture. DisplayAlbums is
    /// not re-filtered here; only the status bar is recounted.
    /// </summary>
    private void RemoveSelectedExecute(object param)
    {
        foreach (var adc in _displayAlbums.Where(x => x.IsSelected).ToList())
        {
            SelectPictureFileHelper.RemoveAlbumPicture(adc.Album);
        }

        UpdateStatusbarText();
    }
    #endregion
}
