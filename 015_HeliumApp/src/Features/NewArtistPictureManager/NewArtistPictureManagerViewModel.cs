/*
 * Backs an artist picture manager by wrapping each artist in an ArtistDownloadContainer. The full
 * list lives in Artists, and a filtered copy lives in DisplayArtists. UpdateArtists fills Artists,
 * and for the selected-artists node AssignSelectedArtistsAsync must run first.
 * UpdateDisplayArtists rebuilds the filtered view whenever the filter or SelectedOnly changes, and
 * each rebuild refreshes the status bar counts. Folder, tag and drop commands attach candidate
 * pictures to containers through AssignResult. SaveChangesExecute later walks all of Artists on a
 * worker thread, writes each chosen picture to its artist and then publishes
 * ArtistPictureChangedEvent.
 */
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.Models;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.Business.Interfaces;
using ZalreLia;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;
using MessageBox = System.Windows.MessageBox;

namespace Helium.App.Features.NewArtistPictureManager;

public class NewArtistPictureManagerViewModel : ViewModelBase
{
    /// <summary>
    /// When true, DisplayArtists keeps only checked containers.
    /// </summary>
    private bool _selectedOnly;
    private bool _isBusy;
    private bool _isDownloading;
    /// <summary>
    /// Filled by AssignSelectedArtistsAsync and shown by UpdateArtists for the selected-artists
    /// node, so those containers survive between the two calls.
    /// </summary>
    private List<ArtistDownloadContainer> SelectedArtists { get; } = [];

