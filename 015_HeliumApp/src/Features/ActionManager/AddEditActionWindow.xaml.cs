/*
 * A modal dialog for picking an action type and editing its options, returned to the caller as an
 * action holder. The combo box lists the engine's available actions, and each selection change
 * runs EmbedPage, which shows the matching options page in the frame and records it as the active
 * page. Every page's RefreshUi event is wired to UpdateUi, so the OK button follows the active
 * page's IsValid. SelectAction is the entry point: in edit mode it fills the dialog from an
 * existing holder, then shows it modally and, only on OK, asks GetHolderData for the result.
 * Window placement is restored on load and saved just before closing.
 */
using Helium.App.Features.ActionManager.Holders;
using Helium.App.Helpers;
using Helium.App.UserControls;
using System;
using System.Linq;
using System.Windows;

namespace Helium.App.Features.ActionManager;

public partial class AddEditActionWindow
{
    /// <summary>
    /// Supplies AvailableActions; its order sets the combo box indices that Populate relies on when
    /// it selects an existing action by index.
    /// </summary>
    private readonly ActionManagerEngine _engine = new();

    /// <summary>
    /// Null until the first selection change runs EmbedPage; UpdateUi and the refresh at the end of
    /// EmbedPage dereference it.
    /// </summary>
    private IActionPage? _activePage;

    /// <summary>
    /// Each page is created once per dialog and reused, so when the user switches away from an
    /// action type and back, the same page instance, with whatever was entered in it, is shown
    /// again.
    /// </summary>
    private readonly AmAddModifyFieldPage _amAddModifyFieldPage = new();
    private readonly AmRemoveFieldPage _amRemoveFieldPage = new();
    private readonly AmRemoveTagsPage _amRemoveTagsPage = new();
    /// <summary>
    /// One shared page for every action type that has no options, such as Undefined, RemoveAllTags
    /// and the Calculate types.
    /// </summary>
    private readonly AmBlankOptionPage _amBlankOptionPage = new();
    private readonly AmSwitchFieldPage _amSwitchFieldPage = new();
    private readonly AmCopyFieldPage _amCopyFieldPage = new();
    private readonly AppendToFieldPage _amAppendToFieldPage = new();
    private readonly AmReplaceTextInFieldPage _amReplaceTextInFieldPage = new();
    private readonly CapitalizeFieldActionPage _amCapitalizeFieldActionPage = new();
    private readonly AmRunScriptPage _amRunScriptPage = new();
    private readonly AmRenameFilesPage _amRenameFilesPage = new();

    public AddEditActionWindow()
    {
        InitializeComponent();
        // Owning the dialog by the main window keeps it on top of that window while it is open.
        Owner = (System.Windows.Application.Current.MainWindow as Window)!;

        // Setting ItemsSource does not call EmbedPage by itself; a page is embedded only when the
        // selection changes.
        ActionComboBox.ItemsSource = _engine.AvailableActions;

        // Whichever page raises RefreshUi, including the raise at the end of EmbedPage, the OK
        // button is recomputed from the active page.
        _amAddModifyFieldPage.RefreshUi += UpdateUi;
        _amRemoveFieldPage.RefreshUi += UpdateUi;
        _amRemoveTagsPage.RefreshUi += UpdateUi;
        _amBlankOptionPage.RefreshUi += UpdateUi;
        _amSwitchFieldPage.RefreshUi += UpdateUi;
        _amCopyFieldPage.RefreshUi += UpdateUi;
        _amAppendToFieldPage.RefreshUi += UpdateUi;
        _amReplaceTextInFieldPage.RefreshUi += UpdateUi;
        _amCapitalizeFieldActionPage.RefreshUi += UpdateUi;
        _amRunScriptPage.RefreshUi += UpdateUi;
        _amRenameFilesPage.RefreshUi += UpdateUi;
    }

    private void UpdateUi()
    {
        // Reads the active page's validity, not the sender's, so a refresh raised by a hidden page
        // still reflects the page on screen.
        OkButton.IsEnabled = _activePage!.IsValid;
    }

    /// <summary>
    /// The holder is read only when editMode is true. A holder is returned in every case, but when
    /// the dialog was not confirmed it is a placeholder with Cancelled set, so callers must check
    /// Cancelled rather than the holder's type.
    /// </summary>
    public static IActionManagerHolder SelectAction(bool editMode, IActionManagerHolder holder = null)
    {
        var win = new AddEditActionWindow { Header = editMode ? TranslationHelper.GetString("EditAction") : TranslationHelper.GetString("AddAction") };

        if(editMode)
        {
            // Done before ShowDialog: setting the combo index inside Populate raises
            // SelectionChanged, so EmbedPage has already shown the right page before that page's
            // Populate fills it.
            win.Populate(holder);
        }

        win.ShowDialog();

        // DialogResult is a nullable bool; closing through the title bar leaves it unset and is
        // handled like Cancel.
        if(win.DialogResult == true)
        {
            return win.GetHolderData();
        }

        return new AddModifyFieldActionHolder()
        {
            Cancelled = true,
        };
    }

