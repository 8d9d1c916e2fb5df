/*
 * Lets the user reorder release types and turns that order back into sort weights. The view model
 * loads the global mappers with the highest Weight first. The page copies the list box selection
 * into SelectedItem, and the Move Up and Move Down commands shift that entry and move the list box
 * selection with it. SaveSettings rebuilds the global list so the top entry gets the largest
 * weight.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models;
using Helium.Models;
using Helium.App.Models.Helpers;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;

namespace Helium.App.Features.Options.ReleaseOrdering;

public class OptionsAlbumSortOrderVm : Telerik.Windows.Controls.ViewModelBase
{
    public RadListBox ListBox { get; set; }
    public RelayCommand MoveUpCommand { get; }
    public RelayCommand MoveDownCommand { get; }
    public ReleaseTypeWeightMapper SelectedItem { get; set; }

    private ObservableCollection<ReleaseTypeWeightMapper> _orders;
    public ObservableCollection<ReleaseTypeWeightMapper> Orders
    {
        get { return _orders; }
        set
        {
            _orders = value;
            OnPropertyChanged(() => Orders);
        }
    }

    /// <summary>
    /// IndexOf returns -1 when SelectedItem is not in the list, so CanMoveUp is false for the first
    /// entry and when nothing is selected.
    /// </summary>
    private bool CanMoveUp => _orders.IndexOf(SelectedItem) > 0;
    /// <summary>
    /// False for the last entry, whose index equals Count - 1.
    /// </summary>
    private bool CanMoveDown => _orders.IndexOf(SelectedItem) < _orders.Count - 1;

    public OptionsAlbumSortOrderVm()
    {
        // Sorting by descending Weight puts the highest-weighted type at the top, which matches
        // how SaveSettings assigns weights.
        var releaseTypeWeightMappers = HeliumGlobal.Instance.ReleaseTypeWeightMapper.OrderByDescending(x => x.Weight).ToList();
        _orders = new ObservableCollection<ReleaseTypeWeightMapper>(releaseTypeWeightMappers);
        // The can-execute lambdas recompute the selected index each time the commands are queried,
        // so they follow the current selection.
        MoveUpCommand = new RelayCommand(ExecuteMoveUp, () => CanMoveUp);
        MoveDownCommand = new RelayCommand(ExecuteMoveDown, () => CanMoveDown);
    }

    private void ExecuteMoveUp(object param)
    {
        // The index is read before the move so the new position can be derived. For example, an
        // entry at index 3 moves to 2, and the list box selection is set to 2.
        var x = _orders.IndexOf(SelectedItem);
        Orders.MoveUp([x]);
        ListBox.SelectedIndex = x - 1;
    }

    private void ExecuteMoveDown(object param)
    {
        var x = _orders.IndexOf(SelectedItem);
        Orders.MoveDown([x]);
        ListBox.SelectedIndex = x + 1;
    }
}

/// <summary>
/// Interaction logic for OptionsAlbumSortOrderPage.xaml
/// </summary>
public partial class OptionsAlbumSortOrderPage : Page, IOptionsPage
{
    /// <summary>
    /// The view model is created with the page, and its constructor takes the snapshot of the
    /// global mappers.
    /// </summary>
    private readonly OptionsAlbumSortOrderVm _vm = new OptionsAlbumSortOrderVm();

    public OptionsAlbumSortOrderPage()
    {
        InitializeComponent();
        _vm.SelectedItem = null;
        // The view model needs the list box itself to set the selection after a move.
        _vm.ListBox = ReleaseTypesLb;
        DataContext = _vm;
    }

    public string SearchContents { get; set; }

    /// <summary>
    /// Nothing to load here, because the view model constructor already filled Orders.
    /// </summary>
    public void Populate() { }

    /// <summary>
    /// Clears the global list and rebuilds it from Orders with weights counting down from Count.
    /// With four entries, the first gets 4 and the last gets 1, so reopening the page, which sorts
    /// by descending weight, gives back the same order.
    /// </summary>
    public void SaveSettings()
    {
        HeliumGlobal.Instance.ReleaseTypeWeightMapper.Clear();

        int weight = _vm.Orders.Count;
        foreach (var order in _vm.Orders)
        {
            HeliumGlobal.Instance.ReleaseTypeWeightMapper.Add(new ReleaseTypeWeightMapper()
            {
                ReleaseType = order.ReleaseType,
                Weight = weight
            });
            weight--;
        }
    }

    private void ReleaseTypesLb_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // The cast gives null when the list box selection is cleared.
        _vm.SelectedItem = (ReleaseTypeWeightMapper)ReleaseTypesLb.SelectedItem;
    }
}
