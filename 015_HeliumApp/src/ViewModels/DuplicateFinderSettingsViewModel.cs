/*
 * Exposes the duplicate finder's text replacement rules as a bindable list of source/replacement
 * pairs. The pairs are copied from the global DupeFinderReplaceList dictionary when the view model
 * is constructed.
 */
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;
using Helium.App.Models;

namespace Helium.App.ViewModels;

public class DupeKeyMapper
{
    public string Source { get; set; }

    public string Replacement { get; set; }
}

public class DuplicateFinderSettingsViewModel : ViewModelBase
{
    public DuplicateFinderSettingsViewModel()
    {
        // Each dictionary key becomes one row, so sources are unique and row order follows the
        // dictionary's enumeration order.
        _mappers = [];
        foreach (string key in HeliumGlobal.Instance.DupeFinderReplaceList.Keys)
        {
            _mappers.Add(new DupeKeyMapper
            {
                Source = key,
                Replacement = HeliumGlobal.Instance.DupeFinderReplaceList[key]
            });
        }
    }

    private ObservableCollection<DupeKeyMapper> _mappers;

    public ObservableCollection<DupeKeyMapper> Mappers 
    { 
        get { return _mappers; }
        // Replacing the whole collection raises a change notification; edits inside the collection
        // rely on ObservableCollection's own events.
        set
        {
            _mappers = value;
            OnPropertyChanged(() => Mappers);
        }
    }
}