    private void Populate(IActionManagerHolder holder)
    {
        // The first action whose ActionType matches the holder's wins; the same list backs the
        // combo box, so its index is the combo index.
        var action = _engine.AvailableActions.FirstOrDefault(x => x.ActionType == holder.ActionType);
        var index = _engine.AvailableActions.IndexOf(action!);

        ActionComboBox.SelectedIndex = index;

        // Only types with their own options page are filled in; option-less types fall through,
        // because the blank page holds no values.
        switch(action!.ActionType)
        {
            case ActionManagerActionType.AddModifyField:
                _amAddModifyFieldPage.Populate(holder);
                break;
            case ActionManagerActionType.CopyField:
                _amCopyFieldPage.Populate(holder);
                break;
            case ActionManagerActionType.RemoveField:
                _amRemoveFieldPage.Populate(holder);
                break;
            case ActionManagerActionType.RemoveTags:
                _amRemoveTagsPage.Populate(holder);
                break;
            case ActionManagerActionType.SwitchFields:
                _amSwitchFieldPage.Populate(holder);
                break;
            case ActionManagerActionType.AppendToField:
                _amAppendToFieldPage.Populate(holder);
                break;
            case ActionManagerActionType.ReplaceTextInField:
                _amReplaceTextInFieldPage.Populate(holder);
                break;
            case ActionManagerActionType.CapitalizeField:
                _amCapitalizeFieldActionPage.Populate(holder);
                break;
            case ActionManagerActionType.RunScript:
                _amRunScriptPage.Populate(holder);
                break;
            case ActionManagerActionType.RenameFiles:
                _amRenameFilesPage.Populate(holder);
                break;
        }
    }

    private void EmbedPage()
    {
        // The selected item's ActionType decides both which page is shown and, later in
        // GetHolderData, which holder is built.
        var id = ((ActionManagerAction)ActionComboBox.SelectedItem).ActionType;
        switch (id)
        {
            // Undefined and every action without settings share the blank page, so, for example,
            // choosing CalculateBpm shows the blank page.
            case ActionManagerActionType.Undefined:
                ContainerFrame.Navigate(_amBlankOptionPage);
                _activePage = _amBlankOptionPage;
                break;
            case ActionManagerActionType.AddModifyField:
                ContainerFrame.Navigate(_amAddModifyFieldPage);
                _activePage = _amAddModifyFieldPage;
                break;
            case ActionManagerActionType.RemoveField:
                ContainerFrame.Navigate(_amRemoveFieldPage);
                _activePage = _amRemoveFieldPage;
                break;
            case ActionManagerActionType.RemoveTags:
                ContainerFrame.Navigate(_amRemoveTagsPage);
                _activePage = _amRemoveTagsPage;
                break;
            case ActionManagerActionType.RemoveAllTags:
                ContainerFrame.Navigate(_amBlankOptionPage);
                _activePage = _amBlankOptionPage;
                break;
            case ActionManagerActionType.FormatAllFields:
                ContainerFrame.Navigate(_amBlankOptionPage);
                _activePage = _amBlankOptionPage;
                break;
            case ActionManagerActionType.SwitchFields:
                ContainerFrame.Navigate(_amSwitchFieldPage);
                _activePage = _amSwitchFieldPage;
                break;
            case ActionManagerActionType.CopyField:
                ContainerFrame.Navigate(_amCopyFieldPage);
                _activePage = _amCopyFieldPage;
                break;
            case ActionManagerActionType.CalculateBpm:
                ContainerFrame.Navigate(_amBlankOptionPage);
                _activePage = _amBlankOptionPage;
                break;
            case ActionManagerActionType.CalculateBpmAndTemperature:
                ContainerFrame.Navigate(_amBlankOptionPage);
                _activePage = _amBlankOptionPage;
                break;
            case ActionManagerActionType.CalculateAcoustId:
                ContainerFrame.Navigate(_amBlankOptionPage);
                _activePage = _amBlankOptionPage;
                break;
            case ActionManagerActionType.AppendToField:
                ContainerFrame.Navigate(_amAppendToFieldPage);
                _activePage = _amAppendToFieldPage;
                break;
            case ActionManagerActionType.ReplaceTextInField:
                ContainerFrame.Navigate(_amReplaceTextInFieldPage);
                _activePage = _amReplaceTextInFieldPage;
                break;
            case ActionManagerActionType.CapitalizeField:
                ContainerFrame.Navigate(_amCapitalizeFieldActionPage);
                _activePage = _amCapitalizeFieldActionPage;
                break;
            case ActionManagerActionType.RunScript:
                ContainerFrame.Navigate(_amRunScriptPage);
                _activePage = _amRunScriptPage;
                break;
            case ActionManagerActionType.RenameFiles:
                ContainerFrame.Navigate(_amRenameFilesPage);
                _activePage = _amRenameFilesPage;
                break;
            case ActionManagerActionType.CalculateAlbumGain:
                ContainerFrame.Navigate(_amBlankOptionPage);
                _activePage = _amBlankOptionPage;
                break;
            case ActionManagerActionType.CalculateTrackGain:
                ContainerFrame.Navigate(_amBlankOptionPage);
                _activePage = _amBlankOptionPage;
                break;
            case ActionManagerActionType.CalculateMusicKey:
                ContainerFrame.Navigate(_amBlankOptionPage);
                _activePage = _amBlankOptionPage;
                break;
            // An unlisted type leaves the frame and _activePage as they were.
            default:
                break;
        }

        // Raising the new page's RefreshUi reaches UpdateUi, so the OK state switches at once to
        // the new page's validity, e.g. moving from a valid copy page to an unfilled page whose
        // IsValid is false disables OK.
        _activePage!.RefreshUi?.Invoke();
    }

