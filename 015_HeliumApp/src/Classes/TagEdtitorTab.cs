/*
 * Describes one tag editor tab: a header, a column count, the TagEditorFields it shows and an
 * unused flag, each raising PropertyChanged when assigned.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Helium.App.Models.Properties;

namespace Helium.App.Classes;

public class TagEdtitorTab : INotifyPropertyChanged
{
    #region Private Members

    private string _header;
    private int _columns;
    private ObservableCollection<TagEditorFields> _fields;
    private bool _isUnused;

    #endregion Private Members

    #region Public Properties

    public string Header
    {
        get => _header;
        set
        {
            _header = value;
            OnPropertyChanged();
        }
    }

    public int Columns
    {
        get => _columns;
        set 
        { 
            _columns = value;
            OnPropertyChanged();
        }
    }

    public ObservableCollection<TagEditorFields> Fields
    {
        get { return _fields; }
        set
        {
            // Only replacing the whole collection raises PropertyChanged here; adding or removing
            // items is reported by the ObservableCollection's own CollectionChanged event instead.
            _fields = value;
            OnPropertyChanged();
        }
    }

    public bool IsUnused
    {
        get { return _isUnused; }
        set { 
            _isUnused = value;
            OnPropertyChanged();
        }
    }

    #endregion Public Properties

    public event PropertyChangedEventHandler? PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        // CallerMemberName supplies the calling property's name, and with no subscribers the
        // null-conditional call does nothing.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
