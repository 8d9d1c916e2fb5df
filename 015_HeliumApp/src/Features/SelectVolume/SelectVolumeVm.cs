using System;
using System.Collections.ObjectModel;
using System.Linq;
using Helium.App.Dal.Interfaces;
using Helium.App.Infrastructure.Commands;
using Helium.App.UserControls;
using Telerik.Windows.Controls;

namespace Helium.App.Features.SelectVolume;

/// <summary>
/// View model of SelectVolumeWindow: the collections of the volume cache, each followed by its
/// volumes, as one list. OK needs a volume when picking, any row when managing.
/// </summary>
public class SelectVolumeVm : ViewModelBase
{
    private readonly ICollectionVolumeCache _cache;
    private CollectionVolumeItem _selectedItem;

    public SelectVolumeVm(ICollectionVolumeCache cache)
    {
        _cache = cache;
        OkCommand = new RelayCommand(_ => OkAction?.Invoke(), CanOk);
        CancelCommand = new RelayCommand(_ => CancelAction?.Invoke());
    }

    public Action OkAction { get; set; }
    public Action CancelAction { get; set; }
    public RelayCommand OkCommand { get; }
    public RelayCommand CancelCommand { get; }

    public bool ManageMode { get; set; }

    public ObservableCollection<CollectionVolumeItem> Items { get; } = new();

    public CollectionVolumeItem SelectedItem
    {
        get => _selectedItem;
        set
        {
            _selectedItem = value;
            OnPropertyChanged(nameof(SelectedItem));
        }
    }

    /// <summary>
    /// Entries with ParentId -1 are collections; the entries whose ParentId is a collection's Id are
    /// its volumes and follow it.
    /// </summary>
    public void Populate()
    {
        Items.Clear();
        foreach (var collection in _cache.CollectionVolume.Values.Where(x => x.ParentId == -1))
        {
            Items.Add(new CollectionVolumeItem { Id = collection.Id, Name = collection.Name, Path = collection.Path, CollectionItemType = CollectionItemType.Collection });
            foreach (var volume in _cache.CollectionVolume.Values.Where(x => x.ParentId == collection.Id))
            {
                Items.Add(new CollectionVolumeItem { Id = volume.Id, Name = volume.Name, Path = volume.Path, CollectionItemType = CollectionItemType.Volume });
            }
        }
    }

    private bool CanOk()
    {
        if (ManageMode) return true;
        return SelectedItem != null && SelectedItem.CollectionItemType == CollectionItemType.Volume;
    }
}
