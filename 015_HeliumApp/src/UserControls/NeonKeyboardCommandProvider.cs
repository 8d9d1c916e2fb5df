using System.Collections.Generic;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Helium.App.UserControls;

/// <summary>
/// The track grids' keys: Ctrl+Up/Down/Home/End move the selected tracks with the view model's
/// move commands, Delete runs its delete command; while a cell is edited (IsEditing) and for
/// every other key the grid's own handling applies.
/// </summary>
public class NeonKeyboardCommandProvider : DefaultKeyboardCommandProvider
{
    public NeonKeyboardCommandProvider(GridViewDataControl grid) : base(grid)
    {
    }

    public ICommand MoveUpCommand { get; set; }

    public ICommand MoveDownCommand { get; set; }

    public ICommand MoveFirstCommand { get; set; }

    public ICommand MoveLastCommand { get; set; }

    public ICommand DeleteCommand { get; set; }

    public bool IsEditing { get; set; }

    public override IEnumerable<ICommand> ProvideCommandsForKey(Key key)
    {
        if (!IsEditing)
        {
            var ctrl = Keyboard.Modifiers.HasFlag(ModifierKeys.Control);
            var command = key switch
            {
                Key.Up when ctrl => MoveUpCommand,
                Key.Down when ctrl => MoveDownCommand,
                Key.Home when ctrl => MoveFirstCommand,
                Key.End when ctrl => MoveLastCommand,
                Key.Delete => DeleteCommand,
                _ => null
            };
            if (command != null)
            {
                return [command];
            }
        }

        return base.ProvideCommandsForKey(key);
    }
}
