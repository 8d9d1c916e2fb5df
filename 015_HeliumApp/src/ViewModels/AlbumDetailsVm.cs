using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Helium.Abstractions.Interfaces;
using Helium.Business.Interfaces;
using Helium.App.Classes;
using Helium.App.Classes.BassHelpers;
using Helium.App.Dialogs;
using Helium.App.Features.Properties;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.Models;
using Telerik.Windows.Controls;

namespace Helium.App.ViewModels;

/// <summary>
/// The album details page and view: the album's tracks (album view business), their play statistics
/// (track view business), genres, disc count, and the track-list commands of the page's shortcuts.
/// </summary>
public partial class AlbumDetailsVm : ViewModelBase
{
    private readonly ISelectFile _selectFile;
    private HeliumAlbum _album;
    private ObservableCollection<HeliumTrack> _tracks = new();
    private bool _isEditing;

    public AlbumDetailsVm(ISelectFile selectFile)
        : this(selectFile, ServiceLocator.Instance.BassPlayer, ServiceLocator.Instance.TrackViewBusiness,
            ServiceLocator.Instance.ArtistViewBusiness, ServiceLocator.Instance.AlbumViewBusiness,
            ServiceLocator.Instance.LabelViewBusiness, ServiceLocator.Instance.PlayQueueBusiness,
            ServiceLocator.Instance.EventAggregator)
    {
    }

    public AlbumDetailsVm(ISelectFile selectFile, IBassPlayer bassPlayer, ITrackViewBusiness trackViewBusiness,
        IArtistViewBusiness artistViewBusiness, IAlbumViewBusiness albumViewBusiness, ILabelViewBusiness labelViewBusiness,
        IPlayQueueBusiness playQueueBusiness, IEventAggregator eventAggregator)
    {
        _selectFile = selectFile;
        BassPlayer = bassPlayer;
        TrackViewBusiness = trackViewBusiness;
        ArtistViewBusiness = artistViewBusiness;
        AlbumViewBusiness = albumViewBusiness;
        LabelViewBusiness = labelViewBusiness;
        PlayQueueBusiness = playQueueBusiness;
        EventAggregator = eventAggregator;

        EnqueueNextTlCommand = new RelayCommand(_ => PlayQueueBusiness.EnqueueNext(SelectedOrAllTracks()), () => !IsEditing);
        EnqueueLastTlCommand = new RelayCommand(_ => PlayQueueBusiness.EnqueueLast(SelectedOrAllTracks()), () => !IsEditing);
        AddToPlaylistTracklistCommand = new RelayCommand(ExecuteAddToPlaylist, () => !IsEditing);
        PropertiesCommand = new RelayCommand(ExecutePropertiesCommand);
        ToggleEditModeCommand = new RelayCommand(_ => IsEditing = !IsEditing,
            () => GeneralAppHelpers.CanStartTool(AccessToolTypes.EditTags, false));
        InitToolCommands();
    }

    /// <summary>Sets the tag-editor and script commands (AlbumDetailsVm.Tools.cs, built with the tag editor and scripting).</summary>
    partial void InitToolCommands();

    #region Services

    public IBassPlayer BassPlayer { get; }
    public ITrackViewBusiness TrackViewBusiness { get; }
    public IArtistViewBusiness ArtistViewBusiness { get; }
    public IAlbumViewBusiness AlbumViewBusiness { get; }
    public ILabelViewBusiness LabelViewBusiness { get; }
    public IPlayQueueBusiness PlayQueueBusiness { get; }
    public IEventAggregator EventAggregator { get; }

    #endregion

    #region Actions the views hook

    /// <summary>Raised when the album picture changed, so the page redraws its background.</summary>
    public Action UpdateBackgroundPicture { get; set; }

    /// <summary>Raised after a refresh so the view redraws its background.</summary>
    public Action UpdateBackgroundPictureAction { get; set; }

    /// <summary>Raised after a refresh with the album's review ready to show.</summary>
    public Action UpdateAlbumReviewAction { get; set; }

