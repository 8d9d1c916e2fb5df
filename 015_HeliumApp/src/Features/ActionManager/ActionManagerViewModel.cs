/*
 * Backs the action manager dialog. Its template holds an ordered, editable list of action holders.
 * The commands add, edit, reorder, remove and clear that list, save it as JSON, load it back from
 * JSON, and finally run it as a script. ParseActionJson turns stored JSON into concrete holder
 * types, and SaveCommand writes the matching JSON through ToBaseAction. The view supplies ListBox
 * and the four callback actions, and the commands report progress, rebinding and closing back to
 * the view through those callbacks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.Json;
using Helium.App.Dialogs;
using Helium.App.Features.ActionManager.Holders;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Infrastructure.Events;
using Helium.App.Models.Helpers;
using Telerik.Windows.Controls;

namespace Helium.App.Features.ActionManager;

public class ActionManagerViewModel : ViewModelBase
{

    #region fields
    private ActionManagerTemplate _template;
    /// <summary>
    /// Set by the view to close its window. RunScriptCommand invokes it after showing the result
    /// message, whether the run succeeded or threw.
    /// </summary>
    public Action CloseAction { get; set; }

    /// <summary>
    /// Invoked after LoadCommand replaces SelectedActions with a new collection, so the view can
    /// point its list at the new instance.
    /// </summary>
    public Action RebindAction { get; set; }

    /// <summary>
    /// True shows the progress display and false hides it. RunScriptCommand calls it after an
    /// await, so the receiver may be called off the UI thread.
    /// </summary>
    public Action<bool> ShowProgressAction { get; set; }

    /// <summary>
    /// Receives each progress text reported by the script run.
    /// </summary>
    public Action<string> UpdateProgressTextAction { get; set; }

    #endregion

    #region commands

    public RelayCommand LoadCommand { get; }

    public RelayCommand SaveCommand { get; }

    public RelayCommand AddCommand { get; }

    public RelayCommand EditCommand { get; }

    public RelayCommand RunScriptCommand { get; }

    public RelayCommand MoveUpCommand { get; }

    public RelayCommand MoveDownCommand { get; }

    public RelayCommand ClearCommand { get; }

    public RelayCommand RemoveCommand { get; }

    #endregion

    #region properties

    /// <summary>
    /// Kept in step with the list selection by the view. EditCommand and RemoveCommand act on it
    /// and are disabled while it is null.
    /// </summary>
    public IActionManagerHolder SelectedItem { get; set; }

    /// <summary>
    /// Set by the view. The move commands and EditCommand read the selection and its index from
    /// this control rather than from SelectedItem.
    /// </summary>
    public System.Windows.Controls.ListBox ListBox { get; set; }


    public ActionManagerTemplate Template
    {
        get => _template;
        set
        {
            _template = value;
            OnPropertyChanged(() => Template);
        }
    }

    #endregion

    #region functions

    /// <summary>
    /// Expects a JSON array of base holders and converts each one to the concrete holder class for
    /// its ActionType, keeping the array order. Types with no case here are dropped without error,
    /// so the result can be shorter than the array.
    /// </summary>
    public static List<IActionManagerHolder> ParseActionJson(string json)
    {
        var actionHolders = JsonSerializer.Deserialize<List<ActionHolderBase>>(json);
        var result = new List<IActionManagerHolder>();
        foreach (var actionHolder in actionHolders)
        {
            switch (actionHolder.ActionType)
            {
                case ActionManagerActionType.AddModifyField:
                    result.Add(actionHolder.FromBaseAction<AddModifyFieldActionHolder>());
                    break;
                case ActionManagerActionType.CopyField:
                    result.Add(actionHolder.FromBaseAction<CopyFieldActionHolder>());
                    break;
                case ActionManagerActionType.FormatAllFields:
                    result.Add(actionHolder.FromBaseAction<FormatAllFieldsHolder>());
                    break;
                // RemoveAllTags and RemoveTags both produce a RemoveTagsActionHolder.
                case ActionManagerActionType.RemoveAllTags:
                    result.Add(actionHolder.FromBaseAction<RemoveTagsActionHolder>());
                    break;
                case ActionManagerActionType.RemoveField:
                    result.Add(actionHolder.FromBaseAction<RemoveFieldActionHolder>());
                    break;
                case ActionManagerActionType.SwitchFields:
                    result.Add(actionHolder.FromBaseAction<SwitchFieldsHolder>());
                    break;
                case ActionManagerActionType.AppendToField:
                    result.Add(actionHolder.FromBaseAction<AppendtoFieldActionHolder>());
                    break;
                case ActionManagerActionType.CapitalizeField:
                    result.Add(actionHolder.FromBaseAction<CapitalizeFieldActionHolder>());
                    break;
                case ActionManagerActionType.ReplaceTextInField:
                    result.Add(actionHolder.FromBaseAction<ReplaceTextInFieldHolder>());
                    break;
                case ActionManagerActionType.RemoveTags:
                    result.Add(actionHolder.FromBaseAction<RemoveTagsActionHolder>());
                    break;
                case ActionManagerActionType.RunScript:
                    result.Add(actionHolder.FromBaseAction<RunScriptActionHolder>());
                    break;
                case ActionManagerActionType.RenameFiles:
                    result.Add(actionHolder.FromBaseAction<RenameFilesActionHolder>());
                    break;
                case ActionManagerActionType.CalculateAlbumGain:
                    result.Add(actionHolder.FromBaseAction<CalculateAlbumGainHolder>());
                    break;
                case ActionManagerActionType.CalculateTrackGain:
                    result.Add(actionHolder.FromBaseAction<CalculateTrackGainHolder>());
                    break;
                case ActionManagerActionType.CalculateBpmAndTemperature:
                    result.Add(actionHolder.FromBaseAction<CalculateBpmAndTemperatureHolder>());
                    break;
                case ActionManagerActionType.CalculateMusicKey:
                    result.Add(actionHolder.FromBaseAction<CalculateMusicKeyActionHolder>());
                    break;
                case ActionManagerActionType.CalculateBpm:
                    result.Add(actionHolder.FromBaseAction<CalculateBpmActionHolder>());
                    break;
                case ActionManagerActionType.CalculateAcoustId:
                    result.Add(actionHolder.FromBaseAction<CalculateAcoustIdHolder>());
                    break;
            }
        }

        return result;
    }
    
    #endregion

    #region constructors

    public ActionManagerViewModel()
    {
        _template = new ActionManagerTemplate();

        // Runs the template's script while progress is shown. The command is enabled only while at
        // least one action is in the list.
        RunScriptCommand = new RelayCommand(
            async (o) =>
            {
                ShowProgressAction?.Invoke(true);
                var res = false;
                try
                {
                    var r = await ActionExecutor.RunScript(_template.GetScript(), null, (text) =>
                    {
                        UpdateProgressTextAction?.Invoke(text);
                    });
                    
                    res = r;
                    
                }
                catch (Exception e)
                {
                    // After an exception, res stays false, so the message below shows
                    // ActionExecutor.ErrorMessage instead of the success text.
                    ShowProgressAction?.Invoke(false);
                    ServiceLocator.Instance.Log.Error($"Run AM: {e.Message} st:{e.StackTrace}");
                }
                    
                // The message box and the hiding of progress are marshalled to the UI thread
                // because this code runs after an await. CloseAction then runs even when the run
                // failed.
                GeneralAppHelpers.InvokeOnUiThread(() =>
                {
                    Dialogs.MessageBoxWindow.ShowMessage(res ? "Action executed with no issues" : ActionExecutor.ErrorMessage, "");
                    ShowProgressAction?.Invoke(false);
                });

                CloseAction?.Invoke();
            },
            () => _template.SelectedActions.Count > 0);

        SaveCommand = new RelayCommand(
            (o) =>
            {
                var file = string.Empty;
                var id = -1;
                // The id returned by the dialog decides the branch below. Any value other than -1
                // updates that stored template, while -1 saves a new one under filename.
                var filename = SaveTemplateDialog.SaveTemplate(Models.Types.TemplateType.ActionManager, file, out id);

                // A null or empty filename skips saving entirely.
                if ((!string.IsNullOrEmpty(filename)))
                {
                    var fromGen = ServiceLocator.Instance.Resolve<Core.Utils.IFromGenerator>();
                    var business = Business.GeneralBusiness.GeneralBusinessFactory(ServiceLocator.Instance.Resolve<Abstractions.Interfaces.IConnectionProps>(),
                        ServiceLocator.Instance.Log, fromGen);
                    // Each holder is reduced to its base form so the JSON array has the shape that
                    // ParseActionJson reads back.
                    var actionHolders = new List<ActionHolderBase>();
                    foreach (var action in _template.SelectedActions)
                    {
                        actionHolders.Add(action.ToBaseAction());
                    }

                    var json = JsonSerializer.Serialize(actionHolders);
                    if (id != -1)
                    {
                        business.UpdateTemplate(id, json);
                    }
                    else
                    {
                        business.SaveTemplate(filename, Models.Types.TemplateType.ActionManager, json);
                    }
                }
            });

        LoadCommand = new RelayCommand(
            (o) =>
            {
                var js = LoadTemplateDialog.LoadTemplate(Models.Types.TemplateType.ActionManager);
                if (!string.IsNullOrEmpty(js))
                {
                    // This assigns a new collection instead of refilling the old one, so
                    // RebindAction must run for the list to show the loaded actions.
                    _template.SelectedActions =
                        new ObservableCollection<IActionManagerHolder>(ParseActionJson(js));
                    RebindAction?.Invoke();
                }
            });

        AddCommand = new RelayCommand(
            (o) =>
            {
                var holder = AddEditActionWindow.SelectAction(false);
                // A cancelled dialog adds nothing. Otherwise the new action goes to the end of the
                // list.
                if (!holder.Cancelled) Template.SelectedActions.Add(holder);
            });

        EditCommand = new RelayCommand(
            (o) =>
            {
                var newHolder = AddEditActionWindow.SelectAction(true, SelectedItem);
                if (!newHolder.Cancelled)
                {
                    // The position comes from ListBox.SelectedItem, and the edited holder replaces
                    // the old one in place, keeping its order. If the item is not found, the edit
                    // is discarded.
                    var index = _template.SelectedActions.IndexOf((IActionManagerHolder)ListBox.SelectedItem);
                    if (index != -1) _template.SelectedActions[index] = newHolder;
                }
            }, 
            () => SelectedItem != null);

        MoveUpCommand = new RelayCommand(
            (o) =>
            {
                if (ListBox?.SelectedItem != null)
                {
                    var index = _template.SelectedActions.IndexOf((IActionManagerHolder)ListBox.SelectedItem);
                    // CanExecute guarantees index > 0, so index - 1 is valid. For example, an item
                    // at index 2 ends up at 1 and is reselected there, so repeated clicks keep
                    // moving the same action.
                    _template.SelectedActions.MoveUp([index]);
                    ListBox.SelectedItem = _template.SelectedActions[index - 1];
                    ListBox.Focus();
                }
            },
            () => ListBox?.SelectedItem != null && _template.SelectedActions.IndexOf((IActionManagerHolder)ListBox.SelectedItem) > 0);

        MoveDownCommand = new RelayCommand(
            (o) =>
            {
                if (ListBox?.SelectedItem != null)
                {
                    var index = _template.SelectedActions.IndexOf((IActionManagerHolder)ListBox.SelectedItem);
                    _template.SelectedActions.MoveDown([index]);
                    // CanExecute keeps index below Count - 1. For example, with 4 actions and the
                    // item at index 2, it moves to 3 and is reselected there.
                    ListBox.SelectedItem = _template.SelectedActions[index + 1];
                    ListBox.Focus();
                }
            },
            () => ListBox?.SelectedItem != null && _template.SelectedActions.IndexOf((IActionManagerHolder)ListBox.SelectedItem) < _template.SelectedActions.Count - 1);

        ClearCommand = new RelayCommand(
            (o) =>
            {
                // Empties the existing collection in place, so the list binding stays valid, and
                // RunScriptCommand's condition then fails.
                _template.SelectedActions.Clear();
            });

        RemoveCommand = new RelayCommand(
            (o) =>
            {
                _template.SelectedActions.Remove(SelectedItem);
            },
            () => SelectedItem != null);

    }
    #endregion


    /// <summary>
    /// Builds the script from the current template on each read.
    /// </summary>
    public string GetScript => _template.GetScript();
}
