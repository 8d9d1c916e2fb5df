/*
 * Holds the editable tree for one context menu kind, together with the commands that change it.
 * RootItems holds the top-level nodes, and each MenuItemViewModel links to its Parent.
 * GetParentCollection follows that link to find the list a node sits in, which adding a sibling,
 * removing and moving all work on. SelectedNode is the node those commands target, and changing it
 * asks WPF to re-evaluate the commands' CanExecute checks. ContextMenuType must be set before
 * loading or saving, since it chooses the action list, the JSON file and the default tree used
 * when that file is absent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows.Input;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Helpers;
using Telerik.Windows.Controls;

namespace Helium.App.Features.ContextMenuDesigner;

public class MenuDesignerViewModel : ViewModelBase
{
    private MenuItemViewModel? _selectedNode;

    /// <summary>
    /// Getter-only, so bindings keep the same instance, and loading clears and refills it instead
    /// of replacing it.
    /// </summary>
    public ObservableCollection<MenuItemViewModel> RootItems { get; } = [];

    /// <summary>
    /// The node the add, remove and move commands act on. Null means nothing is selected, in which
    /// case AddSibling creates a root item and the other editing commands are disabled.
    /// </summary>
    public MenuItemViewModel? SelectedNode
    {
        get => _selectedNode;
        set
        {
            // Assigning the node that is already selected raises neither a notification nor a
            // requery.
            if (_selectedNode != value)
            {
                _selectedNode = value;
                OnPropertyChanged(nameof(SelectedNode));

                // The CanExecute checks below read SelectedNode. This makes WPF's CommandManager
                // raise RequerySuggested so that commands listening to it check again.
                CommandManager.InvalidateRequerySuggested();
            }
        }
    }

    /// <summary>
    /// A plain property with no change notification, and nothing here reloads when it changes, so
    /// set it before LoadCommand runs.
    /// </summary>
    public ContextMenuTypes ContextMenuType { get; set; }

    public ICommand AddSiblingCommand { get; }
    public ICommand AddChildCommand { get; }
    public ICommand RemoveCommand { get; }
    public ICommand MoveUpCommand { get; }
    public ICommand MoveDownCommand { get; }

    public ICommand SaveCommand { get; }
    public ICommand LoadCommand { get; }

    public MenuDesignerViewModel()
    {
        // AddSibling stays enabled because, with no selection, it adds a root item. AddChild and
        // Remove need a selected node.
        AddSiblingCommand = new RelayCommand(_ => AddSibling(), () => true);
        AddChildCommand = new RelayCommand(_ => AddChild(), () => SelectedNode != null);
        RemoveCommand = new RelayCommand(_ => RemoveNode(), () => SelectedNode != null);
        // The move commands are enabled only when a neighbour exists in that direction within the
        // same parent list.
        MoveUpCommand = new RelayCommand(_ => MoveItem(-1), () => CanMove(-1));
        MoveDownCommand = new RelayCommand(_ => MoveItem(1), () => CanMove(1));

        // Save and load are always enabled, and both act on the file chosen by ContextMenuType at
        // the moment they run.
        SaveCommand = new RelayCommand(_ => SaveToJson(), () => true);
        LoadCommand = new RelayCommand(_ => LoadFromJson(), () => true);
    }

    /// <summary>
    /// Recomputed on every read, as the list for ContextMenuType sorted by translated text, so the
    /// order follows the current language rather than the enum. No change notification is raised
    /// for it, so a binding sees the kind that was set when it first read the value.
    /// </summary>
    public IEnumerable<CustomContextMenuItemAction> AvailableActions =>
        GetAvailableActionsByType().OrderBy(action => action.ToString().GetString());

    /// <summary>
    /// Gives the fixed list of actions offered for each menu kind. An action missing from a kind's
    /// list is not offered for that kind.
    /// </summary>
    private IEnumerable<CustomContextMenuItemAction> GetAvailableActionsByType()
    {
        // Returned only by the default branch, so a kind without a case offers no actions.
        var actions = new List<CustomContextMenuItemAction>();

        switch (ContextMenuType)
        {
            case ContextMenuTypes.Tracklist:
                return
                [
                    CustomContextMenuItemAction.SetRating,
                    CustomContextMenuItemAction.SetReleaseType,
                    CustomContextMenuItemAction.SetFavourite,
                    CustomContextMenuItemAction.EditTags,
                    CustomContextMenuItemAction.QueueNext,
                    CustomContextMenuItemAction.QueueLast,
                    CustomContextMenuItemAction.AddToPlaylist,
                    CustomContextMenuItemAction.AddToDefaultPlaylist,
                    CustomContextMenuItemAction.CopyToFolder,
                    CustomContextMenuItemAction.MoveToFolder,
                    CustomContextMenuItemAction.Explore,
                    CustomContextMenuItemAction.SelectColumns,
                    CustomContextMenuItemAction.AutosizeColumns,
                    CustomContextMenuItemAction.ToggleEditMode,
                    CustomContextMenuItemAction.TaggingTools,
                    CustomContextMenuItemAction.AddToSynchronization,
                    CustomContextMenuItemAction.Scripts,
                    CustomContextMenuItemAction.ExportToM3U,
                    CustomContextMenuItemAction.ExportToM3U8,
                    CustomContextMenuItemAction.ExportToPLS,
                    CustomContextMenuItemAction.ExportToExcel,
                    CustomContextMenuItemAction.AssignToVolume,
                    CustomContextMenuItemAction.ClearAssignedVolumes,
                    CustomContextMenuItemAction.UpdateFiles,
                    CustomContextMenuItemAction.ExternalApplications,
                    CustomContextMenuItemAction.MoveToAlbum,
                    CustomContextMenuItemAction.TrackDetails,

                    CustomContextMenuItemAction.Rename,
                    CustomContextMenuItemAction.Remove,
                    CustomContextMenuItemAction.Properties,
                    CustomContextMenuItemAction.AdvancedTagEditor,
                    CustomContextMenuItemAction.TagEditor,
                    CustomContextMenuItemAction.AddToLibrary,
                    CustomContextMenuItemAction.CdRipper,
                    CustomContextMenuItemAction.ReRipCd,
                    CustomContextMenuItemAction.UpdateLibrary,
                    CustomContextMenuItemAction.ManageLibrary,
                    CustomContextMenuItemAction.ManageUsers,
                    CustomContextMenuItemAction.ManageAlbumCollections,
                    CustomContextMenuItemAction.ManageGenres,
                    CustomContextMenuItemAction.ManageCollectionVolumes,
                    CustomContextMenuItemAction.Backup,
                    CustomContextMenuItemAction.Restore,
                    CustomContextMenuItemAction.AdvancedSearch,
                    CustomContextMenuItemAction.FilenameToTags,
                    CustomContextMenuItemAction.AutoTagWithDiscogs,
                    CustomContextMenuItemAction.EditSubtracks,
                    CustomContextMenuItemAction.CopyTags,
                    CustomContextMenuItemAction.EditMultipleArtists,
                    CustomContextMenuItemAction.RenameFiles,
                    CustomContextMenuItemAction.ConvertFiles,
                    CustomContextMenuItemAction.Automation,
                    CustomContextMenuItemAction.FindDuplicates,
                    CustomContextMenuItemAction.AnalyseFiles,
                    CustomContextMenuItemAction.SplitFile,
                    CustomContextMenuItemAction.JoinFiles,
                    CustomContextMenuItemAction.FileSynchronization,
                    CustomContextMenuItemAction.AlbumPictureManager,
                    CustomContextMenuItemAction.ArtistPictureManager,
                    CustomContextMenuItemAction.VolumeGain,
                    CustomContextMenuItemAction.BrowseArtistInMusicExplorer,
                    CustomContextMenuItemAction.BrowseArtistInArtistView,
                    CustomContextMenuItemAction.BrowseArtistInSearch,
                    CustomContextMenuItemAction.BrowseAlbumInMusicExplorer,
                    CustomContextMenuItemAction.BrowseAlbumInAlbumView,
                    CustomContextMenuItemAction.BrowseAlbumInSearch,
                    CustomContextMenuItemAction.BrowseTitleInMusicExplorer,
                    CustomContextMenuItemAction.BrowseTitleInSearch,
                    CustomContextMenuItemAction.BrowseGenreInMusicExplorer,
                    CustomContextMenuItemAction.BrowseGenreInGenreView,
                    CustomContextMenuItemAction.BrowseYearInMusicExplorer,
                    CustomContextMenuItemAction.BrowseYearInYearView,
                    CustomContextMenuItemAction.BrowseYearInSearch,
                    CustomContextMenuItemAction.BrowseLabelInMusicExplorer,
                    CustomContextMenuItemAction.BrowseLabelInLabelView,
                    CustomContextMenuItemAction.BrowseFolderInMusicExplorer,
                    CustomContextMenuItemAction.BrowseFolderInWindowsExplorer,

                    CustomContextMenuItemAction.CustomizeContextMenu,
                    CustomContextMenuItemAction.MoveFirst,
                    CustomContextMenuItemAction.MoveLast,
                    CustomContextMenuItemAction.MoveUp,
                    CustomContextMenuItemAction.MoveDown
                ];
            // The play queue list holds Shuffle, RemoveAll, ToggleColumnFilters and
            // CenterActiveTrack, which appear in no other list here.
            case ContextMenuTypes.Playqueue:
                return
                [
                    CustomContextMenuItemAction.SetRating,
                    CustomContextMenuItemAction.EditTags,
                    CustomContextMenuItemAction.AddToPlaylist,
                    CustomContextMenuItemAction.Shuffle,
                    CustomContextMenuItemAction.Remove,
                    CustomContextMenuItemAction.RemoveAll,
                    CustomContextMenuItemAction.MoveUp,
                    CustomContextMenuItemAction.MoveDown,
                    CustomContextMenuItemAction.SelectColumns,
                    CustomContextMenuItemAction.AutosizeColumns,
                    CustomContextMenuItemAction.ToggleColumnFilters,
                    CustomContextMenuItemAction.CenterActiveTrack,
                    CustomContextMenuItemAction.Properties,

                    CustomContextMenuItemAction.CustomizeContextMenu,

                    CustomContextMenuItemAction.BrowseArtistInMusicExplorer,
                    CustomContextMenuItemAction.BrowseArtistInArtistView,
                    CustomContextMenuItemAction.BrowseArtistInSearch,
                    CustomContextMenuItemAction.BrowseAlbumInMusicExplorer,
                    CustomContextMenuItemAction.BrowseAlbumInAlbumView,
                    CustomContextMenuItemAction.BrowseAlbumInSearch,
                    CustomContextMenuItemAction.BrowseTitleInMusicExplorer,
                    CustomContextMenuItemAction.BrowseTitleInSearch,
                    CustomContextMenuItemAction.BrowseGenreInMusicExplorer,
                    CustomContextMenuItemAction.BrowseGenreInGenreView,
                    CustomContextMenuItemAction.BrowseYearInMusicExplorer,
                    CustomContextMenuItemAction.BrowseYearInYearView,
                    CustomContextMenuItemAction.BrowseYearInSearch,
                    CustomContextMenuItemAction.BrowseLabelInMusicExplorer,
                    CustomContextMenuItemAction.BrowseLabelInLabelView,
                    CustomContextMenuItemAction.BrowseFolderInMusicExplorer,
                    CustomContextMenuItemAction.BrowseFolderInWindowsExplorer,
                    CustomContextMenuItemAction.AddToLibrary,
                    CustomContextMenuItemAction.CdRipper,
                    CustomContextMenuItemAction.ReRipCd,
                    CustomContextMenuItemAction.UpdateLibrary,
                    CustomContextMenuItemAction.ManageLibrary,
                    CustomContextMenuItemAction.ManageUsers,
                    CustomContextMenuItemAction.ManageAlbumCollections,
                    CustomContextMenuItemAction.ManageGenres,
                    CustomContextMenuItemAction.ManageCollectionVolumes,
                    CustomContextMenuItemAction.Backup,
                    CustomContextMenuItemAction.Restore,
                    CustomContextMenuItemAction.AdvancedSearch,
                    CustomContextMenuItemAction.FilenameToTags,
                    CustomContextMenuItemAction.AutoTagWithDiscogs,
                    CustomContextMenuItemAction.EditSubtracks,
                    CustomContextMenuItemAction.CopyTags,
                    CustomContextMenuItemAction.EditMultipleArtists,
                    CustomContextMenuItemAction.RenameFiles,
                    CustomContextMenuItemAction.ConvertFiles,
                    CustomContextMenuItemAction.Automation,
                    CustomContextMenuItemAction.FindDuplicates,
                    CustomContextMenuItemAction.AnalyseFiles,
                    CustomContextMenuItemAction.SplitFile,
                    CustomContextMenuItemAction.JoinFiles,
                    CustomContextMenuItemAction.FileSynchronization,
                    CustomContextMenuItemAction.AlbumPictureManager,
                    CustomContextMenuItemAction.ArtistPictureManager,
                    CustomContextMenuItemAction.VolumeGain
                ];
            // The album view list alone holds actions such as ChangeAlbumArtist, SelectAll,
            // SelectNone and BrowseSelectedAlbums. It shares Options only with the album-details
            // albums list.
            case ContextMenuTypes.AlbumView:
                return
                [
                    CustomContextMenuItemAction.SetRating,
                    CustomContextMenuItemAction.SetReleaseType,
                    CustomContextMenuItemAction.EditTags,
                    CustomContextMenuItemAction.ChangeAlbumArtist,
                    CustomContextMenuItemAction.ChangeArtistSortOrder,
                    CustomContextMenuItemAction.EditAlbumReview,
                    CustomContextMenuItemAction.Rename,
                    CustomContextMenuItemAction.QueueNext,
                    CustomContextMenuItemAction.QueueLast,
                    CustomContextMenuItemAction.AddToPlaylist,
                    CustomContextMenuItemAction.AddToDefaultPlaylist,
                    CustomContextMenuItemAction.AlbumCollections,
                    CustomContextMenuItemAction.ChangePicture,
                    CustomContextMenuItemAction.DownloadPicture,
                    CustomContextMenuItemAction.PastePicture,
                    CustomContextMenuItemAction.ViewOriginalPicture,
                    CustomContextMenuItemAction.RemovePicture,
                    CustomContextMenuItemAction.SaveAlbumPictureToTags,
                    CustomContextMenuItemAction.LoadAlbumPictureFromTags,
                    CustomContextMenuItemAction.Explore,
                    CustomContextMenuItemAction.EnableMultiSelect,
                    CustomContextMenuItemAction.SelectAll,
                    CustomContextMenuItemAction.SelectNone,
                    CustomContextMenuItemAction.AddToSynchronization,
                    CustomContextMenuItemAction.Scripts,
                    CustomContextMenuItemAction.AssignToVolume,
                    CustomContextMenuItemAction.ClearAssignedVolumes,
                    CustomContextMenuItemAction.MoveToAlbum,

                    CustomContextMenuItemAction.Remove,
                    CustomContextMenuItemAction.Properties,
                    CustomContextMenuItemAction.AdvancedTagEditor,
                    CustomContextMenuItemAction.TagEditor,
                    CustomContextMenuItemAction.AddToLibrary,
                    CustomContextMenuItemAction.CdRipper,
                    CustomContextMenuItemAction.ReRipCd,
                    CustomContextMenuItemAction.UpdateLibrary,
                    CustomContextMenuItemAction.ManageLibrary,
                    CustomContextMenuItemAction.ManageUsers,
                    CustomContextMenuItemAction.ManageAlbumCollections,
                    CustomContextMenuItemAction.ManageGenres,
                    CustomContextMenuItemAction.ManageCollectionVolumes,
                    CustomContextMenuItemAction.Backup,
                    CustomContextMenuItemAction.Restore,
                    CustomContextMenuItemAction.AdvancedSearch,
                    CustomContextMenuItemAction.AutoTagWithDiscogs,
                    CustomContextMenuItemAction.EditSubtracks,
                    CustomContextMenuItemAction.CopyTags,
                    CustomContextMenuItemAction.EditMultipleArtists,
                    CustomContextMenuItemAction.RenameFiles,
                    CustomContextMenuItemAction.ConvertFiles,
                    CustomContextMenuItemAction.Automation,
                    CustomContextMenuItemAction.FindDuplicates,
                    CustomContextMenuItemAction.AnalyseFiles,
                    CustomContextMenuItemAction.SplitFile,
                    CustomContextMenuItemAction.JoinFiles,
                    CustomContextMenuItemAction.FileSynchronization,
                    CustomContextMenuItemAction.AlbumPictureManager,
                    CustomContextMenuItemAction.ArtistPictureManager,
                    CustomContextMenuItemAction.VolumeGain,
                    CustomContextMenuItemAction.BrowseArtistInMusicExplorer,
                    CustomContextMenuItemAction.BrowseArtistInArtistView,
                    CustomContextMenuItemAction.BrowseArtistInSearch,
                    CustomContextMenuItemAction.BrowseAlbumInMusicExplorer,
                    CustomContextMenuItemAction.BrowseAlbumInAlbumView,
                    CustomContextMenuItemAction.BrowseAlbumInSearch,
                    CustomContextMenuItemAction.BrowseGenreInMusicExplorer,
                    CustomContextMenuItemAction.BrowseGenreInGenreView,
                    CustomContextMenuItemAction.BrowseYearInMusicExplorer,
                    CustomContextMenuItemAction.BrowseYearInYearView,
                    CustomContextMenuItemAction.BrowseYearInSearch,
                    CustomContextMenuItemAction.BrowseLabelInMusicExplorer,
                    CustomContextMenuItemAction.BrowseLabelInLabelView,
                    CustomContextMenuItemAction.BrowseFolderInMusicExplorer,
                    CustomContextMenuItemAction.BrowseFolderInWindowsExplorer,

                    CustomContextMenuItemAction.CustomizeContextMenu,
                    CustomContextMenuItemAction.Options,
                    CustomContextMenuItemAction.BrowseSelectedAlbums
                ];
            // Albums and tracks in album details have separate lists here, although the dialog
            // publishes the same change event for both.
            case ContextMenuTypes.AlbumDetailsAlbums:
                return
                [
                    CustomContextMenuItemAction.EditTags,
                    CustomContextMenuItemAction.Rename,
                    CustomContextMenuItemAction.QueueNext,
                    CustomContextMenuItemAction.QueueLast,
                    CustomContextMenuItemAction.AddToPlaylist,
                    CustomContextMenuItemAction.ChangePicture,
                    CustomContextMenuItemAction.DownloadPicture,
                    CustomContextMenuItemAction.PastePicture,
                    CustomContextMenuItemAction.ViewOriginalPicture,
                    CustomContextMenuItemAction.RemovePicture,
                    CustomContextMenuItemAction.Explore,

                    CustomContextMenuItemAction.Remove,
                    CustomContextMenuItemAction.Properties,
                    CustomContextMenuItemAction.AddToLibrary,
                    CustomContextMenuItemAction.CdRipper,
                    CustomContextMenuItemAction.ReRipCd,
                    CustomContextMenuItemAction.UpdateLibrary,
                    CustomContextMenuItemAction.ManageLibrary,
                    CustomContextMenuItemAction.ManageUsers,
                    CustomContextMenuItemAction.ManageAlbumCollections,
                    CustomContextMenuItemAction.ManageGenres,
                    CustomContextMenuItemAction.ManageCollectionVolumes,
                    CustomContextMenuItemAction.Backup,
                    CustomContextMenuItemAction.Restore,
                    CustomContextMenuItemAction.AdvancedSearch,
                    CustomContextMenuItemAction.AutoTagWithDiscogs,
                    CustomContextMenuItemAction.EditSubtracks,
                    CustomContextMenuItemAction.CopyTags,
                    CustomContextMenuItemAction.EditMultipleArtists,
                    CustomContextMenuItemAction.RenameFiles,
                    CustomContextMenuItemAction.ConvertFiles,
                    CustomContextMenuItemAction.Automation,
                    CustomContextMenuItemAction.FindDuplicates,
                    CustomContextMenuItemAction.AnalyseFiles,
                    CustomContextMenuItemAction.SplitFile,
                    CustomContextMenuItemAction.JoinFiles,
                    CustomContextMenuItemAction.FileSynchronization,
                    CustomContextMenuItemAction.AlbumPictureManager,
                    CustomContextMenuItemAction.ArtistPictureManager,
                    CustomContextMenuItemAction.VolumeGain,
                    CustomContextMenuItemAction.BrowseArtistInMusicExplorer,
                    CustomContextMenuItemAction.BrowseArtistInArtistView,
                    CustomContextMenuItemAction.BrowseArtistInSearch,
                    CustomContextMenuItemAction.BrowseAlbumInMusicExplorer,
                    CustomContextMenuItemAction.BrowseAlbumInAlbumView,
                    CustomContextMenuItemAction.BrowseAlbumInSearch,
                    CustomContextMenuItemAction.BrowseGenreInMusicExplorer,
                    CustomContextMenuItemAction.BrowseGenreInGenreView,
                    CustomContextMenuItemAction.BrowseYearInMusicExplorer,
                    CustomContextMenuItemAction.BrowseYearInYearView,
                    CustomContextMenuItemAction.BrowseYearInSearch,
                    CustomContextMenuItemAction.BrowseLabelInMusicExplorer,
                    CustomContextMenuItemAction.BrowseLabelInLabelView,
                    CustomContextMenuItemAction.BrowseFolderInMusicExplorer,
                    CustomContextMenuItemAction.BrowseFolderInWindowsExplorer,

                    CustomContextMenuItemAction.CustomizeContextMenu,
                    CustomContextMenuItemAction.Options
                ];
            case ContextMenuTypes.AlbumDetailsTracks:
                return
                [
                    CustomContextMenuItemAction.EditTags,
                    CustomContextMenuItemAction.QueueNext,
                    CustomContextMenuItemAction.QueueLast,
                    CustomContextMenuItemAction.AddToPlaylist,
                    CustomContextMenuItemAction.CopyToFolder,
                    CustomContextMenuItemAction.MoveToFolder,
                    CustomContextMenuItemAction.Explore,

                    CustomContextMenuItemAction.Rename,
                    CustomContextMenuItemAction.Remove,
                    CustomContextMenuItemAction.Properties,
                    CustomContextMenuItemAction.AddToLibrary,
                    CustomContextMenuItemAction.CdRipper,
                    CustomContextMenuItemAction.ReRipCd,
                    CustomContextMenuItemAction.UpdateLibrary,
                    CustomContextMenuItemAction.ManageLibrary,
                    CustomContextMenuItemAction.ManageUsers,
                    CustomContextMenuItemAction.ManageAlbumCollections,
                    CustomContextMenuItemAction.ManageGenres,
                    CustomContextMenuItemAction.ManageCollectionVolumes,
                    CustomContextMenuItemAction.Backup,
                    CustomContextMenuItemAction.Restore,
                    CustomContextMenuItemAction.AdvancedSearch,
                    CustomContextMenuItemAction.AutoTagWithDiscogs,
                    CustomContextMenuItemAction.CopyTags,
                    CustomContextMenuItemAction.EditMultipleArtists,
                    CustomContextMenuItemAction.RenameFiles,
                    CustomContextMenuItemAction.ConvertFiles,
                    CustomContextMenuItemAction.FindDuplicates,
                    CustomContextMenuItemAction.FileSynchronization,
                    CustomContextMenuItemAction.AlbumPictureManager,
                    CustomContextMenuItemAction.ArtistPictureManager,
                    CustomContextMenuItemAction.VolumeGain,
                    CustomContextMenuItemAction.BrowseArtistInMusicExplorer,
                    CustomContextMenuItemAction.BrowseArtistInArtistView,
                    CustomContextMenuItemAction.BrowseArtistInSearch,
                    CustomContextMenuItemAction.BrowseAlbumInMusicExplorer,
                    CustomContextMenuItemAction.BrowseAlbumInAlbumView,
                    CustomContextMenuItemAction.BrowseAlbumInSearch,
                    CustomContextMenuItemAction.BrowseTitleInMusicExplorer,
                    CustomContextMenuItemAction.BrowseTitleInSearch,
                    CustomContextMenuItemAction.BrowseGenreInMusicExplorer,
                    CustomContextMenuItemAction.BrowseGenreInGenreView,
                    CustomContextMenuItemAction.BrowseYearInMusicExplorer,
                    CustomContextMenuItemAction.BrowseYearInYearView,
                    CustomContextMenuItemAction.BrowseYearInSearch,
                    CustomContextMenuItemAction.BrowseLabelInMusicExplorer,
                    CustomContextMenuItemAction.BrowseLabelInLabelView,
                    CustomContextMenuItemAction.BrowseFolderInMusicExplorer,
                    CustomContextMenuItemAction.BrowseFolderInWindowsExplorer,

                    CustomContextMenuItemAction.CustomizeContextMenu
                ];
            // Among the Browse actions, this list offers only BrowseFolderInWindowsExplorer.
            case ContextMenuTypes.MyComputer:
                return
                [
                    CustomContextMenuItemAction.EditTags,
                    CustomContextMenuItemAction.CopyToFolder,
                    CustomContextMenuItemAction.RemovePicture,
                    CustomContextMenuItemAction.MoveToFolder,
                    CustomContextMenuItemAction.SelectColumns,
                    CustomContextMenuItemAction.AutosizeColumns,
                    CustomContextMenuItemAction.ToggleEditMode,
                    CustomContextMenuItemAction.TaggingTools,
                    CustomContextMenuItemAction.AddToSynchronization,

                    CustomContextMenuItemAction.Remove,
                    CustomContextMenuItemAction.Properties,
                    CustomContextMenuItemAction.AdvancedTagEditor,
                    CustomContextMenuItemAction.TagEditor,
                    CustomContextMenuItemAction.AddToLibrary,
                    CustomContextMenuItemAction.CdRipper,
                    CustomContextMenuItemAction.ReRipCd,
                    CustomContextMenuItemAction.UpdateLibrary,
                    CustomContextMenuItemAction.ManageLibrary,
                    CustomContextMenuItemAction.ManageUsers,
                    CustomContextMenuItemAction.ManageAlbumCollections,
                    CustomContextMenuItemAction.ManageGenres,
                    CustomContextMenuItemAction.ManageCollectionVolumes,
                    CustomContextMenuItemAction.Backup,
                    CustomContextMenuItemAction.Restore,
                    CustomContextMenuItemAction.AdvancedSearch,
                    CustomContextMenuItemAction.FilenameToTags,
                    CustomContextMenuItemAction.RenameFiles,
                    CustomContextMenuItemAction.ConvertFiles,
                    CustomContextMenuItemAction.FindDuplicates,
                    CustomContextMenuItemAction.AnalyseFiles,
                    CustomContextMenuItemAction.SplitFile,
                    CustomContextMenuItemAction.JoinFiles,
                    CustomContextMenuItemAction.FileSynchronization,
                    CustomContextMenuItemAction.AlbumPictureManager,
                    CustomContextMenuItemAction.ArtistPictureManager,
                    CustomContextMenuItemAction.BrowseFolderInWindowsExplorer,

                    CustomContextMenuItemAction.CustomizeContextMenu
                ];
            default:
                return actions;
        }
    }

    /// <summary>
    /// With no selection, the new item is appended to RootItems and selected at once. Otherwise it
    /// is inserted right after the selected node in that node's own list and shares its Parent. For
    /// example, with [A, B, C] and B selected, the new "New Item" goes to index 2, giving [A, B,
    /// New Item, C].
    /// </summary>
    private void AddSibling()
    {
        if (SelectedNode == null)
        {
            // Root level
            var root = new MenuItemViewModel(null) { Caption = "New Root Item" };
            RootItems.Add(root);
            // Both are set: IsSelected marks the item in the tree, and SelectedNode points the
            // commands at it.
            root.IsSelected = true;
            SelectedNode = root;
            return;
        }

        // For a child node this is its parent's Children, and for a root node it is RootItems, so
        // the sibling lands at the same depth.
        var parentCollection = GetParentCollection(SelectedNode);
        if (parentCollection == null) return;

        var index = parentCollection.IndexOf(SelectedNode);
        // Takes the selected node's Parent, so the new node reports the same list that
        // GetParentCollection will return for it.
        var siblingNode = new MenuItemViewModel(SelectedNode.Parent) { Caption = "New Item" };
        parentCollection.Insert(index + 1, siblingNode);

        // Selection is deferred through the dispatcher at Input priority, which runs after pending
        // data binding, render and loaded work. The tree can therefore add an item for the new
        // node before that node is marked selected. Until then, SelectedNode still refers to the
        // previously selected node.
        System.Windows.Application.Current.Dispatcher.BeginInvoke(
            new Action(() =>
            {
                SelectedNode = siblingNode;
                siblingNode.IsSelected = true;
            }),
            System.Windows.Threading.DispatcherPriority.Input);
    }

    /// <summary>
    /// Reached only with a selection, as AddChildCommand's CanExecute requires one. The new node
    /// becomes the last child of the selected node.
    /// </summary>
    private void AddChild()
    {
        var newNode = new MenuItemViewModel(SelectedNode) { Caption = "New Child" };
        SelectedNode!.Children.Add(newNode);
        // The parent is expanded so that the new child is visible when it becomes selected.
        SelectedNode.IsExpanded = true;

        // Uses the same deferred selection as AddSibling, so SelectedNode stays on the parent
        // until the queued action runs.
        System.Windows.Application.Current.Dispatcher.BeginInvoke(
            new Action(() =>
            {
                SelectedNode = newNode;
                newNode.IsSelected = true;
            }),
            System.Windows.Threading.DispatcherPriority.Input);
    }

    /// <summary>
    /// Removing the node from its parent's list drops its whole subtree with it, since the children
    /// live inside the node.
    /// </summary>
    private void RemoveNode()
    {
        var parentCollection = GetParentCollection(SelectedNode);
        if (parentCollection != null)
        {
            parentCollection.Remove(SelectedNode!);
            // Clearing the selection disables AddChild, Remove and the moves, and leaves
            // AddSibling adding at root level.
            SelectedNode = null;
        }
    }

    /// <summary>
    /// Finds a node's list from its Parent link. A node with a parent sits in that parent's
    /// Children, while a parentless node or a null argument maps to RootItems. This relies on
    /// AddSibling, AddChild and MapToViewModel setting Parent correctly when they create nodes.
    /// </summary>
    private ObservableCollection<MenuItemViewModel>? GetParentCollection(MenuItemViewModel? node)
    {
        if (node == null) return RootItems; // Default for top level

        if (node.Parent != null)
            return node.Parent.Children;

        // Items without a parent live in RootItems
        return RootItems;
    }

    /// <summary>
    /// For example, in a list of three with the selected node at index 0, moving up is false and
    /// moving down is true. At index 2, moving down is false. A direction other than -1 or 1 also
    /// gives false.
    /// </summary>
    private bool CanMove(int direction)
    {
        if (SelectedNode == null) return false;

        var collection = GetParentCollection(SelectedNode);
        if (collection == null) return false;

        int index = collection.IndexOf(SelectedNode);
        // -1 means the node is not in the list its Parent points to, so no move is offered.
        if (index == -1) return false;

        if (direction == -1) return index > 0;
        if (direction == 1) return index < collection.Count - 1;

        return false;
    }

    /// <summary>
    /// Runs only when CanMove allowed it, so index + direction stays within the list.
    /// </summary>
    private void MoveItem(int direction)
    {
        var collection = GetParentCollection(SelectedNode!);
        int index = collection!.IndexOf(SelectedNode!);
        // ObservableCollection.Move shifts the same object and raises one Move notification, so
        // SelectedNode still refers to the moved node.
        collection.Move(index, index + direction);
    }

    /// <summary>
    /// Converts each root with ToModel and writes the whole list as indented JSON, replacing the
    /// file for ContextMenuType. Actions are written as enum names because of the converter
    /// attribute on CustomContextMenuItem.
    /// </summary>
    private void SaveToJson()
    {
        List<CustomContextMenuItem> modelList = RootItems.Select(x => x.ToModel()).ToList();
        var options = new JsonSerializerOptions { WriteIndented = true };
        var json = JsonSerializer.Serialize(modelList, options);
        File.WriteAllText(ActiveFilename(), json);
    }

    private void LoadFromJson()
    {
        List<CustomContextMenuItem>? menuItemList = null;

        // When no saved file exists, the default tree for this kind is shown instead, and nothing
        // is written until Save runs. A kind that maps to an empty file name also takes this
        // branch, since File.Exists returns false for an empty path.
        if (!File.Exists(ActiveFilename()))
        {
            menuItemList = ContextMenuBuilder.GetDefaultModel(this.ContextMenuType);
        }
        else
        {
            var json = File.ReadAllText(ActiveFilename());
            // Deserialize returns null when the file holds the JSON literal null, which leaves the
            // tree empty below. Malformed JSON throws before anything is cleared, so the current
            // tree stays as it was.
            menuItemList = JsonSerializer.Deserialize<List<CustomContextMenuItem>>(json);
        }

        // The selection is dropped before the list is emptied, so no command keeps targeting a
        // node that is being discarded.
        SelectedNode = null;
        RootItems.Clear();
        if (menuItemList != null)
        {
            foreach (var item in menuItemList)
            {
                // Roots get a null parent, which GetParentCollection reads as belonging to
                // RootItems.
                RootItems.Add(MapToViewModel(item, null));
            }
        }
    }

    /// <summary>
    /// Maps each menu kind to its file path from TalrofenHelpers, and any other value to an empty
    /// string. Save and load both call this, so the two always use the same file for a given kind.
    /// </summary>
    private string ActiveFilename()
    {
        return ContextMenuType switch
        {
            ContextMenuTypes.Tracklist => TalrofenHelpers.TrackListContextMenuFile,
            ContextMenuTypes.Playqueue => TalrofenHelpers.PlayQueueContextMenuFile,
            ContextMenuTypes.AlbumView => TalrofenHelpers.AlbumContextMenuFile,
            ContextMenuTypes.AlbumDetailsAlbums => TalrofenHelpers.AlbumDetailsAlbumsContextMenuFile,
            ContextMenuTypes.AlbumDetailsTracks => TalrofenHelpers.AlbumDetailsTracksContextMenuFile,
            ContextMenuTypes.MyComputer => TalrofenHelpers.MyComputerContextMenuFile,
            _ => string.Empty
        };
    }
    /// <summary>
    /// Builds the view-model subtree depth first and passes each new node as the parent of its
    /// children, so the Parent links match the saved nesting. For example, a saved root A with
    /// children B and C becomes A with a null Parent, followed by B and C in the same order, each
    /// with Parent A.
    /// </summary>
    static MenuItemViewModel MapToViewModel(CustomContextMenuItem model, MenuItemViewModel? parent)
    {
        var vm = new MenuItemViewModel(parent)
        {
            Caption = model.Caption,
            IsSeparator = model.IsSeparator,
            MenuAction = model.MenuAction
        };

        foreach (var child in model.Children)
        {
            // Children are added in saved order, so the order in the tree matches the order in the
            // file.
            vm.Children.Add(MapToViewModel(child, vm));
        }
        return vm;
    }
}
