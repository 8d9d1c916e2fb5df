using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;
using Telerik.Windows;
using Telerik.Windows.Controls;
using MessageBox = System.Windows.MessageBox;
using Helium.Models;

namespace Helium.App.UserControls;

/// <summary>
///     ViewModel for the FoldersControl helper TreeView.
/// </summary>
public class FoldersViewModel : ViewModelBase
{
    private readonly Abstractions.Interfaces.IImLog _log;

    public FoldersViewModel()
    {
        _log = ServiceLocator.Instance.Log;
        LoadOnDemandCommand = new DelegateCommand(On_LoadOnDemandCommand);
        ItemPreparedCommand = new DelegateCommand(On_ItemPreparedCommand);
        _items = [];
    }

    #region Properties

    /// <summary>
    ///     Gets or sets the filter value populated by the FilterTextBox.
    /// </summary>
    public string FilterText { get; set; }


    private ObservableCollection<MusicExplorerNodeItem> _items;

    /// <summary>
    ///     Gets or sets the items that will be displayed in the RadTreeView.
    /// </summary>
    public ObservableCollection<MusicExplorerNodeItem> Items
    {
        get => _items;
        set
        {
            _items = value;
            OnPropertyChanged(() => Items);
        }
    }

    public ICommand LoadOnDemandCommand { get; set; }


    public ICommand ItemPreparedCommand { get; set; }

    public Func<CancellationToken> BeginBusyOperation { get; set; }

    public Action EndBusyOperation { get; set; }
        
    #endregion

    #region Private Fields

    private readonly BitmapImage _driveImage = new(new Uri(StyleHelper.MeDriveImage, UriKind.Relative));
    private readonly BitmapImage _openFolderImage = new(new Uri(StyleHelper.MeFolderOpenImage, UriKind.Relative));
    private readonly BitmapImage _closedFolderImage = new(new Uri(StyleHelper.MeFolderImage, UriKind.Relative));
    private readonly BitmapImage _favImage = new(new Uri(StyleHelper.MeHeartImage, UriKind.Relative));

    #endregion

    #region Logic

    public void DefaultRefresh()
    {
        // Roots are added in a fixed order: favourites, then custom paths, then drives.
        _items.Clear();

        // Add any User-added Favourites (file+directory shortcuts).
        var favourites = MyComputerFavouriteService.Instance.Favourites;
        foreach (var path in favourites)
        {
            AddInternalNode(path, NodeType.MyComputerFavourites);
        }

        // Add Virtual paths (virtualized items from any sources, such as Ftp/local)
        var customPaths = MyComputerFavouriteService.Instance.CustomPaths;
        foreach (var path in customPaths)
        {
            AddInternalNode(path, NodeType.CustomPath);
        }

        // Add everything from "MyComputer"
        foreach (var drive in DriveInfo.GetDrives())
        {
            // Level -1 and IsRoot mark top-level nodes; ReindexItems depends on IsRoot to find
            // where to start.
            var item = new MusicExplorerNodeItem
            {
                MyComputerMode = true,
                NodeType = NodeType.MyComputerDrive,
                Parent = null,
                IsRoot = true,
                Level = -1,
                Title = drive.Name[..^1],
                Path = drive.Name[..^1]
            };
            Items.Add(item);
        }
    }

    private void AddInternalNode(string path, NodeType nodeType)
    {
        var item = new MusicExplorerNodeItem
        {
            MyComputerMode = true,
            NodeType = nodeType,
            Parent = null,
            IsRoot = true,
            Level = -1,
            Title = path,
            Path = path
        };
        Items.Add(item);
    }

    #endregion

    #region OnLoading/OnLoad Events