    /// <summary>Raised when a track of the list changed, so the grid redraws its items.</summary>
    public Action UpdateItemSourceAction { get; set; }

    /// <summary>Raised when the track list was replaced, so the grid is bound again.</summary>
    public Action RebindAction { get; set; }

    /// <summary>Raised after a refresh so the view shows the album picture.</summary>
    public Action UpdateImageAction { get; set; }

    #endregion

    public HeliumAlbum Album
    {
        get => _album;
        set { _album = value; OnPropertyChanged(() => Album); }
    }

    public ObservableCollection<HeliumTrack> Tracks
    {
        get => _tracks;
        set { _tracks = value; OnPropertyChanged(() => Tracks); }
    }

    public RadGridView GridView { get; set; }

    /// <summary>The page's quick-tag pane; it gets the selected tracks from the page.</summary>
    public object QuickTagUserControl { get; set; }

    /// <summary>True while the grid's ItemsSource changes, so the stored selection is not overwritten.</summary>
    public bool KeepSelection { get; set; }

    public bool HasPendingChanges { get; set; }

    public bool HasBackgroundImage { get; set; }

    public bool IsEditing
    {
        get => _isEditing;
        set
        {
            _isEditing = value;
            if (GridView != null) GridView.IsReadOnly = !value;
            OnPropertyChanged(() => IsEditing);
        }
    }

    public List<HeliumTrack> SelectedTracks { get; set; } = new();

    public ObservableCollection<TrackStatisticsItem> TrackStatistics { get; private set; } = new();

    public ObservableCollection<OverallStatisticsItem> OverallStatistics { get; private set; } = new();

    /// <summary>True when a track has another artist than the first track: the page then shows the artist column.</summary>
    public bool HasDifferentArtists { get; private set; }

    public int NumberOfCds { get; private set; }

    public List<string> GenresForAlbum { get; private set; } = new();

    /// <summary>The selected tracks as a file list (all tracks when none is selected).</summary>
    public IMFileList SelectedFileList
    {
        get
        {
            var fileList = new IMFileList();
            foreach (var track in SelectedOrAllTracks())
                fileList.AddItem(track.FullFilename, track.DetailId);
            return fileList;
        }
    }

    public RelayCommand TagEditorCommand { get; private set; }
    public RelayCommand AteCommand { get; private set; }
    public RelayCommand AteTlCommand { get; private set; }
    public RelayCommand EnqueueNextTlCommand { get; }
    public RelayCommand EnqueueLastTlCommand { get; }
    public RelayCommand AddToPlaylistTracklistCommand { get; }
    public RelayCommand ToggleEditModeCommand { get; }
    public RelayCommand PropertiesCommand { get; }
    public RelayCommand ExecScriptCommand { get; private set; }

    /// <summary>Blocks until RefreshAsync is done (run off the calling thread).</summary>
    public void Refresh(HeliumAlbum album)
    {
        Task.Run(() => RefreshAsync(album)).GetAwaiter().GetResult();
    }

    public async Task RefreshAsync(HeliumAlbum album)
    {
        if (album == null) return;
        Album = album;

        var tracks = AlbumViewBusiness.GetTracksForAlbum(album.AlbumId)
            .OrderBy(t => t.CurrentCd).ThenBy(t => t.CurrentTrack).ToList();
        Tracks = new ObservableCollection<HeliumTrack>(tracks);

        NumberOfCds = tracks.Select(t => t.CurrentCd).Distinct().Count();
        var firstArtists = ArtistIds(tracks.FirstOrDefault());
        HasDifferentArtists = tracks.Any(t => !ArtistIds(t).SequenceEqual(firstArtists));
        GenresForAlbum = tracks.Where(t => !string.IsNullOrEmpty(t.Genre))
            .SelectMany(t => t.Genre.Split(';')).Select(g => g.Trim()).Where(g => g.Length > 0)
            .Distinct(StringComparer.OrdinalIgnoreCase).ToList();

        TrackStatistics = await TrackViewBusiness.GetTrackStatisticsForAlbumAsync(album);

        OnPropertyChanged(() => TrackStatistics);
        OnPropertyChanged(() => NumberOfCds);
        OnPropertyChanged(() => HasDifferentArtists);
        OnPropertyChanged(() => GenresForAlbum);
        RebindAction?.Invoke();
        UpdateImageAction?.Invoke();
        UpdateAlbumReviewAction?.Invoke();
        UpdateBackgroundPictureAction?.Invoke();
    }