    /// <summary>
    /// No data is loaded here, so Artists stays null until UpdateArtists runs and every command
    /// guards or depends on that.
    /// </summary>
    public NewArtistPictureManagerViewModel()
    {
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

    public bool SelectedOnly
    {
        get => _selectedOnly;
        set
        {
            // Re-filters at once; while Artists is still null, UpdateDisplayArtists simply
            // returns.
            _selectedOnly = value; OnPropertyChanged(() => SelectedOnly);
            UpdateDisplayArtists();
        }
    }

    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            _isBusy = value;
            OnPropertyChanged(nameof(IsBusy));
        }
    }

    public bool IsDownloading
    {
        get => _isDownloading;
        set
        {
            _isDownloading = value;
            OnPropertyChanged(nameof(IsDownloading));
        }
    }

    private PictureFilters _pictureFilter;
    public PictureFilters PictureFilter
    {
        get => _pictureFilter;
        set
        {
            _pictureFilter = value; OnPropertyChanged(() => PictureFilter);
            UpdateDisplayArtists();
        }
    }


    private ObservableCollection<ArtistDownloadContainer> _artists;

    public ObservableCollection<ArtistDownloadContainer> Artists
    {
        get => _artists;
        set
        {
            // Assigning here does not re-filter, so callers must follow with UpdateDisplayArtists,
            // as UpdateArtists does.
            _artists = value;
            OnPropertyChanged(() => Artists);
        }
    }

    private ObservableCollection<ArtistDownloadContainer> _displayArtists;
    public ObservableCollection<ArtistDownloadContainer> DisplayArtists
    {
        get => _displayArtists;
        set
        {
            _displayArtists = value;
            OnPropertyChanged(() => DisplayArtists);
            // Recounting on every assignment keeps the status bar in step with each filter change.
            UpdateStatusbarText();
        }
    }

    private string _statusbarText;
    public string StatusbarText
    {
        get => _statusbarText;
        set { _statusbarText = value; OnPropertyChanged(() => StatusbarText); }
    }

    /// <summary>
    /// Clears the previous selection first, so a null argument leaves an empty list. Artists
    /// lacking ArtistIdSearch get it looked up one at a time and written back onto the artist
    /// object. Artists itself is not touched; UpdateArtists with NodeType.SelectedArtists has to
    /// follow.
    /// </summary>
    public async Task AssignSelectedArtistsAsync(IEnumerable<HeliumArtist> artists)
    {
        SelectedArtists.Clear();
        if (artists == null) return;

        foreach (var artist in artists)
        {
            if (string.IsNullOrWhiteSpace(artist.ArtistIdSearch))
            {
                var artistIdSearch = await GeneralAppHelpers.GetDiscogsArtistId(artist.ArtistId);
                artist.ArtistIdSearch = artistIdSearch;
            }

            // File.Exists is false for a null or empty path too, so artists without any picture
            // also show the missing-original marker.
            var container = new ArtistDownloadContainer
            {
                Artist = artist,
                ShowMissingOriginal = !File.Exists(artist.ArtistPicturePath),
                ActivePictureFile = artist.ArtistPicturePath
            };
            container.InitialInit();
            SelectedArtists.Add(container);
        }
    }

    public void UpdateArtists(List<HeliumArtist> artists, NodeType nodeType)
    {
        // For the selected-artists node the artists argument is not read; the containers built by
        // AssignSelectedArtistsAsync are shown instead, keeping their state.
        if (nodeType == NodeType.SelectedArtists)
        {
            // The same container instances are copied, so checks and loaded results made on them
            // stay visible.
            var c = new ObservableCollection<ArtistDownloadContainer>();
            foreach (var item in SelectedArtists) { var cd = item; c.Add(cd); }
            Artists = c;
        }
        else
        {
            var list = new List<ArtistDownloadContainer>();
            // Every call builds fresh containers, so earlier checks and loaded candidates are
            // discarded; a null list throws here.
            foreach (var artist in artists)
            {
                var container = new ArtistDownloadContainer
                {
                    Artist = artist,
                    ShowMissingOriginal = !File.Exists(artist.ArtistPicturePath),
                    ActivePictureFile = artist.ArtistPicturePath
                };
                container.InitialInit();
                list.Add(container);
            }
            var c = new ObservableCollection<ArtistDownloadContainer>();
            foreach (var item in list) { var cd = item; c.Add(cd); }
            Artists = c;
        }

        UpdateDisplayArtists();
    }

    /// <summary>
    /// Puts containers stuck in Downloading back to Pending; Artists must already be set, as
    /// iterating a null field throws.
    /// </summary>
    public void ResetDownloadState()
    {
        foreach (var cd in _artists)
        {
            if (cd.DownloadState == PictureDownloadStates.Downloading)
                cd.DownloadState = PictureDownloadStates.Pending;
        }
    }

    /// <summary>
    /// Example: with PictureFilter NoPictures and SelectedOnly true, only checked artists whose
    /// ArtistPicturePath is empty are shown.
    /// </summary>
    public void UpdateDisplayArtists()
    {
        if (_artists == null) return;

        // Any filter other than None or NoPictures shows artists that do have a picture path. A path
        // counts as present even when the file no longer exists.
        DisplayArtists = PictureFilter switch
        {
            PictureFilters.None =>
                _selectedOnly
                    ? Artists.Where(x => x.IsSelected).ToObservableCollection()
                    : Artists.ToObservableCollection(),
            PictureFilters.NoPictures =>
                _selectedOnly
                    ? Artists.Where(x => string.IsNullOrEmpty(x.Artist.ArtistPicturePath) && x.IsSelected).ToObservableCollection()
                    : Artists.Where(x => string.IsNullOrEmpty(x.Artist.ArtistPicturePath)).ToObservableCollection(),
            _ =>
                _selectedOnly
                    ? Artists.Where(x => !string.IsNullOrEmpty(x.Artist.ArtistPicturePath) && x.IsSelected).ToObservableCollection()
                    : Artists.Where(x => !string.IsNullOrEmpty(x.Artist.ArtistPicturePath)).ToObservableCollection()
        };
    }

    private void UpdateStatusbarText()
    {
        // Counts checks within the displayed rows, not across all of Artists; DisplayArtists must
        // be non-null.
        var selectedCount = _displayArtists.Count(x => x.IsSelected);
        // The shown count and the checked count are passed in that order as format arguments to
        // the translated text.
        StatusbarText = string.Format(TranslationHelper.GetString("DlArtistsStatusBar"), _displayArtists.Count, selectedCount);
    }

    private void SelectAllExecute(object param)
    {
        // Acts on all of Artists, including rows hidden by the filter, and does not rebuild
        // DisplayArtists, so a SelectedOnly view is not refreshed.
        if (Artists == null) return;
        foreach (var container in _artists) container.IsSelected = true;
        UpdateStatusbarText();
    }
    private void SelectNoneExecute(object param)
    {
        if (Artists == null) return;
        foreach (var container in _artists) container.IsSelected = false;
        UpdateStatusbarText();
    }
    private void SelectAllWithoutPicturesExecute(object param)
    {
        if (Artists == null) return;
        // Replaces the current selection: an artist with a picture path becomes unchecked, one
        // without becomes checked.
        foreach (var container in _artists) container.IsSelected = string.IsNullOrEmpty(container.Artist.ArtistPicturePath);
        UpdateStatusbarText();
    }

    /// <summary>
    /// Being async void, nothing awaits it. IsBusy is cleared after the worker finishes. An
    /// exception inside stops the loop at that artist, is only logged, and skips the event.
    /// </summary>
    private async void SaveChangesExecute(object param)
    {
        if (Artists == null) return;

        IsBusy = true;
        // Artists is enumerated on a pool thread while the UI stays responsive.
        await Task.Run(() =>
        {
            try
            {
                foreach (var artist in Artists)
                {
                    // A container with neither HasNoResults nor HasResults set is saved from
                    // ActivePictureFile; otherwise it is saved only if IsChanged.
                    if (artist?.Artist == null) continue;
                    // manual selected picture
                    if (!artist.HasNoResults && !artist.HasResults)
                        HandleManualLoadedPicture(artist);
                    else if (artist.IsChanged)
                        HandleChangedFile(artist);
                }

                // Reached only when every container was processed without an exception.
                ServiceLocator.Instance.EventAggregator.Publish(new ArtistPictureChangedEvent());
            }
            catch (Exception ex)
            {
                ServiceLocator.Instance.Log.Warning("Unable to Save artist picture manager changes: " + ex.Message);
            }
        });

        IsBusy = false;
    }

    private static void HandleManualLoadedPicture(ArtistDownloadContainer artist)
    {
        // The active picture file goes through DownloadImageIfNeeded before being stored on the
        // artist.
        var filename = PluginHelper.DownloadImageIfNeeded(artist.ActivePictureFile);
        SelectPictureFileHelper.UpdateArtistPicture(artist.Artist, filename);
    }

    private static void HandleChangedFile(ArtistDownloadContainer artist)
    {
        // Nothing is saved when no result list exists.
        if (artist.Results == null)
            return;

        // Guards the index: with three results, a SelectedIndex of -1 or 3 skips the artist
        // silently.
        if (artist.SelectedIndex < artist.Results.Count && artist.SelectedIndex >= 0)
        {
            var filename = PluginHelper.DownloadImageIfNeeded(artist.Results[artist.SelectedIndex]);
            SelectPictureFileHelper.UpdateArtistPicture(artist.Artist, filename);

            // The candidate file is deleted after assignment; a failed delete is swallowed so it
            // cannot abort the save loop.
            try
            {
                if (File.Exists(artist.Results[artist.SelectedIndex]))
                    File.Delete(artist.Results[artist.SelectedIndex]);
            }
            catch
            {
            }
        }
    }

    private void CheckedExecute(object param)
    {
        UpdateStatusbarText();
    }

    /// <summary>
    /// Compares each path's file name without extension to the artist name, ignoring case under the
    /// current culture. The first hit wins, so a path ending in Queen.png matches "queen". With no
    /// hit, two empty strings are returned.
    /// </summary>
    private static (string filename, string artist) FindMatch(List<string> items, string name)
    {
        foreach (var item in items)
        {
            var artist = Path.GetFileNameWithoutExtension(item);
            if (artist.Equals(name, StringComparison.CurrentCultureIgnoreCase))
            {
                return (item, artist);
            }
        }

        return (string.Empty, string.Empty);
    }

    private void LoadFromFoldersExecute(object param)
    {
        var pictureFolder = string.Empty;
        // The callback stores the chosen folder; a cancelled dialog leaves it empty and the
        // command returns.
        GeneralToolHelpers.SelectFolder(HeliumGlobal.Instance.ArtistImageFolder, folder => { pictureFolder = folder; }, "Select pictures root folder");
        if (string.IsNullOrEmpty(pictureFolder)) return;

        var files = new List<string>();
        string[] filesInDirectory;
        try
        {
            // Searches every subfolder; any failure, such as a denied directory, aborts the whole
            // load after a message.
            filesInDirectory = Directory.GetFiles(pictureFolder, "*.*", SearchOption.AllDirectories);
        }
        catch (Exception ex)
        {
            MessageBox.Show("Error:\n" + ex.Message);
            return;
        }

        foreach (var file in filesInDirectory)
        {
            // Extensions are lowered first, so .JPG or .PNG files are accepted as well.
            var fileExtension = Path.GetExtension(file)?.ToLowerInvariant();

            if (fileExtension == ".jpg" || fileExtension == ".jpeg" || fileExtension == ".png")
            {
                files.Add(file);

            }
        }

        // Only checked rows in the current view are matched; artists with no matching file keep
        // their state.
        foreach (var artist in _displayArtists.Where(x => x.IsSelected))
        {
            var name = artist.Artist.ArtistName;

            (var result, var foundArtist) = FindMatch(files, name);
            if (!string.IsNullOrEmpty(result))
                artist.AssignResult(result);
        }
    }

    /// <summary>
    /// Async void and run on the calling thread between awaits. Artists are processed one after
    /// another, and for each one the first existing track whose tags yield an artist picture
    /// supplies the result. The single audio file instance is reloaded per track. An exception
    /// stops all remaining artists and is only logged.
    /// </summary>
    private async void LoadFromTagsExecute(object param)
    {
        var tb = ServiceLocator.Instance.TrackViewBusiness;
        var af = AudioFileFactory.GetInstance();
        try
        {
            foreach (var artist in _displayArtists.Where(x => x.IsSelected))
            {
                var foundFile = string.Empty;

                var tracksForArtist = await tb.GetTracksFromArtistAsync(artist.Artist.ArtistId);
                foreach (var track in tracksForArtist)
                {
                    var filename = track.FullFilename;
                    if (!File.Exists(filename))
                        continue;

                    af.LoadFile(filename);
                    var artistPicture = af.ExtractOptimalArtistPicture;
                    if (!string.IsNullOrEmpty(artistPicture))
                    {
                        foundFile = artistPicture;
                        break;
                    }
                }

                if (!string.IsNullOrEmpty(foundFile))
                    artist.AssignResult(foundFile);
            }
        }
        catch (Exception ex)
        {
            ServiceLocator.Instance.Log.Warning("Unable to load artist pictures from tags: " + ex.Message);
        }
    }

    /// <summary>
    /// Passes the checked displayed artists as a lazy query; a cancelled operation ends quietly.
    /// </summary>
    private void SaveToTagsExecute(object param)
    {
        var artists = _displayArtists.Where(x => x.IsSelected).Select(x => x.Artist);
        try
        {
            SaveArtistPicturesToTagsWindow.SaveArtistPictureToTagsMultiple(artists);
        }
        catch (OperationCanceledException)
        {
        }
    }

    private void DropPictureExecute(object param)
    {
        // The parameter must be a DropHelper, or the cast throws.
        var dh = (DropHelper)param;
        // Looks only among displayed rows, so a drop onto an id not in the view is ignored.
        var artist = _displayArtists.FirstOrDefault(x => x.Artist.ArtistId == dh.Id);
        artist?.AssignResult(dh.Filename);
    }

    /// <summary>
    /// Removes pictures for the checked displayed artists in turn; a cancellation stops the
    /// remaining ones without a message, and the view is not re-filtered afterwards.
    /// </summary>
    private void RemoveSelectedExecute(object param)
    {
        var artists = _displayArtists.Where(x => x.IsSelected).Select(x => x.Artist);
        try
        {
            foreach (var artist in artists)
            {
                SelectPictureFileHelper.RemoveArtistPicture(artist);
            }
        }
        catch (OperationCanceledException)
        {
        }
    }
}
