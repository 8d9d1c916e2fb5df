/*
 * Builds a fixed list of action types, each paired with a display name. The constructor fills
 * AvailableActions in three steps (a collection expression, one Add and one AddRange), and the
 * list keeps that insertion order, giving 18 entries from AddModifyField to CalculateMusicKey.
 */
using System.Collections.Generic;

namespace Helium.App.Features.ActionManager;

public class ActionManagerEngine
{
    /// <summary>
    /// Each new engine builds its own list of new objects, so edits to one instance's
    /// AvailableActions never reach another.
    /// </summary>
    public ActionManagerEngine()
    {
        // This collection expression is target-typed to List<ActionManagerAction> and creates the
        // list holding the first eight entries, AddModifyField through CalculateBpm.
        AvailableActions =
        [
            new ActionManagerAction
            {
                // Display names need not match enum member names: RemoveTags is labelled "Remove
                // tag" and FormatAllFields "Format tags with capitalizer".
                ActionType = ActionManagerActionType.AddModifyField,
                DisplayName = "Add/modify field"
            },
            new ActionManagerAction
            {
                ActionType = ActionManagerActionType.RemoveField,
                DisplayName = "Remove field"
            },
            new ActionManagerAction
            {
                ActionType = ActionManagerActionType.RemoveTags,
                DisplayName = "Remove tag"
            },
            new ActionManagerAction
            {
                ActionType = ActionManagerActionType.RemoveAllTags,
                DisplayName = "Remove all tags"
            },
            new ActionManagerAction
            {
                ActionType = ActionManagerActionType.FormatAllFields,
                DisplayName = "Format tags with capitalizer"
            },
            new ActionManagerAction
            {
                ActionType = ActionManagerActionType.SwitchFields,
                DisplayName = "Switch fields"
            },
            new ActionManagerAction
            {
                ActionType = ActionManagerActionType.CopyField,
                DisplayName = "Copy field"
            },
            new ActionManagerAction
            {
                ActionType = ActionManagerActionType.CalculateBpm,
                DisplayName = "Calculate Bpm"
            }
        ];
        // This is appended as the ninth entry, so CalculateBpmAndTemperature sits directly after
        // CalculateBpm and before CalculateAcoustId.
        AvailableActions.Add(new ActionManagerAction
        {
            ActionType = ActionManagerActionType.CalculateBpmAndTemperature,
            DisplayName = "Calculate BPM & Temperature"
        });

        // These nine follow in written order, for 18 in total; inserting an action earlier shifts
        // the index of every later one.
        AvailableActions.AddRange([
            new ActionManagerAction
            {
                ActionType = ActionManagerActionType.CalculateAcoustId,
                DisplayName = "Calculate AcoustId"
            },
            new ActionManagerAction
            {
                ActionType = ActionManagerActionType.AppendToField,
                DisplayName = "Append to field"
            },
            new ActionManagerAction
            {
                ActionType = ActionManagerActionType.ReplaceTextInField,
                DisplayName = "Replace text in field"
            },
            new ActionManagerAction
            {
                ActionType = ActionManagerActionType.CapitalizeField,
                DisplayName = "Capitalize field"
            },
            new ActionManagerAction
            {
                ActionType = ActionManagerActionType.RunScript,
                DisplayName = "Run script"
            },
            new ActionManagerAction
            {
                ActionType = ActionManagerActionType.RenameFiles,
                DisplayName = "Rename files"
            },
            new ActionManagerAction
            {
                ActionType = ActionManagerActionType.CalculateAlbumGain,
                DisplayName = "Calculate album gain"
            },
            new ActionManagerAction
            {
                ActionType = ActionManagerActionType.CalculateTrackGain,
                DisplayName = "Calculate track gain"
            },
            new ActionManagerAction
            {
                ActionType = ActionManagerActionType.CalculateMusicKey,
                DisplayName = "Calculate music key"
            }
        ]);
    }

    /// <summary>
    /// The private setter blocks replacing the list from outside, but the List stays mutable, so
    /// callers can still add, remove or reorder actions.
    /// </summary>
    public List<ActionManagerAction> AvailableActions { get; private set; }
}