    /// <summary>The insight tab: the album's play statistics read again from the library.</summary>
    public async Task LoadAlbumInsightAsync()
    {
        if (Album == null) return;
        TrackStatistics = await TrackViewBusiness.GetTrackStatisticsForAlbumAsync(Album);
        OnPropertyChanged(() => TrackStatistics);
    }

    public void BindShortcuts(UIElement element)
    {
        var map = new Dictionary<AvailableKeyCommands, RelayCommand>
        {
            { AvailableKeyCommands.QueueNext, EnqueueNextTlCommand },
            { AvailableKeyCommands.QueueLast, EnqueueLastTlCommand },
            { AvailableKeyCommands.AddToPlaylist, AddToPlaylistTracklistCommand },
            { AvailableKeyCommands.ToggleEditMode, ToggleEditModeCommand },
            { AvailableKeyCommands.Properties, PropertiesCommand }
        };
        if (TagEditorCommand != null) map.Add(AvailableKeyCommands.TagEditor, TagEditorCommand);
        if (AteCommand != null) map.Add(AvailableKeyCommands.AdvancedTagEditor, AteCommand);
        KeyMapper.MapCommandToKeys(element, map);
    }

    public bool ContainTrack(int detailId) => Tracks.Any(t => t.DetailId == detailId);

    /// <summary>Reads the track's rating again from the library into the shown track.</summary>
    public async void UpdateRatingForTrack(int detailId)
    {
        var track = Tracks.FirstOrDefault(t => t.DetailId == detailId);
        if (track == null) return;
        track.Rating = await TrackViewBusiness.GetRatingForTrackAsync(detailId);
        UpdateItemSourceAction?.Invoke();
    }

    public void PlayCounterUpdated(int detailId, DateTime date, int playCounter)
    {
        var track = Tracks.FirstOrDefault(t => t.DetailId == detailId);
        if (track == null) return;
        track.PlayCounter = playCounter;
        track.LastPlayed = date;
        UpdateItemSourceAction?.Invoke();
    }

    private static IEnumerable<int> ArtistIds(HeliumTrack track) =>
        track?.Artists == null ? Enumerable.Empty<int>() : track.Artists.Select(a => a.ArtistId).OrderBy(id => id);

    private List<HeliumTrack> SelectedOrAllTracks() =>
        SelectedTracks != null && SelectedTracks.Count > 0 ? SelectedTracks.ToList() : Tracks.ToList();

    private void ExecuteAddToPlaylist(object o)
    {
        if (!PartyModeWindow.UnlockPartymode()) return;
        var tracks = SelectedOrAllTracks();
        if (tracks.Count == 0) return;
        var playlist = SelectPlaylistWindow.SelectPlaylist();
        if (playlist == null) return;
        _ = ServiceLocator.Instance.Resolve<IPlaylistBusiness>().AddTracksToPlaylistAsync(playlist.PlaylistId, tracks);
    }

    /// <summary>Opens the file properties dialog on the selected tracks whose files exist.</summary>
    private async void ExecutePropertiesCommand(object o)
    {
        var tracks = SelectedOrAllTracks().Where(t => System.IO.File.Exists(t.FullFilename)).ToList();
        if (tracks.Count == 0) return;
        var window = new FilePropertiesDialog();
        await window.InitializeToolAsync(tracks);
        window.ShowDialog();
    }
}