    /// <summary>
    ///     Called when the RadTreeView is preparing a node container,
    ///     sets the node images.
    /// </summary>
    /// <param name="obj"></param>
    private void On_ItemPreparedCommand(object obj)
    {
        var itemPreparedArgs = obj as RadTreeViewItemPreparedEventArgs;
        if (itemPreparedArgs == null)
            return;

        var itemSource = itemPreparedArgs.PreparedItem.Item as MusicExplorerNodeItem;
        if (itemSource == null)
        {
            return;
        }

        // Only drives and favourites get a single icon for both states; every other type shows
        // closed and open folder icons.
        switch (itemSource.NodeType)
        {
            case NodeType.MyComputerDrive:
                itemPreparedArgs.PreparedItem.DefaultImageSrc = _driveImage;
                itemPreparedArgs.PreparedItem.ExpandedImageSrc = _driveImage;
                break;
            case NodeType.MyComputerFavourites:
                itemPreparedArgs.PreparedItem.DefaultImageSrc = _favImage;
                itemPreparedArgs.PreparedItem.ExpandedImageSrc = _favImage;
                break;
            default:
                itemPreparedArgs.PreparedItem.DefaultImageSrc = _closedFolderImage;
                itemPreparedArgs.PreparedItem.ExpandedImageSrc = _openFolderImage;
                break;
        }

    }


    /// <summary>
    /// async void so it can serve as a command handler; exceptions other than cancellation escape
    /// to the dispatcher, and the handler returns to the tree view at the first await.
    /// </summary>
    private async void On_LoadOnDemandCommand(object obj)
    {
        // Throws if the command parameter is not a RoutedEventArgs; marking it handled stops the
        // event reaching parent items.
        var args = (RoutedEventArgs)(obj as RadRoutedEventArgs);
        args.Handled = true;

        var source = args.OriginalSource;
        if (source is not RadTreeViewItem expandedItem)
        {
            return;
        }

        var node = expandedItem.Item as MusicExplorerNodeItem;
        if (node is null)
        {
            return;
        }

        // Favourites are leaf shortcuts here; disabling load on demand removes the expander arrow
        // instead of trying to read them as folders.
        if (node.NodeType == NodeType.MyComputerFavourites)
        {
            expandedItem.IsLoadOnDemandEnabled = false;
            return;
        }

        // A drive root with an empty, non-null Children list is reloaded too, because a state
        // restored from file resets collapsed roots to an empty list rather than null.
        var loadDriveFrontskirt = node.NodeType == NodeType.MyComputerDrive && node.Children != null && node.Children.Count == 0;
        var needsLoad = node.Children == null || loadDriveFrontskirt;

        // An empty list on any node also triggers a reload, so folders that were saved or reset as
        // empty get a fresh look on disk when expanded.
        var needsFolderCount = node.Children != null && node.Children.Count == 0;
        if (needsLoad || needsFolderCount)
        {
            // Without a busy-operation provider the load cannot be cancelled;
            // CancellationToken.None keeps the call valid.
            var cancellationToken = BeginBusyOperation?.Invoke() ?? CancellationToken.None;
            try
            {
                await node.ReloadChildrenAsync(cancellationToken);
            }
            catch (OperationCanceledException)
            {
                // user cancelled, leave with what we have
            }
            finally
            {
                EndBusyOperation?.Invoke();
            }

            // Turned off after the attempt even when it was cancelled, so a cancelled node keeps
            // whatever children it got and is not reloaded on the next expand.
            expandedItem.IsLoadOnDemandEnabled = false;
        }
        else if (!node.HasChildren)
        {
            expandedItem.IsLoadOnDemandEnabled = false;
        }
    }

    /// <summary>
    ///     Serializes the tree in a String (JSON format) and saves the state.
    /// </summary>
    public void SaveState()
    {
        // The app can veto persistence, in which case the previous state file stays as it was.
        var isBlocked = ((App)Application.Current).AvoidToStoreData;
        if (isBlocked)
        {
            return;
        }

        _log.Info("Saving MusicExplorer state");

        // Cleared before serializing; restore paths set it back to true only when the tree is
        // built fresh rather than from file.
        NodeBuilder.ExpandChildrens = false;

        // Serialize and save the MyComputer tree to a JSON file.
        var strPath = TalrofenHelpers.MyComputerStateFile;
        var js = JsonSerializer.Serialize(Items, JsonHelpers.JsonOptions(false));
        // Write failures are swallowed so closing or switching views never fails over the state
        // file.
        try
        {
            File.WriteAllText(strPath, js);
        }
        catch (EncoderFallbackException)
        {
        }
        catch (Exception)
        {
        }
        
    }

