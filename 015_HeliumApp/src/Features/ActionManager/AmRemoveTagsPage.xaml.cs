/*
 * Edits the options of a remove-tags action. The combo box shows display names, while _tagTypes
 * holds the enum values in the same order. The selected index therefore maps straight back to a
 * value in both Populate and GetHolder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Helium.App.Features.ActionManager.Holders;

namespace Helium.App.Features.ActionManager;

/// <summary>
/// Options of "remove tags": the tag type to delete from the files.
/// </summary>
public partial class AmRemoveTagsPage : Page, IActionPage
{
    /// <summary>
    /// Undefined is left out so it cannot be chosen. This list's order defines the combo box
    /// indices.
    /// </summary>
    private readonly List<ActionDeleteTagTypes> _tagTypes =
        Enum.GetValues<ActionDeleteTagTypes>().Where(x => x != ActionDeleteTagTypes.Undefined).ToList();

    public AmRemoveTagsPage()
    {
        InitializeComponent();
        TagTypeComboBox.ItemsSource = _tagTypes.Select(x => x.ToDisplayName()).ToList();
    }

    public void Populate(IActionManagerHolder holder)
    {
        // IndexOf gives -1 for a type not in the list, such as Undefined. That clears the
        // selection and makes IsValid false.
        TagTypeComboBox.SelectedIndex = _tagTypes.IndexOf(holder.DeleteTagType);
    }

    public IActionManagerHolder GetHolder()
    {
        // Indexing with SelectedIndex -1 throws, so this relies on IsValid being true.
        return new RemoveTagsActionHolder
        {
            ActionType = ActionManagerActionType.RemoveTags,
            DeleteTagType = _tagTypes[TagTypeComboBox.SelectedIndex]
        };
    }

    public bool IsValid => TagTypeComboBox.SelectedIndex >= 0;

    public Action RefreshUi { get; set; }

    private void Selection_OnChanged(object sender, SelectionChangedEventArgs e)
    {
        RefreshUi?.Invoke();
    }
}
