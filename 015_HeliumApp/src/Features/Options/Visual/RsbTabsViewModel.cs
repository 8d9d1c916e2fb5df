using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Helium.App.Annotations;
using static Helium.App.Classes.ActiveFeatures;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models;
using Helium.App.Models.Types;
using Telerik.Windows.Controls;

namespace Helium.App.Features.Options.Visual;

public class RsbTabsViewModel : ViewModelBase
{
    private ObservableCollection<RsbCheckableItem> _items;
    private RsbCheckableItem _selectedItem;

    public RelayCommand MoveUpCommand { get; }
    public RelayCommand MoveDownCommand { get; }

    public ObservableCollection<RsbCheckableItem> Items
    {
        get => _items;
        set
        {
            _items = value;
            OnPropertyChanged(() => Items);
        }
    }

    public RsbCheckableItem SelectedItem
    {
        get => _selectedItem;
        set
        {
            if (ReferenceEquals(_selectedItem, value))
                return;
            _selectedItem = value;
            OnPropertyChanged(() => SelectedItem);
        }
    }

    public RsbTabsViewModel()
    {
        MoveUpCommand = new RelayCommand(_ => Move(-1), () => CanMove(-1));
        MoveDownCommand = new RelayCommand(_ => Move(1), () => CanMove(1));
    }

    public void Populate()
    {
        // Tabs that aren't available are left out of Items.
        Items = new ObservableCollection<RsbCheckableItem>(
            HeliumGlobal.Instance.ActiveRsbTabOrder.Where(IsTabAvailable));
    }

    /// <summary>
    /// Tabs left out of <see cref="Items"/> by <see cref="Populate"/> (not
    /// available) are appended after the edited order rather than dropped.
    /// </summary>
    public void SaveChanges()
    {
        // The hidden tabs are those Populate left out of Items, so each tab is saved exactly once
        // even if its availability changed since Populate.
        var hiddenTabs = HeliumGlobal.Instance.ActiveRsbTabOrder
            .Where(x => !Items.Contains(x))
            .ToList();
        // The edited order comes first, then the hidden tabs in their previous relative order.
        var newOrder = new List<RsbCheckableItem>(Items);
        newOrder.AddRange(hiddenTabs);
        HeliumGlobal.Instance.ActiveRsbTabOrder = newOrder;
    }

    /// <summary>
    /// Only the AI tab can be unavailable, and only while the AI feature toggle is off.
    /// </summary>
    private static bool IsTabAvailable(RsbCheckableItem item)
        => item.Tag != RsbTabTypes.AiAssistant || FeatureTogglerValues.AiEnabled;

    private bool CanMove(int direction)
    {
        if (SelectedItem == null)
            return false;

        var index = Items.IndexOf(SelectedItem);
        // The selection may belong to an older Items collection after Populate replaces it.
        if (index < 0)
            return false;

        var newIndex = index + direction;
        // Moving up from the first item or down from the last is refused, e.g. with 3 items index
        // 2 cannot move by +1.
        return newIndex >= 0 && newIndex < Items.Count;
    }

    private void Move(int direction)
    {
        if (!CanMove(direction))
            return;

        var index = Items.IndexOf(SelectedItem);
        var newIndex = index + direction;
        var temp = Items[newIndex];
        Items[newIndex] = Items[index];
        Items[index] = temp;
        // Reselecting the moved item keeps it selected, so repeated clicks keep moving the same
        // tab.
        SelectedItem = Items[newIndex];
    }
}