    /// <summary>
    /// The caller owns and disposes the returned stream; the writer is left undisposed so the
    /// stream stays open, and Position is rewound to 0 so reading starts at the beginning.
    /// </summary>
    public static Stream GenerateStreamFromString(string s)
    {
        var stream = new MemoryStream();
        var writer = new StreamWriter(stream);
        writer.Write(s);
        writer.Flush();
        stream.Position = 0;
        return stream;
    }

    /// <summary>
    ///     Fixes any parent/child relationships that couldn't be preserved during serialization.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="parent"></param>
    private static void ReindexChilds(MusicExplorerNodeItem item, MusicExplorerNodeItem parent)
    {
        // Parent is not kept by the JSON round trip, so it is rebuilt top-down from each root.
        item.Parent = parent;

        if (item.NodeType == NodeType.MyComputerFavourites)
        {
            // make sure collapsed node always expands his child while expanding.
            item.IsExpanded = true;
            return;
        }

        // Collapsed roots lose their saved subtree, so the file only preserves branches that were
        // open; the empty list makes the expand handler reload them.
        if (item.IsRoot && !item.IsExpanded)
        {
            item.IsExpanded = false;
            item.Children = new ObservableCollection<MusicExplorerNodeItem>();
            return;
        }

        if (item.Children == null || item.Children.Count == 0)
        {
            return;
        }

        foreach (var child in item.Children)
        {
            ReindexChilds(child, item);
        }
    }

    /// <summary>
    ///     Fixes any parent/child relationships.
    /// </summary>
    /// <param name="items"></param>
    private static void ReindexItems(List<MusicExplorerNodeItem> items)
    {
        // Only root items start the walk; non-root entries in the top-level list keep a null
        // Parent.
        var rootItems = items.Where(x => x.IsRoot);
        foreach (var rootItem in rootItems)
        {
            ReindexChilds(rootItem, null);
        }
    }

    public void ReinitTreeFromFile()
    {
        // Only the parsing is guarded; a read failure here propagates to the caller, since
        // Populate checks existence first.
        var fileContent = File.ReadAllText(TalrofenHelpers.MyComputerStateFile);

        List<MusicExplorerNodeItem> deserializedItems = null;
        try
        {
            using (var ms = GenerateStreamFromString(fileContent))
            {
                deserializedItems = JsonSerializer.Deserialize<List<MusicExplorerNodeItem>>(ms);
            }
        }
        catch (Exception ex)
        {
            // Happens when file is malformed
            _log.Warning("Error initing MusicExplorer: " + ex.Message);
            // A malformed file or a literal "null" both end with the tree rebuilt from scratch.
            deserializedItems = null;
        }

        if (deserializedItems != null)
        {
            // Restore item properties after deserialization.
            ReindexItems(deserializedItems);

            // Populate ObservableCollection with a single line to get notifications.
            Items = new ObservableCollection<MusicExplorerNodeItem>(deserializedItems);
        }
        else
        {
            // If the tree was not deserialized generate it manually.
            NodeBuilder.ExpandChildrens = true;
            DefaultRefresh();
        }
    }

    /// <summary>
    ///     Restores the tree from a JSON file or if there is no file creates the tree with the DefaultRefresh method.
    ///     By default RadTreeView will forget its nodes state after being unloaded and reloaded again, or scrolling out of screen.
    /// </summary>
    public void Populate(bool skipStateFile = false)
    {
        var filePath = TalrofenHelpers.MyComputerStateFile;
        // skipStateFile forces a fresh tree even when a saved state exists.
        if (!skipStateFile && File.Exists(filePath))
        {
            ReinitTreeFromFile();
        }
        else
        {
            // If the tree state file is missing create the tree.
            NodeBuilder.ExpandChildrens = true;
            DefaultRefresh();
        }
    }

    #endregion
}
