/*
 * Action kinds with Undefined at 0 as the default; the rest run from 1 to 18 in declaration order,
 * so reordering renumbers them.
 */
namespace Helium.App.Features.ActionManager;

public enum ActionManagerActionType
{
    Undefined,
    AddModifyField,
    RemoveField,
    RemoveTags,
    RemoveAllTags,
    FormatAllFields,
    SwitchFields,
    CopyField,
    CalculateBpm,
    CalculateBpmAndTemperature,
    CalculateAcoustId,
    AppendToField,
    ReplaceTextInField,
    CapitalizeField,
    RunScript,
    RenameFiles,
    CalculateAlbumGain,
    CalculateTrackGain,
    CalculateMusicKey
}
