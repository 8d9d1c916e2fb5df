/*
 * View models for the custom track list columns. UserColumnItem holds one column and raises a
 * change notification when its template, display name or link type changes. OptionsViewVm copies
 * HeliumGlobal's CustomTrackListColumns into an observable list when it is built, and tracks which
 * column is selected.
 */
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;

namespace Helium.App.Features.Options.Views;

using Helium.App.Models;

public class UserColumnItem : ViewModelBase
{
    private string _template;
    /// <summary>
    /// Key raises no change notification, unlike the other properties.
    /// </summary>
    public string Key { get; set; }

    public string Template
    {
        get => _template;
        set
        {
            _template = value;
            OnPropertyChanged(() => Template);
        }
    }

    private string _displayName;

    public string DisplayName
    {
        get => _displayName;
        set
        {
            _displayName = value;
            OnPropertyChanged(() => DisplayName);
        }
    }
    
    private int _linkTypeValue;

    public int LinkTypeValue
    {
        get => _linkTypeValue;
        set
        {
            _linkTypeValue = value;
            OnPropertyChanged(() => LinkTypeValue);
        }
    }
}

public class OptionsViewVm : ViewModelBase
{
    private UserColumnItem _selectedUserColumnItem;

    public UserColumnItem SelectedUserColumnItem
    {
        get => _selectedUserColumnItem;
        set
        {
            _selectedUserColumnItem = value;
            OnPropertyChanged(()=>SelectedUserColumnItem);
        }
    }

    public ObservableCollection<UserColumnItem> UserColumns
    {
        get => _userColumns;
        set
        {
            _userColumns = value;
            OnPropertyChanged(()=> UserColumns);
        }
    }

    /// <summary>
    /// The field initialiser runs before the constructor body, so UserColumns is already non-null
    /// when columns are added.
    /// </summary>
    private ObservableCollection<UserColumnItem> _userColumns = new ObservableCollection<UserColumnItem>();

    public OptionsViewVm()
    {
        foreach (var col in HeliumGlobal.Instance.CustomTrackListColumns)
        {
            // Each column becomes a new UserColumnItem, so edits change these items and not the
            // CustomTrackListColumns entries. LinkTypeValue is not copied and stays 0.
            UserColumns.Add(new UserColumnItem()
            {
                DisplayName = col.DisplayName, Key = col.Key, Template = col.Template
            });
        }
    }
}
