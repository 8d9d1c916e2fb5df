using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Helium.App.Dal.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models;
using Helium.App.Models.Types.DuplicateFinder;
using Helium.App.Types;
using Helium.Business.Helpers.DuplicateFinder;
using Helium.Business.Interfaces;
using Telerik.Windows.Controls;

namespace Helium.App.Features.DuplicateFinder;

/// <summary>
/// The duplicate finder's tracks and albums: each search runs over the current library (the
/// source) with the mode, file type and exact-match choice set here; the grids show the rows whose
/// match rating reaches FilterValue.
/// </summary>
public class DuplicateFinderVm : ViewModelBase
{
    private readonly IDuplicateFinderBusiness _duplicateFinderBusiness;
    private DuplicateFinderTarget _finderTarget = DuplicateFinderTarget.Tracks;
    private bool _isBusy;
    private bool _rightSidebarVisible;
    private int _numberOfMatches;
    private List<DupeFinderMatchItem> _orgMatchItems = [];
    private List<DupeFinderMatchAlbumItem> _orgAlbumMatchItems = [];
    private ObservableCollection<DupeFinderMatchItem> _matchItems = [];
    private ObservableCollection<DupeFinderMatchAlbumItem> _albumMatchItems = [];

    public DuplicateFinderVm(IDuplicateFinderBusiness duplicateFinderBusiness)
    {
        _duplicateFinderBusiness = duplicateFinderBusiness;
        UseExactMatches = HeliumGlobal.Instance.DuplicateFinderUseExactMatch;
        SearchCommand = new RelayCommand(async _ => await ExecuteSearch(), () => !IsBusy);
    }

    public event Action<bool> SetAnimationState;

    public RelayCommand SearchCommand { get; }

    /// <summary>Tracks or albums; a change searches again.</summary>
    public DuplicateFinderTarget FinderTarget
    {
        get => _finderTarget;
        set
        {
            if (_finderTarget == value) return;
            _finderTarget = value;
            OnPropertyChanged(() => FinderTarget);
            SearchCommand.Execute(null);
        }
    }

    public DuplicateFinderMode Mode { get; set; } = DuplicateFinderMode.ArtistTitleMode;

    public DuplicateFileTypes DuplicateFileType { get; set; } = DuplicateFileTypes.All;

    /// <summary>Allowed length difference in seconds (per track for albums).</summary>
    public int ThresholdValue { get; set; } = 5;

    public string Folder { get; set; } = string.Empty;

    public bool? UseExactMatches { get; set; }

    /// <summary>Lowest match rating shown.</summary>
    public int FilterValue { get; set; } = 50;

    public bool IsBusy
    {
        get => _isBusy;
        set { _isBusy = value; OnPropertyChanged(() => IsBusy); }
    }

    public bool RightSidebarVisible
    {
        get => _rightSidebarVisible;
        set { _rightSidebarVisible = value; OnPropertyChanged(() => RightSidebarVisible); }
    }

    public int NumberOfMatches
    {
        get => _numberOfMatches;
        set { _numberOfMatches = value; OnPropertyChanged(() => NumberOfMatches); }
    }

    public ObservableCollection<DupeFinderMatchItem> MatchItems
    {
        get => _matchItems;
        set { _matchItems = value; OnPropertyChanged(() => MatchItems); }
    }

    public ObservableCollection<DupeFinderMatchAlbumItem> AlbumMatchItems
    {
        get => _albumMatchItems;
        set { _albumMatchItems = value; OnPropertyChanged(() => AlbumMatchItems); }
    }

    public async Task ExecuteSearch()
    {
        IsBusy = true;
        SetAnimationState?.Invoke(true);
        try
        {
            var connectionData = ConnectionDataManager.Instance.ConnectionData;
            var libraries = new List<LibraryConnection>
            {
                new() { ConnectionData = connectionData, IsSource = true, LibraryId = 1, LibraryName = connectionData.Database }
            };
            DuplicateFinderUtils.ExactStringComparission = UseExactMatches ?? false;
            int userId = HeliumGlobal.Instance.ActiveUserId;

            if (FinderTarget == DuplicateFinderTarget.Tracks)
            {
                List<MatchGroup> groups = await _duplicateFinderBusiness.FindDuplicateTracksInLibrariesAsync(Mode, libraries, userId,
                    ThresholdValue, Folder, true, DuplicateFileType);
                _orgMatchItems = groups.SelectMany((g, gi) => g.Items.OfType<MatchItem>().Select((t, i) => new DupeFinderMatchItem
                {
                    DetailId = t.DetailId, Artist = t.Artist ?? string.Empty, Title = t.Title ?? string.Empty, Album = t.Album ?? string.Empty,
                    Year = t.Year, Genre = t.Genre ?? string.Empty, Match = t.MatchRating, SongLength = t.SongLength, Bitrate = t.Bitrate,
                    Rating = t.Rating, Path = t.Path ?? string.Empty, Filename = t.Filename ?? string.Empty, LibraryName = t.LibraryName ?? string.Empty,
                    Group = GetGroupName(gi, g), Index = i
                })).ToList();
            }
            else
            {
                List<MatchGroup> groups = await _duplicateFinderBusiness.FindDuplicateAlumbsInLibrariesAsync(Mode, libraries, userId,
                    ThresholdValue, Folder, true, DuplicateFileType);
                var albumViewBusiness = ServiceLocator.Instance.AlbumViewBusiness;
                _orgAlbumMatchItems = groups.SelectMany((g, gi) => g.Items.OfType<AlbumMatchItem>().Select((a, i) => new DupeFinderMatchAlbumItem
                {
                    AlbumId = a.AlbumId, Title = a.Title ?? string.Empty, AlbumArtist = a.AlbumArtist ?? string.Empty, ReleaseYear = a.ReleaseYear,
                    AlbumItems = a.AlbumItems, AlbumNumberOfDiscs = a.AlbumNumberOfDiscs, AlbumLength = a.AlbumLength, Bitrate = a.Bitrate,
                    AlbumPath = a.AlbumPath ?? string.Empty, ThumbnailUrl = albumViewBusiness.GetAlbumPictureFile(a.AlbumId) ?? string.Empty,
                    Match = a.MatchRating, Group = GetGroupName(gi, g), Index = i
                })).ToList();
            }

            FilterResults();
        }
        finally
        {
            IsBusy = false;
            SetAnimationState?.Invoke(false);
        }
    }

    /// <summary>
    /// Groups are numbered so that two groups of the same name stay apart in the grid.
    /// </summary>
    private static string GetGroupName(int index, MatchGroup group) => $"{index + 1:D4} {group.Name}";

    public void FilterResults()
    {
        MatchItems = new ObservableCollection<DupeFinderMatchItem>(_orgMatchItems.Where(i => i.Match >= FilterValue));
        AlbumMatchItems = new ObservableCollection<DupeFinderMatchAlbumItem>(_orgAlbumMatchItems.Where(i => i.Match >= FilterValue));
        NumberOfMatches = FinderTarget == DuplicateFinderTarget.Tracks
            ? MatchItems.Select(i => i.Group).Distinct().Count()
            : AlbumMatchItems.Select(i => i.Group).Distinct().Count();
    }
}
