/*
 * Holds one editable node of a context-menu tree and raises change notifications so bound controls
 * refresh when its caption, separator flag, action, selection or expansion change. Nodes link
 * upward through Parent and downward through Children. ToModel turns a node and its whole subtree
 * into CustomContextMenuItem objects, dropping the parent link and the view-only selection and
 * expansion state.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.Windows.Controls;

namespace Helium.App.Features.ContextMenuDesigner;

public class MenuItemViewModel : ViewModelBase
{
    /// <summary>
    /// Caption starts out null even though its type is non-nullable, until something assigns it.
    /// </summary>
    private string _caption = null!;
    private bool _isSeparator;
    private CustomContextMenuItemAction _menuAction;
    private bool _isSelected;
    private bool _isExpanded;

    /// <summary>
    /// The parent is only stored here; the caller must also add this node to the parent's Children,
    /// or ToModel on the parent will leave it out.
    /// </summary>
    public MenuItemViewModel(MenuItemViewModel? parent = null)
    {
        Parent = parent;
        Children = new ObservableCollection<MenuItemViewModel>();
    }

    public MenuItemViewModel? Parent { get; set; }
    public ObservableCollection<MenuItemViewModel> Children { get; }

    public string Caption
    {
        get => _caption;
        set
        {
            // Assigning the current value raises no notification.
            if (_caption != value)
            {
                _caption = value;
                OnPropertyChanged(nameof(Caption));
            }
        }
    }

    public bool IsSeparator
    {
        get => _isSeparator;
        set
        {
            if (_isSeparator != value)
            {
                _isSeparator = value;
                OnPropertyChanged(nameof(IsSeparator));
            }
        }
    }

    public CustomContextMenuItemAction MenuAction
    {
        get => _menuAction;
        set
        {
            if (_menuAction != value)
            {
                _menuAction = value;
                OnPropertyChanged(nameof(MenuAction));
            }
        }
    }

    public bool IsSelected
    {
        get => _isSelected;
        set
        {
            if (_isSelected != value)
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }
    }

    public bool IsExpanded
    {
        get => _isExpanded;
        set
        {
            if (_isExpanded != value)
            {
                _isExpanded = value;
                OnPropertyChanged(nameof(IsExpanded));
            }
        }
    }

    /// <summary>
    /// Recurses through Children, so a root with two children that each have one child yields four
    /// model items.
    /// </summary>
    public CustomContextMenuItem ToModel()
    {
        return new CustomContextMenuItem
        {
            Caption = Caption,
            IsSeparator = IsSeparator,
            MenuAction = MenuAction,
            Children = Children.Select(c => c.ToModel()).ToList()
        };
    }
}
