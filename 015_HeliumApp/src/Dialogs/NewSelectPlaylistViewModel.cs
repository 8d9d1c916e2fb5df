/*
 * Backs a playlist picker dialog where the user browses a folder tree and either picks one
 * playlist or ticks several, with an optional export destination. Populate loads all playlists and
 * folders and hands each playlist the CheckedChange callback. Setting FolderId rebuilds
 * ActualView, which lists a navigate-up entry, the subfolders and the playlists directly inside
 * that folder. Because that rebuild reads both collections, FolderId should be set only after
 * Populate has filled them. IsValidSelection comes from the ticked playlists in multi mode and
 * from SelectedItem in single mode.
 */
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Types;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Data;
using Telerik.Windows.Controls;
using System.Linq;

namespace Helium.App.Dialogs;

public class NewSelectPlaylistViewModel : ViewModelBase
{
    /// <summary>
    /// Recomputed on every read from the IsSelected flags, so it reflects the current ticks rather
    /// than a snapshot.
    /// </summary>
    public List<HeliumPlaylist> SelectedPlaylists => Playlists.Where(x => x.IsSelected).ToList();
    public bool IsMultiMode { get; set; }
    public bool ExportMode { get; set; }

    private string _destPath;

    public string DestPath
    {
        get => _destPath;
        set
        {
            _destPath = value;
            // Changing the destination can turn export validity on or off, so validity is
            // rechecked.
            CheckedChange();
        }
    }

    private int _folderId;

    public int FolderId
    {
        get => _folderId;
        set
        {
            _folderId = value;
            UpdateActualView();
            OnPropertyChanged(() => FolderId);
        }
    }

    private ObservableCollection<HeliumPlaylist> _playlists;

    public ObservableCollection<HeliumPlaylist> Playlists
    {
        get => _playlists;
        set
        {
            _playlists = value;
            OnPropertyChanged(() => Playlists);
        }
    }

    private ObservableCollection<HeliumPlaylistFolder> _folders;

    public ObservableCollection<HeliumPlaylistFolder> Folders
    {
        get => _folders;
        set
        {
            _folders = value;
            OnPropertyChanged(() => Folders);
        }
    }

    private bool _isValidSelection;

    public bool IsValidSelection
    {
        get => _isValidSelection;
        set
        {
            _isValidSelection = value;
            OnPropertyChanged(() => IsValidSelection);
        }
    }

    private object _selectedItem;

    public object SelectedItem
    {
        get => _selectedItem;
        set
        {
            _selectedItem = value;
            // In single mode only a playlist counts as valid, and a folder or the navigate-up
            // entry leaves the selection invalid. In multi mode validity comes from CheckedChange
            // instead.
            if (!IsMultiMode)
                IsValidSelection = _selectedItem is HeliumPlaylist;
            OnPropertyChanged(() => SelectedItem);
        }
    }

    private CompositeCollection _actualView;

    public CompositeCollection ActualView
    {
        get => _actualView;
        set
        {
            _actualView = value;
            OnPropertyChanged(() => ActualView);
        }
    }

    /// <summary>
    /// Counts ticked playlists: at least one is required, and in export mode a non-empty DestPath
    /// as well.
    /// </summary>
    private void CheckedChange()
    {
        var totalChecked = 0;
        foreach (var item in Playlists)
        {
            if (item.IsSelected)
            {
                totalChecked++;
            }
        }

        if (ExportMode)
        {
            IsValidSelection = totalChecked > 0 && !string.IsNullOrEmpty(DestPath);
        }
        else
        {
            IsValidSelection = totalChecked > 0;
        }
    }

    public async Task Populate()
    {
        var playlistBusiness = ServiceLocator.Instance.PlaylistBusiness;
        var playlists = await playlistBusiness.GetPlaylistsAsync();
        Playlists = new ObservableCollection<HeliumPlaylist>(playlists);
        foreach (var playlist in Playlists)
        {
            // Each playlist gets this callback, so ticking it re-evaluates IsValidSelection.
            playlist.CheckedChangedAction = CheckedChange;
        }

        var folders = await playlistBusiness.GetPlaylistFoldersAsync();
        Folders = new ObservableCollection<HeliumPlaylistFolder>(folders);
    }

    public void GoUp()
    {
        // Looks up the current folder in order to move to its parent, and setting FolderId through
        // the property rebuilds the view.
        var folder = Folders.FirstOrDefault(x => x.FolderId == _folderId);
        _folderId = folder.ParentFolderId;
        FolderId = _folderId;
    }

    public void UpdateActualView()
    {
        var view = new CompositeCollection();

        var folders = _folders
            .Where(x => x.ParentFolderId == _folderId)
            .OrderBy(x => x.FolderName)
            .ToList();

        foreach (var folder in folders)
        {
            // Counts only direct children, so a folder with 2 subfolders and 5 playlists shows "2
            // / 5" and the tooltip "2 folders, 5 playlists".
            var totalFolders = _folders.Count(x => x.ParentFolderId == folder.FolderId);
            var totalPlaylists = _playlists.Count(x => x.FolderId == folder.FolderId);
            folder.Summary = $"{totalFolders} / {totalPlaylists}";
            folder.Tooltip = $"{totalFolders} folders, {totalPlaylists} playlists";
        }

        var playlists = _playlists
            .Where(x => x.FolderId == _folderId)
            .OrderBy(x => x.Name)
            .ToList();

        // Navigate up
        if (_folderId > 0)
        {
            // Find parent folder
            var upId = Folders.FirstOrDefault(x => x.FolderId == _folderId).ParentFolderId;
            var upName = ServiceLocator.Instance.PlaylistBusiness.GetPlaylistFolderNameById(upId);
            // An empty parent name is shown as "(Root)", and any other name is wrapped in
            // parentheses.
            var parentName = string.IsNullOrEmpty(upName) ? "(Root)" : $"({upName})";
            var container = new CollectionContainer
            {
                Collection = new ObservableCollection<HeliumPlaylistParentFolder>
                {
                    new HeliumPlaylistParentFolder
                    {
                        Name = TranslationHelper.GetString("NavigateUp", StringCasing.Normal),
                        ParentName = parentName
                    }
                }
            };
            // Containers are added in the order up entry, folders, playlists, which is the display
            // order, and empty groups are left out.
            view.Add(container);
        }

        // Folders
        if (folders.Count > 0)
        {
            var container = new CollectionContainer { Collection = folders };
            view.Add(container);
        }

        // Playlists
        if (playlists.Count > 0)
        {
            var container = new CollectionContainer { Collection = playlists };
            view.Add(container);
        }

        ActualView = view;
    }
}
