using System.Collections.ObjectModel;
using Telerik.Windows.Controls;

namespace Helium.App.Features.TagToFilename.Models;

/// <summary>
/// A node of the rename preview tree: a destination folder or file, with the check result of a file.
/// </summary>
public class FrwFolderItem : ViewModelBase
{
    private ObservableCollection<FrwFolderItem> _children = new();

    public FrwFolderItem(FrwFolderItem parent)
    {
        Parent = parent;
    }

    public FrwFolderItem Parent { get; }
    public string FullPath { get; set; }
    public string Title { get; set; }
    public string VisualTitle { get; set; }
    public bool IsChecked { get; set; }
    public bool IsFileItem { get; set; }
    public bool HasError { get; set; }
    public bool HasInfo { get; set; }
    public string ErrorText { get; set; }
    public string WarningText { get; set; }
    public RenameInfoMode InfoMode { get; set; }

    public ObservableCollection<FrwFolderItem> Children
    {
        get => _children;
        set
        {
            _children = value;
            OnPropertyChanged(nameof(Children));
        }
    }
}
