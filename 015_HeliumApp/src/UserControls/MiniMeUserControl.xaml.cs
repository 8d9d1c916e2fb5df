/*
 * Hosts a node tree backed by a MiniMeViewModel and re-raises the view model's selection
 * notifications as its own SelectionChanged event. Callers set mode and "show selected" flags
 * through SetMode. On load the control populates the view model, picks a starting node from those
 * flags, selects it in the tree and awaits the view model's HandleSelection for it, then binds
 * DataContext. SetMode must be called before Loaded fires for its flags to affect the starting
 * node.
 */
using Helium.App.Classes;
using Helium.App.Models.Types;
using Helium.App.UserControls.MiniMe;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Helium.App.Types;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Helium.Models;

namespace Helium.App.UserControls;

/// <summary>
/// Interaction logic for MiniMeUserControl.
/// </summary>
public partial class MiniMeUserControl : UserControl
{
    private readonly MiniMeViewModel _vm = new MiniMeViewModel();

    /// <summary>
    /// The ViewModel driving this UserControl.
    /// </summary>
    public MiniMeViewModel ViewModel => _vm;

    /// <summary>
    /// Raised when the user picks a node.
    /// The <see cref="NodeType"/> argument is the selected <c>NodeType</c>.
    /// </summary>
    public event Action<NodeType>? SelectionChanged;

    /// <summary>
    /// Initializes a new instance of the <see cref="MiniMeUserControl"/> class.
    /// </summary>
    public MiniMeUserControl()
    {
        InitializeComponent();

        // The lambda holds onto this control through the view model's delegate, so the relay lasts
        // as long as the view model does.
        _vm.SelectionChangedAction += (nodeType) =>
        {
            SelectionChanged?.Invoke(nodeType);
        };
    }

    /// <summary>
    /// Reconfigures the embedded tree's behaviour at runtime.
    /// </summary>
    public void SetMode(MiniMeModes mode, bool showSelectedAlbums, bool showSelectedArtists = false, bool showSelectedTracks = false)
    {
        // These values are only read in UserControl_Loaded, so calling this after load changes the
        // mode but not which node was preselected.
        _vm.Mode = mode;
        _vm.ShowSelectedAlbums = showSelectedAlbums;
        _vm.ShowSelectedArtists = showSelectedArtists;
        _vm.ShowSelectedTracks = showSelectedTracks;
    }

    private void RadContextMenu_OnOpening(object sender, RadRoutedEventArgs e)
    {
    }

    private void NodeContextMenu_Opened(object sender, RoutedEventArgs e)
    {
    }

    private void MusicExplorer_OnKeyDown(object sender, KeyEventArgs e)
    {
    }

    private async void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
        bool preselected = false;

        // Set before PopulateSync so the nodes it builds pick up the setting.
        NodeBuilder.ExpandChildrens = true;
        _vm.PopulateSync();

        // Honour the "show selected" flags by preselecting the matching node.
        if (_vm.ShowSelectedAlbums)
        {
            var albumsNode = _vm.Items.FirstOrDefault(x => x.NodeType == NodeType.AlbumRoot);
            if (albumsNode != null)
            {
                MusicExplorer.SelectedItem = albumsNode;
                await _vm.HandleSelection(albumsNode);
                preselected = true;
            }
            else
            {
                // If the album root is missing, the entire-library node is used instead.
                var allNode = _vm.Items.FirstOrDefault(x => x.NodeType == NodeType.EntireLibrary);
                if (allNode != null)
                {
                    MusicExplorer.SelectedItem = allNode;
                    await _vm.HandleSelection(allNode);
                    preselected = true;
                }
            }
        }

        // This check does not depend on the album branch, so with both flags set HandleSelection
        // runs twice and the artist root (or its fallback) is the node left selected.
        if (_vm.ShowSelectedArtists)
        {
            var artistsNode = _vm.Items.FirstOrDefault(x => x.NodeType == NodeType.ArtistRoot);
            if (artistsNode != null)
            {
                MusicExplorer.SelectedItem = artistsNode;
                await _vm.HandleSelection(artistsNode);
                preselected = true;
            }
            else
            {
                var allNode = _vm.Items.FirstOrDefault(x => x.NodeType == NodeType.EntireLibrary);
                if (allNode != null)
                {
                    MusicExplorer.SelectedItem = allNode;
                    await _vm.HandleSelection(allNode);
                    preselected = true;
                }
            }
        }

        // Default: select the ALL node.
        if (preselected == false)
        {
            // Runs when no flag was set, or when a flag was set but neither its root nor the
            // entire-library node existed.
            var allNode = _vm.Items.FirstOrDefault(x => x.NodeType == NodeType.EntireLibrary);
            if (allNode != null)
            {
                MusicExplorer.SelectedItem = allNode;
                await _vm.HandleSelection(allNode);
            }
        }

        // Assigned last, so bindings only see the view model after population and the initial
        // selection have finished.
        DataContext = _vm;
    }
}
