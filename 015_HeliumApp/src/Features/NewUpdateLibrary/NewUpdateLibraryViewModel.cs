using System.Collections.ObjectModel;
using System.Text.Json;
using Helium.App.Dal.Interfaces;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models.Helpers;
using Telerik.Windows.Controls;

namespace Helium.App.Features.NewUpdateLibrary;

/// <summary>
/// One folder of the update-library tree. Its children are read on demand (LoadChildren) and start with the
/// folder's check state.
/// </summary>
public class UpdateFolderItem : ViewModelBase
{
    private bool _isChecked;

    public string Path { get; set; }

    public string DisplayName { get; set; }

    public UpdateFolderItem? Parent { get; set; }

    public bool ChildrenLoaded { get; set; }

    public ObservableCollection<UpdateFolderItem> Children { get; } = new();

    public bool IsChecked
    {
        get => _isChecked;
        set
        {
            _isChecked = value;
            OnPropertyChanged(() => IsChecked);
            // A folder's check covers its subfolders.
            foreach (var child in Children)
            {
                child.IsChecked = value;
            }
        }
    }
}

/// <summary>
/// The update-library window's model: the library's root folders as a tree, the folders the user checks, and the
/// selection of the last run, kept in updatelibrary.json beside the other settings.
/// </summary>
public class NewUpdateLibraryViewModel : ViewModelBase
{
    private readonly ICollectionVolumeCache _collectionVolumeCache;
    private bool _isBusy;
    private UpdateFolderItem? _selectedItem;

    private static string SelectionFile => Path.Combine(TalrofenHelpers.AppRootFolder, "updatelibrary.json");

    public NewUpdateLibraryViewModel(ICollectionVolumeCache collectionVolumeCache)
    {
        _collectionVolumeCache = collectionVolumeCache;
    }

    public Action? RefreshTreeAction { get; set; }

    public Action? TogglePanelAction { get; set; }

    public ObservableCollection<UpdateFolderItem> Roots { get; private set; } = new();

    public UpdateFolderItem? SelectedItem
    {
        get => _selectedItem;
        set
        {
            _selectedItem = value;
            OnPropertyChanged(() => SelectedItem);
        }
    }

    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            _isBusy = value;
            OnPropertyChanged(() => IsBusy);
            TogglePanelAction?.Invoke();
        }
    }

    /// <summary>
    /// Reads the library's root folders; a root on a known collection volume shows the volume's name with it.
    /// </summary>
    public async Task Initialize()
    {
        IsBusy = true;
        try
        {
            var roots = await ServiceLocator.Instance.UpdateLibraryBusiness.GetRootPathsAsync();
            var volumes = _collectionVolumeCache.CollectionVolume?.Values.ToList() ?? [];
            Roots = new ObservableCollection<UpdateFolderItem>(roots.Select(path =>
            {
                var volume = volumes.FirstOrDefault(v => !string.IsNullOrEmpty(v.Path) &&
                                                         path.StartsWith(v.Path, StringComparison.InvariantCultureIgnoreCase));
                return new UpdateFolderItem
                {
                    Path = path,
                    DisplayName = volume == null ? path : $"{path} ({volume.Name})"
                };
            }));
            RefreshTreeAction?.Invoke();
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Fills a folder's children once from the library's folders under it.
    /// </summary>
    public static async Task LoadChildren(UpdateFolderItem item)
    {
        if (item.ChildrenLoaded)
            return;
        item.ChildrenLoaded = true;

        var children = await ServiceLocator.Instance.UpdateLibraryBusiness.GetChildPathsAsync(item.Path);
        foreach (var path in children)
        {
            item.Children.Add(new UpdateFolderItem
            {
                Path = path,
                DisplayName = System.IO.Path.GetFileName(path.TrimEnd('\\', '/')),
                Parent = item,
                IsChecked = item.IsChecked
            });
        }
    }

    /// <summary>
    /// Checks again the folders of the last run, opening the tree down to each of them.
    /// </summary>
    public async Task RestoreSelection()
    {
        if (!File.Exists(SelectionFile))
            return;

        var paths = JsonSerializer.Deserialize<List<string>>(await File.ReadAllTextAsync(SelectionFile)) ?? [];
        foreach (var path in paths)
        {
            var node = Roots.FirstOrDefault(r => IsSameOrParent(r.Path, path));
            while (node != null && !string.Equals(node.Path, path, StringComparison.InvariantCultureIgnoreCase))
            {
                await LoadChildren(node);
                node = node.Children.FirstOrDefault(c => IsSameOrParent(c.Path, path));
            }

            if (node != null)
                node.IsChecked = true;
        }
    }

    public static void SaveSelection(List<string> paths)
    {
        File.WriteAllText(SelectionFile, JsonSerializer.Serialize(paths));
    }

    public bool AreAnyNodesSelected() => GetSelectedPaths.Count > 0;

    /// <summary>
    /// The checked folders; below a checked folder nothing more is listed, as the update takes its subfolders.
    /// </summary>
    public List<string> GetSelectedPaths
    {
        get
        {
            var result = new List<string>();
            foreach (var root in Roots)
                CollectChecked(root, result);
            return result;
        }
    }

    private static void CollectChecked(UpdateFolderItem item, List<string> result)
    {
        if (item.IsChecked)
        {
            result.Add(item.Path);
            return;
        }

        foreach (var child in item.Children)
            CollectChecked(child, result);
    }

    private static bool IsSameOrParent(string folder, string path)
    {
        if (string.Equals(folder, path, StringComparison.InvariantCultureIgnoreCase))
            return true;
        var prefix = folder.EndsWith('\\') || folder.EndsWith('/') ? folder : folder + System.IO.Path.DirectorySeparatorChar;
        return path.StartsWith(prefix, StringComparison.InvariantCultureIgnoreCase);
    }
}
