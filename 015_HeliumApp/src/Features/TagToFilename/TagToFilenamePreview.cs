/*
 * Builds the tree shown as a preview of where tag-to-filename renaming will place files.
 * CalculateFolderPreview takes the fixed part of the template before its first placeholder,
 * expands user variables in it and makes that folder the single root; with no root it lists every
 * destination flat. The tree then asks LoadChildren for each node's children, which NodesForPath
 * derives from the Items' DestinationFilename strings, not from disk. RebindAction runs after
 * Roots is replaced, and UpdateItemAndRebuildTree renames one item and reruns the preview with the
 * last template.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Telerik.Windows.Controls;
using System.Text.Json.Serialization;
using Helium.App.Classes;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Features.TagToFilename.Models;
using Helium.Core.Utils;

namespace Helium.App.Features.TagToFilename;

public class TagToFilenamePreview : ViewModelBase
{
    #region Properties *******************************************************************

    /// <summary>
    /// Kept out of System.Text.Json serialization; invoked after every rebuild of Roots.
    /// </summary>
    [JsonIgnore]
    public Action RebindAction { get; set; }

    private bool InternalFilesMode { get; set; }
    public bool FilesMode { get => InternalFilesMode; set {InternalFilesMode = value; OnPropertyChanged (nameof (FilesMode)); } }
    
    public ObservableCollection<TagToFilenameItem> Items { get; set; }
    
    /// <summary>
    /// Source is shown by default.
    /// </summary>
    private bool _showSource = true;

    private bool _selectedTemplateHasFolders;

    public bool SelectedTemplateHasFolders
    {
        get => _selectedTemplateHasFolders;
        set
        {
            _selectedTemplateHasFolders = value;
            OnPropertyChanged(() => SelectedTemplateHasFolders);
        }
    }
    
    private ObservableCollection<FrwFolderItem> _roots;

    private bool _folderPreview;

    public bool ShowSource
    {
        get => _showSource;
        set
        {
            _showSource = value;
            OnPropertyChanged(() => ShowSource);
        }
    }

    public ObservableCollection<FrwFolderItem> Roots
    {
        get => _roots;
        set
        {
            _roots = value;
            this.OnPropertyChanged(() => Roots);
        }
    }
    
    public bool FolderPreview { get => _folderPreview; set {_folderPreview = value; OnPropertyChanged (nameof (FolderPreview)); } }

    /// <summary>
    /// Last non-empty template given to CalculateFolderPreview, reused by UpdateItemAndRebuildTree.
    /// </summary>
    private string StoredTemplate { get; set; }
    #endregion Properties

    #region Public methods *********************************************************************

    /// <summary>
    /// An empty template, or one with no '{', returns without touching Roots.
    /// </summary>
    public void CalculateFolderPreview (string template)
    {
        if (string.IsNullOrEmpty (template))
        {
            return;
        }
        
        // Stored before the '{' check, so a template without placeholders still becomes the one
        // reused on rename.
        StoredTemplate = template;
        
        var offset = template.StartsWith (@"\\") ? 2 : 0;
        var index = template.IndexOf('{', offset);

        if (index < 0)
        {
            return;
        }

        // Fixed prefix before the first placeholder, e.g. "D:\Music\{{artist}}\{{album}}" gives
        // "D:\Music\".
        var path = template.Substring (0, index);

        // A prefix ending mid-name is cut back to its last folder: "D:\Music\Best-{{artist}}" has
        // '{' at 14, prefix "D:\Music\Best-", last backslash at 8, so the path becomes "D:\Music".
        if (template.Contains ('\\') && !path.EndsWith ('\\'))
        {
            var backslashIndex = path.LastIndexOf('\\');

            if (backslashIndex < 0)
            {
                return;
            }

            path = template.Substring (0, backslashIndex);
        }

        // Placeholders left in the prefix are expanded through the user variables service before
        // the path becomes a root.
        var systemVariables = ServiceLocator.Instance.Resolve<Abstractions.Interfaces.IUserVariables>();
        
        path = systemVariables.ApplyVariables (path);

        // A template with no backslash, such as "{{artist}} - {{title}}", has an empty prefix
        // here, which BuildRoots handles.
        BuildRoots (FileSystemHelper.ExcludeTrailingBackslash (path));
    }

    /// <summary>
    /// Every destination becomes a top-level file node titled with its full name, so no folders are
    /// shown.
    /// </summary>
    private void BuildFlatList ()
    {
        // No folder mode, create a fake node:
        var rootNodes = new List<FrwFolderItem>();
        
        foreach (var item in Items)
        {
            var node = new FrwFolderItem (null)
                       {
                           FullPath = item.DestinationFilename,
                           Title = item.DestinationFilename,
                           VisualTitle = item.DestinationFilename,
                           IsChecked = false,
                           IsFileItem = true
                       };
            
            rootNodes.Add (node);
        }
        
        Roots = new (rootNodes);
        RebindAction?.Invoke ();
    }
    
    /// <summary>
    /// Makes rootPath the only root node; its children load later through LoadChildren. An empty
    /// path falls back to the flat list.
    /// </summary>
    public void BuildRoots (string rootPath)
    {
        if (string.IsNullOrEmpty (rootPath))
        {
            BuildFlatList ();
            return;
        }
        
        var rootNodes = new List<string>();

        rootNodes.Add (rootPath);

        var items = new List<FrwFolderItem>();

        foreach (var rootNode in rootNodes)
        {
            var fi = new FrwFolderItem (null)
                     {
                         FullPath = rootNode,
                         Title = rootNode,
                         VisualTitle = rootNode,
                         IsChecked = false,
                         ErrorText = string.Empty
                     };
            
            items.Add(fi);
        }

        Roots = new (items);
        RebindAction?.Invoke ();
    }

    private static bool IsValidExtension (string path)
    {
        if (string.IsNullOrEmpty (path))
        {
            return false;
        }

        // Path.GetExtension keeps the dot and the text is lowercased, so "Song.MP3" is looked up
        // as ".mp3" in the audio extension list.
        var ext = System.IO.Path.GetExtension (path).ToLowerInvariant ();
        return ServiceLocator.Instance.SupportedFileExtensions.AllAudioFilesFilterList.Contains (ext);
    }
    
    /// <summary>
    /// Fills sourceNode.Children with the next path level under it; a null node or path does
    /// nothing. Children inherit the parent's check state, and errors are logged with Children left
    /// as they were.
    /// </summary>
    public void LoadChildren (FrwFolderItem sourceNode)
    {
        if (sourceNode == null)
        {
            return;
        }

        if (sourceNode.FullPath == null)
        {
            return;
        }

        try
        {
            var entries = NodesForPath (sourceNode.FullPath);
            
            if (entries == null)
            {
                return;
            }

            var childNodes = new List<FrwFolderItem>();

            foreach (var node in entries)
            {
                var item = new FrwFolderItem (sourceNode)
                           {
                               FullPath = node,
                               Title = GetLastFolder(node),
                               VisualTitle = GetLastFolder(node),
                               IsChecked = sourceNode.IsChecked
                           };

                // A node counts as a file only when its last segment has a supported audio
                // extension; all other entries are folders.
                item.IsFileItem = IsValidExtension (item.VisualTitle);

                var addIt = true;
                
                if (item.IsFileItem)
                {
                    // This lookup is case-sensitive, unlike the matching in NodesForPath, so an
                    // entry differing only in case gets no status copied.
                    var viewModelItem = Items.FirstOrDefault (x => x.DestinationFilename.Equals (node));
                    // Only file nodes are filtered by this case-insensitive prefix test; folder
                    // nodes are always added.
                    addIt = item.FullPath.StartsWith (sourceNode.FullPath, StringComparison.InvariantCultureIgnoreCase);
                    
                    if (addIt && viewModelItem != null)
                    {
                        // Status from the matching Items entry is copied onto the file node so
                        // errors and warnings show in the tree.
                        item.ErrorText = viewModelItem.ErrorText;
                        item.WarningText = viewModelItem.WarningText;
                        item.InfoMode = viewModelItem.InfoMode;
                        item.HasError = viewModelItem.HasError;
                        item.HasInfo = viewModelItem.HasInfo;
                    }
                }

                if (addIt)
                {
                    childNodes.Add (item);
                }
            }
            
            // Children are sorted by the visible name, mixing files and folders.
            sourceNode.Children = new ObservableCollection<FrwFolderItem> (childNodes.OrderBy (x => x.VisualTitle));
        }
        catch (Exception ex)
        {
            ServiceLocator.Instance.Log.Error ("Cannot LoadChildren: " + ex.Message + "\nst" + ex.StackTrace);
        }
    }
    
    /// <summary>
    /// Returns the distinct paths one level deeper than path among all destinations. For path
    /// "D:\Music" (level 1), "D:\Music\Artist\Song.mp3" is cut at level 2 to "D:\Music\Artist".
    /// </summary>
    private List<string> NodesForPath (string path)
    {
        var entries = new List<string>();

        var items2 = Items;
        
        var pathLevel = GetPathLevel (path);
        
        foreach (var item in items2)
        {
            // Rewrites each item's DestinationFilename in place, so forward slashes become
            // backslashes for all later matching.
            item.DestinationFilename = item.DestinationFilename.Replace ('/', '\\');

            var currPath = GetPathByLevel (item.DestinationFilename, pathLevel + 1);

            // The prefix must end at a folder boundary, so "D:\M" does not match "D:\Music\...".
            if (currPath.StartsWith (path, StringComparison.CurrentCultureIgnoreCase)
                && (path.EndsWith ('\\') || currPath.Length == path.Length || currPath [path.Length] == '\\'))
            {
                // Duplicates are dropped ignoring case, so many files in one folder yield a single
                // folder entry.
                if (entries.FirstOrDefault (x => x.Equals (currPath, StringComparison.InvariantCultureIgnoreCase)) == null)
                {
                    entries.Add (currPath);
                }
            }
        }

        return entries;
    }

    /// <summary>
    /// Counts backslashes as the depth, e.g. "D:\Music" is 1. For UNC paths counting starts at
    /// index 3, skipping the leading "\\", so "\\srv\share" is also 1.
    /// </summary>
    private static int GetPathLevel (string path)
    {
        var count = 0;
        var offset = 0;
        
        if (path.StartsWith(@"\\"))
        {
            offset = 3;
        }
        
        for (var index = offset; index < path.Length; ++index)
        {
            if (path [index] == '\\')
            {
                count ++;
            }
        }

        return count;
    }
    
    /// <summary>
    /// Keeps the first level+1 segments joined by backslashes; "D:\Music\Artist\Song.mp3" at level
    /// 2 gives "D:\Music\Artist". With fewer segments a trailing backslash remains: "D:\a" at level
    /// 2 gives "D:\a\".
    /// </summary>
    private static string GetPathByLevel (string path, int level)
    {
        var startsWithUnc = false;
        
        if (path.StartsWith(@"\\"))
        {
            startsWithUnc = true;
            // The UNC prefix is removed before splitting so it yields no empty segments, then
            // re-added below.
            path = path.Substring (2); 
        }
        
        var items = path.Split ('\\').ToList ();
        var sb = new StringBuilder ();

        if (startsWithUnc)
        {
            sb.Append (@"\\");
        }
        
        for (var index = 0; index <= level; ++index)
        {
            if (index < items.Count)
            {
                sb.Append (items [index]);

                if (index < level)
                {
                    sb.Append ('\\');
                }
            }
        }

        return sb.ToString ();
    }
    
    /// <summary>
    /// Text after the last backslash, or the whole string if it has none.
    /// </summary>
    private static string GetLastFolder (string folder)
    {
        return folder.Substring (folder.LastIndexOf ('\\') + 1);
    }
    
    /// <summary>
    /// Finds the item by its old destination ignoring case; with no match nothing changes.
    /// </summary>
    public void UpdateItemAndRebuildTree (string orgName, string newName)
    {
        var fi = Items.FirstOrDefault (x => x.DestinationFilename.Equals (orgName, StringComparison.InvariantCultureIgnoreCase));
        
        if (fi != null)
        {
            fi.DestinationFilename = newName;

            // Rebuilds Roots from the stored template, which returns early if no template was ever
            // stored.
            CalculateFolderPreview (StoredTemplate);
        }
    }

    #endregion Public methods
}