    private void OKButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        // A true result is the only case in which SelectAction reads data from the pages.
        DialogResult = true;
        Close();
    }

    private void CancelButtonBase_OnClick(object sender, RoutedEventArgs e)
    {
        // A false result makes SelectAction return the cancelled placeholder holder.
        DialogResult = false;
        Close();
    }

    /// <summary>
    /// Pages with options build their own holders; option-less types get a fresh holder carrying
    /// only ActionType, and Undefined or any unlisted type yields the cancelled placeholder, the
    /// same as pressing Cancel.
    /// </summary>
    private IActionManagerHolder GetHolderData()
    {
        var id = ((ActionManagerAction)ActionComboBox.SelectedItem).ActionType;
        return id switch
        {
            ActionManagerActionType.Undefined =>
                new AddModifyFieldActionHolder { Cancelled = true },
            ActionManagerActionType.AddModifyField =>
                _amAddModifyFieldPage.GetHolder(),
            ActionManagerActionType.RemoveField =>
                _amRemoveFieldPage.GetHolder(),
            ActionManagerActionType.RemoveTags =>
                _amRemoveTagsPage.GetHolder(),
            ActionManagerActionType.RemoveAllTags =>
                new RemoveAllTagsActionHolder { ActionType = ActionManagerActionType.RemoveAllTags },
            ActionManagerActionType.FormatAllFields =>
                new FormatAllFieldsHolder { ActionType = ActionManagerActionType.FormatAllFields },
            ActionManagerActionType.SwitchFields =>
                _amSwitchFieldPage.GetHolder(),
            ActionManagerActionType.CopyField =>
                _amCopyFieldPage.GetHolder(),
            ActionManagerActionType.CalculateBpm =>
                new CalculateBpmActionHolder { ActionType = ActionManagerActionType.CalculateBpm },
            ActionManagerActionType.CalculateBpmAndTemperature =>
                new CalculateBpmAndTemperatureHolder { ActionType = ActionManagerActionType.CalculateBpmAndTemperature },
            ActionManagerActionType.CalculateAcoustId =>
                new CalculateAcoustIdHolder { ActionType = ActionManagerActionType.CalculateAcoustId },
            ActionManagerActionType.AppendToField =>
                _amAppendToFieldPage.GetHolder(),
            ActionManagerActionType.ReplaceTextInField =>
                _amReplaceTextInFieldPage.GetHolder(),
            ActionManagerActionType.CapitalizeField =>
                _amCapitalizeFieldActionPage.GetHolder(),
            ActionManagerActionType.RunScript =>
                _amRunScriptPage.GetHolder(),
            ActionManagerActionType.RenameFiles =>
                _amRenameFilesPage.GetHolder(),
            ActionManagerActionType.CalculateAlbumGain =>
                new CalculateAlbumGainHolder { ActionType = ActionManagerActionType.CalculateAlbumGain },
            ActionManagerActionType.CalculateTrackGain =>
                new CalculateTrackGainHolder { ActionType = ActionManagerActionType.CalculateTrackGain },
            ActionManagerActionType.CalculateMusicKey =>
                new CalculateMusicKeyActionHolder() { ActionType = ActionManagerActionType.CalculateMusicKey },
            _ =>
                new AddModifyFieldActionHolder { Cancelled = true }
        };
    }

    private void ActionComboBox_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
        // Runs for user choices and for the programmatic SelectedIndex set in Populate alike.
        EmbedPage();
    }

    private void AddEditActionWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
        // Restores the size and position saved by the preview-close handler below.
        GeneralAppHelpers.RestoreWindowState(this);
    }

    private void AddEditActionWindow_OnPreviewClosed(object sender, Telerik.Windows.Controls.WindowPreviewClosedEventArgs e)
    {
        // Saved in PreviewClosed, before the window closes, so the next dialog opens with the same
        // placement.
        GeneralAppHelpers.SaveWindowState(this);
    }
}
