/*
 * Builds fourteen independent string lists for binding, each filled with the same fourteen album
 * field labels. The constructor copies the shared static label list into each collection through
 * the property setters, so every list starts with identical contents in the same order. The static
 * list is only read during construction. Each property raises a change notification through the
 * Telerik ViewModelBase when its whole collection is replaced. Item-level changes inside a
 * collection are reported by the ObservableCollection itself.
 */
namespace Helium.App.Features.AlbumDetailsOptions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;

public class AlbumDetailsOptionsViewModel : ViewModelBase
{
    /// <summary>
    /// Holds the master order of the fourteen labels. The count matches the fourteen Field
    /// properties, so each property begins with the full set. Removing an entry here shrinks every
    /// list, and adding one grows every list.
    /// </summary>
    private static List<string> AvailableFields =
    [
        "Album Name",
        "Album artist",
        "Publisher",
        "Release year",
        "Duration",
        "CdsAndTracks",
        "Part of series",
        "Release type",
        "FavRating",
        "Total size",
        "Added date",
        "Genres",
        "Album subtitle",
        "Album version"
    ];

    /// <summary>
    /// Backing fields for Field1 through Field14. They stay null until the constructor assigns each
    /// one through its property.
    /// </summary>
    private ObservableCollection<string> _field1;
    private ObservableCollection<string> _field2;
    private ObservableCollection<string> _field3;
    private ObservableCollection<string> _field4;
    private ObservableCollection<string> _field5;
    private ObservableCollection<string> _field6;
    private ObservableCollection<string> _field7;
    private ObservableCollection<string> _field8;
    private ObservableCollection<string> _field9;
    private ObservableCollection<string> _field10;
    private ObservableCollection<string> _field11;
    private ObservableCollection<string> _field12;
    private ObservableCollection<string> _field13;
    private ObservableCollection<string> _field14;
    /// <summary>
    /// All fourteen properties share this pattern. The setter notifies on every assignment, even
    /// when the same instance is assigned again, and bindings then re-read the property. A null
    /// value is stored and reported like any other.
    /// </summary>
    public ObservableCollection<string> Field1
    {
        get => _field1;
        set
        {
            _field1 = value;
            OnPropertyChanged(() => Field1);
        }
    }
    public ObservableCollection<string> Field2
    {
        get => _field2;
        set
        {
            _field2 = value;
            OnPropertyChanged(() => Field2);
        }
    }
    public ObservableCollection<string> Field3
    {
        get => _field3;
        set
        {
            _field3 = value;
            OnPropertyChanged(() => Field3);
        }
    }
    public ObservableCollection<string> Field4
    {
        get => _field4;
        set
        {
            _field4 = value;
            OnPropertyChanged(() => Field4);
        }
    }
    public ObservableCollection<string> Field5
    {
        get => _field5;
        set
        {
            _field5 = value;
            OnPropertyChanged(() => Field5);
        }
    }
    public ObservableCollection<string> Field6
    {
        get => _field6;
        set
        {
            _field6 = value;
            OnPropertyChanged(() => Field6);
        }
    }
    public ObservableCollection<string> Field7
    {
        get => _field7;
        set
        {
            _field7 = value;
            OnPropertyChanged(() => Field7);
        }
    }
    public ObservableCollection<string> Field8
    {
        get => _field8;
        set
        {
            _field8 = value;
            OnPropertyChanged(() => Field8);
        }
    }
    public ObservableCollection<string> Field9
    {
        get => _field9;
        set
        {
            _field9 = value;
            OnPropertyChanged(() => Field9);
        }
    }
    public ObservableCollection<string> Field10
    {
        get => _field10;
        set
        {
            _field10 = value;
            OnPropertyChanged(() => Field10);
        }
    }
    public ObservableCollection<string> Field11
    {
        get => _field11;
        set
        {
            _field11 = value;
            OnPropertyChanged(() => Field11);
        }
    }
    public ObservableCollection<string> Field12
    {
        get => _field12;
        set
        {
            _field12 = value;
            OnPropertyChanged(() => Field12);
        }
    }
    public ObservableCollection<string> Field13
    {
        get => _field13;
        set
        {
            _field13 = value;
            OnPropertyChanged(() => Field13);
        }
    }
    public ObservableCollection<string> Field14
    {
        get => _field14;
        set
        {
            _field14 = value;
            OnPropertyChanged(() => Field14);
        }
    }

    /// <summary>
    /// Each call to new ObservableCollection copies the static list into a separate collection.
    /// Adding, removing or reordering items in one field's list therefore leaves the other thirteen
    /// and AvailableFields unchanged.
    /// </summary>
    public AlbumDetailsOptionsViewModel()
    {
        Field1 = new ObservableCollection<string>(AvailableFields);
        Field2 = new ObservableCollection<string>(AvailableFields);
        Field3 = new ObservableCollection<string>(AvailableFields);
        Field4 = new ObservableCollection<string>(AvailableFields);
        Field5 = new ObservableCollection<string>(AvailableFields);
        Field6 = new ObservableCollection<string>(AvailableFields);
        Field7 = new ObservableCollection<string>(AvailableFields);
        Field8 = new ObservableCollection<string>(AvailableFields);
        Field9 = new ObservableCollection<string>(AvailableFields);
        Field10 = new ObservableCollection<string>(AvailableFields);
        Field11 = new ObservableCollection<string>(AvailableFields);
        Field12 = new ObservableCollection<string>(AvailableFields);
        Field13 = new ObservableCollection<string>(AvailableFields);
        Field14 = new ObservableCollection<string>(AvailableFields);
    }
}
