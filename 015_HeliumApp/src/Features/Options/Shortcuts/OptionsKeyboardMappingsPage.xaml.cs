/*
 * Edits keyboard shortcuts in a grid. OptionsKeyMappingsVm copies each global KeyToCommand into a
 * KeyToCommandContainer. Each container adds SelectedKey and SelectedModifier, which are indexes
 * into KeyMapperVm.Instance's Keys and Modifiers lists, and setting an index also fills in the
 * matching Key or Modifier string. Populate binds the grid to these containers, and SaveSettings
 * clears the global list and rebuilds it from them, so edits reach the global settings only on
 * save.
 */
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows.Controls;
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.Models.Types;
using GridViewSelectionChangingEventArgs = Telerik.Windows.Controls.GridView.GridViewSelectionChangingEventArgs;

namespace Helium.App.Features.Options.Shortcuts;

public class KeyToCommandContainer : Telerik.Windows.Controls.ViewModelBase
{
    private string _key;
    private string _modifier;
    private AvailableKeyCommands _command;
    /// <summary>
    /// Positions in KeyMapperVm.Instance.Keys and Modifiers, where -1 means the stored string was
    /// not found in that list.
    /// </summary>
    private int _selectedKey;
    private int _selectedModifier;

    public string Key
    {
        get { return _key; }
        set
        {
            _key = value;
            OnPropertyChanged(() => Key);
        }
    }

    public string Modifier
    {
        get { return _modifier; }
        set
        {
            _modifier = value;
            OnPropertyChanged(() => Modifier);
        }
    }

    public AvailableKeyCommands Command
    {
        get { return _command; }
        set {
            _command = value;
            OnPropertyChanged(() => Command);
        }
    }

    public int SelectedKey
    {
        get { return _selectedKey; }
        set
        {
            _selectedKey = value;
            OnPropertyChanged(() => SelectedKey);
            // IndexOf gives -1 for an unknown key, and indexing with -1 would be out of range. The
            // guard skips the lookup, so Key keeps whatever string it already had.
            if (_selectedKey != -1)
                Key = KeyMapperVm.Instance.Keys[_selectedKey];
        }
    }

    public int SelectedModifier
    {
        get { return _selectedModifier; }
        set
        {
            _selectedModifier = value;
            OnPropertyChanged(() => SelectedModifier);
            // Same guard for modifiers, so an unmatched modifier keeps its stored string.
            if (_selectedModifier != -1)
                Modifier = KeyMapperVm.Instance.Modifiers[_selectedModifier];
        }
    }

    public KeyToCommandContainer()
    {

    }
}

public class OptionsKeyMappingsVm : Telerik.Windows.Controls.ViewModelBase
{
    private ObservableCollection<KeyToCommandContainer> _keyToCommand;
    public ObservableCollection<KeyToCommandContainer> KeyToCommand
    {
        get { return _keyToCommand; }
        set
        {
            _keyToCommand = value;
            OnPropertyChanged(() => KeyToCommand);
        }
    }

    public OptionsKeyMappingsVm()
    {
        _keyToCommand = new ObservableCollection<KeyToCommandContainer>();
        foreach (var keyToCommand in HeliumGlobal.Instance.KeyToCommands)
        {
            // The initializer sets Key and Modifier before the indexes. A found index rewrites Key
            // with the matching list entry, which is the same string. A missing one (-1) leaves
            // the stored string in place, so unknown keys survive a save.
            _keyToCommand.Add(new KeyToCommandContainer()
            {
                Key = keyToCommand.Key,
                Command = keyToCommand.Command,
                Modifier = keyToCommand.Modifier,
                SelectedKey = KeyMapperVm.Instance.Keys.IndexOf(keyToCommand.Key),
                SelectedModifier = KeyMapperVm.Instance.Modifiers.IndexOf(keyToCommand.Modifier)
            });
        }
    }
}

public partial class OptionsKeyboardMappingsPage : Page, IOptionsPage
{
    /// <summary>
    /// Built with the page, so the grid shows the global shortcuts as they were when the page was
    /// constructed, not when Populate runs.
    /// </summary>
    private readonly OptionsKeyMappingsVm _vm = new();

    public OptionsKeyboardMappingsPage()
    {
        InitializeComponent();
    }

    public string SearchContents { get; set; }

    public void Populate()
    {
        // Binds to the live collection, so grid edits change the containers that SaveSettings
        // reads.
        GridView.ItemsSource = _vm.KeyToCommand;
    }

    public void SaveSettings()
    {
        // The global list is replaced with new KeyToCommand objects in the grid's row order.
        HeliumGlobal.Instance.KeyToCommands.Clear();
        foreach (var keyToCommand in _vm.KeyToCommand)
        {
            HeliumGlobal.Instance.KeyToCommands.Add(new Models.Types.KeyToCommand
            {
                Key = keyToCommand.Key,
                Modifier = keyToCommand.Modifier,
                Command = keyToCommand.Command,
            });
        }
    }
}
