/*
 * Edits the ordered child list of one music explorer root item. The constructor snapshots the
 * item's children for RestoreOriginal and keeps the first child aside as a fixed root type. It
 * then splits a hard-coded catalogue of node types into SelectedChildNodes (the item's remaining
 * children) and AvailableNodes (everything else). The Add, Remove, Up and Down commands move types
 * between the two lists and reorder the selection around SelectedIndex. ApplyChanges writes the
 * root type followed by the selection back to the item and closes the active window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Classes;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Telerik.Windows.Controls;
using Helium.Models;

namespace Helium.App.ViewModels;

public class NewCustomizeMusicBrowserNodesViewModel : ViewModelBase
{
    public bool IsDirty { get; set; }
    private readonly NodeType _rootType;
    private readonly MusicExplorerRootItem _selectedNode;
    private readonly List<NodeType> _originalTypes;
    
    public NewCustomizeMusicBrowserNodesViewModel(MusicExplorerRootItem node)
    {
        _selectedNode = node;
        // Copied element by element into a separate list, so clearing the item's Childs in
        // RestoreOriginal leaves this snapshot intact.
        _originalTypes = [];
        foreach (var child in _selectedNode.Childs)
        {
            _originalTypes.Add(child);
        }
        var tmpAvailableNodes = new List<NodeType>
        {
            NodeType.COVER,
            NodeType.CHARTOFTHEWEEK,
            NodeType.RecentlyAdded,
            NodeType.FAVOURITESONGS,
            NodeType.TOP20SONGS,
            NodeType.Compilations,
            NodeType.GENRES,
            NodeType.Language,
            NodeType.Mood,
            NodeType.Media,
            NodeType.ACTOR,
            NodeType.PLAYLISTS,
            NodeType.MIXEDTABPLAYLISTS,
            NodeType.SMARTPLAYLISTS,
            NodeType.FOLDERS_PLAYLIST,
            NodeType.CUSTOM_PLAYLIST_1, 
            NodeType.CUSTOM_PLAYLIST_2, 
            NodeType.CUSTOM_PLAYLIST_3,
            NodeType.CUSTOM_PLAYLIST_4,
            NodeType.CUSTOM_PLAYLIST_5,
            NodeType.PLAYLISTFOLDER,
            NodeType.PLAYLISTFOLDERSTANDALONE,
            NodeType.PLAYLISTFOLDERPLAYLIST,
            NodeType.PLAYLISTFOLDERSMARTPLAYLIST,
            NodeType.PLAYLISTFOLDERPODCASTFEED,
            NodeType.PLAYLISTFOLDERPODCASTNEWEPISODES,
            NodeType.ARTISTCATALOGUENEW,
            NodeType.Genre,
            NodeType.Conductor,
            NodeType.Composer,
            NodeType.Artist,
            NodeType.ARTISTSLIBRARY,
            NodeType.Lyricist,
            NodeType.Produced,
            NodeType.ARRANGER,
            NodeType.RelYear,
            NodeType.RelYearDecade,
            NodeType.CENTURY,
            NodeType.BPMCATEGORY,
            NodeType.FOLDERS,
            NodeType.UPNP,
            NodeType.SCANPATH,
            NodeType.IMPORTERROR,
            NodeType.PODCASTS,
            NodeType.PODCASTFEED,
            NodeType.PODCASTNEWEPISODES,
            NodeType.PODCASTLATEST,
            NodeType.PODCASTFINISHED,
            NodeType.PODCASTFINISHEDTOADD,
            NodeType.RADIOSONGS,
            NodeType.RADIOFAVOURITESONGS,
            NodeType.DIRECTORYS,
            NodeType.ONLINESONGS,
            NodeType.Album,
            NodeType.AlbumArtist,
            NodeType.Label,
            NodeType.PUBLISHERS,
            NodeType.Rating,
            NodeType.Tempo,
            NodeType.OriginalArtist,
            NodeType.Remix,
            NodeType.COUNTRIES,
            NodeType.InitialKey,
            NodeType.RecentlyPlayed,
        };
        AvailableNodes = tmpAvailableNodes.ToObservableCollection();
        List<NodeType> selectedChilds = [.. node.Childs];
        // Childs must hold at least one entry, or indexing here throws. The first entry stays out
        // of the editable selection and ApplyChanges puts it back at index 0.
        _rootType = selectedChilds[0];
        selectedChilds.RemoveAt(0);
        SelectedChildNodes = selectedChilds.ToObservableCollection();

        // Drops already selected types from the catalogue, so a type appears in only one list;
        // selected types missing from the catalogue stay only in the selection.
        foreach (NodeType item in SelectedChildNodes)
        {
            if (AvailableNodes.IndexOf(item) != -1)
            {
                AvailableNodes.Remove(item);
            }
        }

        AddCommand = new RelayCommand(AddChildNode, CanAddChildNode);
        RemoveCommand = new RelayCommand(RemoveChildNode, CanRemoveChildNode);
        UpCommand = new RelayCommand(MoveUp, CanMoveUp);
        DownCommand = new RelayCommand(MoveDown, CanMoveDown);
        ApplyCommand = new RelayCommand(ApplyChanges);
    }

    /// <summary>
    /// Clears and refills whatever list Childs holds now, including one assigned by ApplyChanges,
    /// with the snapshot, root type included.
    /// </summary>
    public void RestoreOriginal()
    {
        _selectedNode.Childs.Clear();
        foreach (NodeType originalType in _originalTypes)
        {
            _selectedNode.Childs.Add(originalType);
        }
    }
    
    public ObservableCollection<NodeType> SelectedItems { get; set; }
    
    public ObservableCollection<NodeType> AvailableNodes { get; set; }
    
    public RelayCommand AddCommand { get; set; }

    public RelayCommand RemoveCommand { get; set; }

    public RelayCommand UpCommand { get; set; }

    public RelayCommand DownCommand { get; set; }

    public RelayCommand ApplyCommand { get; set; }
    
    private int _selectedIndex;

    public ObservableCollection<NodeType> SelectedChildNodes { get; set; }
    
    public NodeType SelectedNode { get; set; }
    
    public int SelectedIndex
    {
        get => _selectedIndex;
        set
        {
            _selectedIndex = value;
            // Raising the notification lets the view's selection follow the item after MoveUp and
            // MoveDown change the index.
            OnPropertyChanged(() => SelectedIndex);
        }
    }

    private void MoveUp(object obj)
    {
        // With SelectedIndex 2, Move(2, 1) shifts the item up one place and the index drops to 1,
        // so the same item stays selected; CanMoveUp blocks index 0.
        SelectedChildNodes.Move(SelectedIndex, SelectedIndex - 1);
        SelectedIndex--;
    }

    private bool CanMoveUp()
    {
        return SelectedIndex > 0;
    }

    private void MoveDown(object obj)
    {
        // Any exception from Move is discarded and SelectedIndex is left unchanged.
        try
        {
            SelectedChildNodes.Move(SelectedIndex, SelectedIndex + 1);
            SelectedIndex++;
        }
        catch
        {
        }
    }

    private bool CanMoveDown()
    {
        // With three selected items, Down is enabled only for indexes 0 and 1.
        return SelectedIndex < SelectedChildNodes.Count - 1;
    }

    private void ApplyChanges(object? obj)
    {
        // Set on every apply, whether or not the order actually changed.
        IsDirty = true;
        
        UpdateSelectedNodeDetails();
        
        List<NodeType> list = SelectedChildNodes.ToList();
        // Root R and selection [A, B] give [R, A, B]; a new list is assigned rather than the old
        // one being mutated.
        list.Insert(0, _rootType);
        
        _selectedNode.Childs = list;
        
        // SingleOrDefault throws if more than one window reports active; if none does, window is
        // null and nothing closes.
        Window? window = Application.Current.Windows
            .OfType<Window>()
            .SingleOrDefault(x => x.IsActive);
       
        window?.Close();
    }

    private void UpdateSelectedNodeDetails()
    {
        if (!SelectedChildNodes.Any())
        {
            return;
        }

        // Compares Childs and SelectedChildNodes position by position and stops at the first
        // mismatch or at an indexing exception. Nothing is modified.
        int i = 0;
        for (; i < _selectedNode.Childs.Count; i++)
        {
            try
            {
                if (_selectedNode.Childs[i] == SelectedChildNodes[i])
                {
                    continue;
                }
            }
            catch
            {
            }

            break;
        }
    }

    private void RemoveChildNode(object obj)
    {
        if (obj == null)
        {
            return;
        }

        // Unboxes the command parameter, so a parameter that is not a NodeType throws.
        NodeType item = (NodeType)obj;
        SelectedChildNodes.Remove(item);
        AvailableNodes.Add(item);

        // Re-sorts the available types by their enum value and replaces the collection, so the
        // view must be notified to rebind.
        List<NodeType> items = AvailableNodes.ToList();
        AvailableNodes = items
            .OrderBy(i => i)
            .ToObservableCollection();
        OnPropertyChanged(() => AvailableNodes);
    }

    private bool CanRemoveChildNode()
    {
        // Checks only that the selection is non-empty; a missing parameter is handled by the null
        // check in RemoveChildNode.
        return SelectedChildNodes.Any();
    }

    private void AddChildNode(object obj)
    {
        if (obj == null)
        {
            return;
        }

        NodeType item = (NodeType)obj;
        // Appends to the end of the selection. The removal below happens in place without
        // re-sorting.
        SelectedChildNodes.Add(item);
        AvailableNodes.Remove(item);
    }

    private bool CanAddChildNode()
    {
        return AvailableNodes.Count > 0;
    }
}
