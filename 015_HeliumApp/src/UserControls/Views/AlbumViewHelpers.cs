/*
 * Turns album-view menu clicks and menu-building requests into calls on an AlbumViewModel's
 * commands. Three lookup methods each build a fresh map from a key to commands read from the view
 * model at call time; the key is a numeric menu Tag, a designer action, or a string name. The menu
 * builders fill Telerik context menus. The options menu clears itself, then adds settings,
 * grouping, group-jump and collection entries in a fixed order. It reads the shared grouping mode
 * from HeliumGlobal and the collection list from the ServiceLocator's album business object, while
 * the caller supplies the click handlers for grouping and group jumps.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Helium.App.Dialogs;
using Helium.App.Features.AlbumDetailsOptions;
using Helium.App.Features.ContextMenuDesigner;
using Helium.App.Features.Options.Views;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.ViewModels;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Helium.Models;

namespace Helium.App.UserControls.Views;

public static class AlbumViewHelpers
{
    /// <summary>
    /// Dispatches a click from a RadMenuItem whose Tag selects the action; if sender is not a
    /// RadMenuItem, the cast throws InvalidCastException. Two integer tags are handled here and
    /// return early. Every other tag, including a non-integer one, is passed on with the album id
    /// and the code-to-command map.
    /// </summary>
    public static async Task MenuClickHandler(object sender, AlbumViewModel vm, HeliumAlbum activeAlbum)
    {
        // Codes 25 to 27 and 29 to 42 have no entry; code 28 is in the map and is also handled
        // directly below.
        var commandByAction = new Dictionary<int, RelayCommand>
        {
            { 0, vm.EnqueueNextCommand },
            { 1, vm.EnqueueLastCommand },
            { 2, vm.TagEditorCommand },
            { 3, vm.ChangePictureCommand },
            { 4, vm.ViewOriginalCommand },
            { 5, vm.DeleteCommand },
            { 6, null },
            { 7, vm.AddToPlaylistCommand },
            { 8, vm.DownloadAlbumPictureCommand },
            { 9, vm.BrowseFolderInMeCommand },
            { 10, vm.ClearPictureCommand },
            { 11, vm.RenameAlbumCommand },
            { 12, vm.SaveAlbumPictureToTagsCommand },
            { 13, vm.NewCollectionCommand },
            { 14, vm.EditReviewCommand },
            { 15, vm.ToggleMultiselectCommand },
            { 16, vm.SelectAllCommand },
            { 17, vm.SelectNoneCommand },
            { 18, vm.LoadAlbumPictureFromTagsCommand },
            { 19, vm.AssignAlbumToVolumeCommand },
            { 20, vm.ResetAlbumVolumeCommand },
            { 21, vm.FileSyncCommand },
            { 22, vm.ExecScriptCommand },
            { 23, vm.BrowseSelectedCommand },
            { 24, vm.ChangeSortOrderCommand },
            { 28, vm.SelectColumnsCommand },
            { 43, vm.MoveToAlbumCommand },
        };
        // With no active album, the id passed on is -1.
        var albumId = activeAlbum?.AlbumId ?? -1;
        var controlActionObject = ((RadMenuItem)sender).Tag;
        // Launch Window
        if (controlActionObject is int actionCode)
        {
            // Code 44 opens the album view settings window instead of running a view-model
            // command.
            if (actionCode == 44)
            {
                AlbumViewSettingsWindow.ShowAlbumViewSettingsWindow();
                return;
            }

            // Code 28 executes SelectColumnsCommand with a null parameter and returns, so the
            // general handler never receives this code even though the map holds it.
            if (actionCode == 28)
            {
                vm.SelectColumnsCommand.Execute(null);
                return;
            }
        }
        // Reached for every tag except int 44 and 28; for example, Tag 5 arrives here alongside
        // the map entry for DeleteCommand.
        await GeneralAppHelpers.HandleAlbumMenu(controlActionObject, albumId, commandByAction);
    }

    /// <summary>
    /// Maps context menu designer actions to the view model's commands. A new dictionary is built
    /// on every call, so a caller can change it without affecting later calls.
    /// </summary>
    public static Dictionary<CustomContextMenuItemAction, RelayCommand> GetCommands(AlbumViewModel vm)
    {
        var commandByAction = new Dictionary<CustomContextMenuItemAction, RelayCommand>
        {
            { CustomContextMenuItemAction.EditTags, vm.TagEditorCommand },
            { CustomContextMenuItemAction.ChangeArtistSortOrder, vm.ChangeSortOrderCommand },
            { CustomContextMenuItemAction.EditAlbumReview, vm.EditReviewCommand},
            { CustomContextMenuItemAction.Rename, vm.RenameAlbumCommand },
            { CustomContextMenuItemAction.QueueNext, vm.EnqueueNextCommand },
            { CustomContextMenuItemAction.QueueLast, vm.EnqueueLastCommand },
            { CustomContextMenuItemAction.AddToPlaylist, vm.AddToPlaylistCommand },
            { CustomContextMenuItemAction.AlbumCollections, vm.NewCollectionCommand },
            { CustomContextMenuItemAction.ChangePicture, vm.ChangePictureCommand },
            { CustomContextMenuItemAction.DownloadPicture, vm.DownloadAlbumPictureCommand },
            { CustomContextMenuItemAction.ViewOriginalPicture, vm.ViewOriginalCommand },
            { CustomContextMenuItemAction.RemovePicture, vm.ClearPictureCommand },
            { CustomContextMenuItemAction.SaveAlbumPictureToTags, vm.SaveAlbumPictureToTagsCommand},
            { CustomContextMenuItemAction.LoadAlbumPictureFromTags, vm.LoadAlbumPictureFromTagsCommand},
            { CustomContextMenuItemAction.EnableMultiSelect, vm.ToggleMultiselectCommand},
            { CustomContextMenuItemAction.SelectAll, vm.SelectAllCommand},
            { CustomContextMenuItemAction.SelectNone, vm.SelectNoneCommand},
            { CustomContextMenuItemAction.AddToSynchronization, vm.FileSyncCommand},
            { CustomContextMenuItemAction.Scripts, vm.ExecScriptCommand },
            { CustomContextMenuItemAction.AssignToVolume, vm.AssignAlbumToVolumeCommand},
            { CustomContextMenuItemAction.ClearAssignedVolumes, vm.ResetAlbumVolumeCommand},
            { CustomContextMenuItemAction.MoveToAlbum, vm.MoveToAlbumCommand},
            { CustomContextMenuItemAction.Remove, vm.DeleteCommand }
        };
        return commandByAction;
    }

    /// <summary>
    /// Looks up a command by string key and returns null when the key is absent. Keys must match
    /// exactly, and some differ from the property name: the load-picture-from-tags command is under
    /// "LoadAlbumPictureFromTags", and the volume commands are under "AssignToVolume" and
    /// "ResetVolume".
    /// </summary>
    public static RelayCommand CommandByKey(string key, AlbumViewModel vm)
    {
        var registry = new Dictionary<string, RelayCommand>
        {
            ["EnqueueNextCommand"] = vm.EnqueueNextCommand,
            ["EnqueueLastCommand"] = vm.EnqueueLastCommand,
            ["AddToPlaylistCommand"] = vm.AddToPlaylistCommand,
            ["TagEditorCommand"] = vm.TagEditorCommand,
            ["RenameAlbumCommand"] = vm.RenameAlbumCommand,
            ["ChangePictureCommand"] = vm.ChangePictureCommand,
            ["DownloadAlbumPictureCommand"] = vm.DownloadAlbumPictureCommand,
            ["ClearPictureCommand"] = vm.ClearPictureCommand,
            ["ViewOriginalCommand"] = vm.ViewOriginalCommand,
            ["SaveAlbumPictureToTagsCommand"] = vm.SaveAlbumPictureToTagsCommand,
            ["ExploreFolderCommand"] = vm.ExploreFolderCommand,
            ["BrowseFolderInMeCommand"] = vm.BrowseFolderInMeCommand,
            ["DeleteCommand"] = vm.DeleteCommand,
            ["EditReviewCommand"] = vm.EditReviewCommand,
            ["ToggleMultiselectCommand"] = vm.ToggleMultiselectCommand,
            ["SelectAllCommand"] = vm.SelectAllCommand,
            ["SelectNoneCommand"] = vm.SelectNoneCommand,
            ["LoadAlbumPictureFromTags"] = vm.LoadAlbumPictureFromTagsCommand,
            ["NewCollectionCommand"] = vm.NewCollectionCommand,
            ["ChangeCollectionCommand"] = vm.ChangeCollectionCommand,
            ["AssignToVolume"] = vm.AssignAlbumToVolumeCommand,
            ["ResetVolume"] = vm.ResetAlbumVolumeCommand,
            ["SetAlbumRatingCommand"] = vm.SetAlbumRatingCommand
        };

        return registry.TryGetValue(key, out var cmd) ? cmd : null;
    }

    /// <summary>
    /// Builds the collections context menu with the current album collections
    /// </summary>
    public static void BuildCollectionsContextMenu(RadContextMenu contextMenu, AlbumViewModel vm, bool append = false)
    {
        // With append false the menu is rebuilt from scratch; with append true these items follow
        // whatever is already in it.
        if (!append) contextMenu.Items.Clear();

        // -1 is the parameter for "no collection" and is checked when SelectedCollectionIndex is
        // -1. Collection items pass their Id, so SelectedCollectionIndex is compared with
        // collection Ids, not list positions.
        var noCollectionItem = new RadMenuItem
        {
            Header = TranslationHelper.GetString("NoCollection"),
            Command = vm.ChangeCollectionCommand,
            CommandParameter = -1
        };
        if (vm.SelectedCollectionIndex == -1) noCollectionItem.IsChecked = true;
        contextMenu.Items.Add(noCollectionItem);

        // The separator after "no collection" appears only when collections exist, so an empty
        // list gives NoCollection, separator, Manage.
        if (ServiceLocator.Instance.AlbumViewBusiness.AlbumCollectionItems.Count != 0)
            contextMenu.Items.Add(new RadMenuSeparatorItem());

        foreach (var collection in ServiceLocator.Instance.AlbumViewBusiness.AlbumCollectionItems)
        {
            var item = new RadMenuItem
            {
                Header = collection.DisplayName,
                Command = vm.ChangeCollectionCommand,
                CommandParameter = collection.Id
            };
            if (vm.SelectedCollectionIndex == collection.Id) item.IsChecked = true;
            contextMenu.Items.Add(item);
        }

        // This separator is always added before the manage entry.
        contextMenu.Items.Add(new RadMenuSeparatorItem());

        // Manage entry
        var manageItem = new RadMenuItem
        {
            Header = TranslationHelper.GetString("ManageAlbumCollections"),
            Command = GeneralAppHelpers.GetMainWindow.ViewModel.ManageCollectionsCommand,
        };
        contextMenu.Items.Add(manageItem);
    }

    /// <summary>
    /// Builds the collection menu as a dropdown not context menu
    /// </summary>
    public static void BuildCollectionsContextMenuInline(RadContextMenu contextMenu, AlbumViewModel vm)
    {
        // Never clears the menu. Everything goes into one AlbumCollections submenu appended at the
        // end of contextMenu, with the same item order and check rules as the method above.
        var collectionsMenu = new RadMenuItem { Header = TranslationHelper.GetString("AlbumCollections") };
        contextMenu.Items.Add(collectionsMenu);

        var noCollectionItem = new RadMenuItem
        {
            Header = TranslationHelper.GetString("NoCollection"),
            Command = vm.ChangeCollectionCommand,
            CommandParameter = -1
        };
        if (vm.SelectedCollectionIndex == -1) noCollectionItem.IsChecked = true;
        collectionsMenu.Items.Add(noCollectionItem);

        if (ServiceLocator.Instance.AlbumViewBusiness.AlbumCollectionItems.Count != 0)
            collectionsMenu.Items.Add(new RadMenuSeparatorItem());

        foreach (var collection in ServiceLocator.Instance.AlbumViewBusiness.AlbumCollectionItems)
        {
            var item = new RadMenuItem
            {
                Header = collection.DisplayName,
                Command = vm.ChangeCollectionCommand,
                CommandParameter = collection.Id
            };
            if (vm.SelectedCollectionIndex == collection.Id) item.IsChecked = true;
            collectionsMenu.Items.Add(item);
        }

        collectionsMenu.Items.Add(new RadMenuSeparatorItem());

        // Manage entry
        var manageItem = new RadMenuItem
        {
            Header = TranslationHelper.GetString("ManageAlbumCollections"),
            Command = GeneralAppHelpers.GetMainWindow.ViewModel.ManageCollectionsCommand,
        };
        collectionsMenu.Items.Add(manageItem);
    }

    /// <summary>
    /// Builds the context menu tied to the options button
    /// </summary>
    public static void BuildOptionsContextMenu(RadContextMenu contextMenu, AlbumViewModel viewModel, RadRoutedEventHandler scrollToGroupClick, RadRoutedEventHandler changeGrouping, bool ShowVisualFields)
    {
        // The menu is rebuilt from empty each time, so calling this again does not duplicate
        // entries.
        contextMenu.Items.Clear();

        // Settings
        var optionsItem = new RadMenuItem
        {
            Header = TranslationHelper.GetString("Options")
        };
        // The lambda is attached to this item object, so reusing the optionsItem variable below
        // leaves this handler on the first item.
        optionsItem.Click += (_, _) => { AlbumViewSettingsWindow.ShowAlbumViewSettingsWindow(); };
        contextMenu.Items.Add(optionsItem);
        contextMenu.Items.Add(new RadMenuSeparatorItem());

        // Visual field Options
        if (ShowVisualFields)
        {
            // This entry and its separator are added only when ShowVisualFields is true.
            optionsItem = new RadMenuItem { Header = TranslationHelper.GetString("VisualFields_ENDINGDOTS") };
            optionsItem.Click += (_, _) => { AlbumDetailsOptionsWindow.ShowOptions(); };
            contextMenu.Items.Add(optionsItem);
            contextMenu.Items.Add(new RadMenuSeparatorItem());
        }

        // After the settings block the order is: Grouping submenu, then a separator and the Groups
        // submenu only when grouped, then collections. Without premium, a disabled notice stands
        // in for the collections submenu, and when the view is not grouped no separator precedes
        // that last entry.
        AddGrouingItems(contextMenu, changeGrouping);
        AddGroups(contextMenu, viewModel, scrollToGroupClick);

        // Collections
        if (GeneralAppHelpers.IsPremiumVersion)
            BuildCollectionsContextMenuInline(contextMenu, viewModel);
        else
            contextMenu.Items.Add(new RadMenuItem { Header = "Collections are only available in the Premium version", IsEnabled = false });
    }

    /// <summary>
    /// Adds a Groups submenu with one entry per group of the view model's CollectionView. Each
    /// entry's Tag holds the group's Name as a string for the caller's scrollToGroupClick handler;
    /// nothing is added when IsGrouped is false.
    /// </summary>
    private static void AddGroups(RadContextMenu contextMenu, AlbumViewModel viewModel, RadRoutedEventHandler scrollToGroupClick)
    {
        if (viewModel.IsGrouped)
        {
            contextMenu.Items.Add(new RadMenuSeparatorItem());

            var groupMenuItem = new RadMenuItem { Header = TranslationHelper.GetString("Groups") };
            // If CollectionView or its Groups is null, the Groups submenu is still added, only
            // empty.
            if (viewModel.CollectionView != null && viewModel.CollectionView.Groups != null)
            {
                foreach (var collectionViewGroup in viewModel.CollectionView.Groups)
                {
                    // Each group is built in its own try, so a failure is logged as a warning and
                    // only that group is left out. For example, a group whose Name is null throws
                    // on ToString for the Tag and is skipped.
                    try
                    {
                        var item = new RadMenuItem
                        {
                            Header = GetHeaderName(collectionViewGroup),
                            Tag = ObjectHelpers.GetPropValue(collectionViewGroup, "Name").ToString()
                        };
                        item.Click += scrollToGroupClick;
                        groupMenuItem.Items.Add(item);
                    }
                    catch (Exception ex)
                    {
                        ServiceLocator.Instance.Log.Warning("Error adding group to context menu: " + ex.Message);
                    }
                }
            }

            contextMenu.Items.Add(groupMenuItem);
        }
    }

    /// <summary>
    /// Reads the item's Name through ObjectHelpers and returns an empty string for a null item or a
    /// null Name.
    /// </summary>
    private static string GetHeaderName(object item)
    {
        if (item == null) return string.Empty;
        var name = ObjectHelpers.GetPropValue(item, "Name");
        if (name == null) return string.Empty;
        // In rating grouping mode, a byte Name becomes rating text through RatingToString; a Name
        // of any other type falls through to ToString.
        if (HeliumGlobal.Instance.AlbumGroupMode == AlbumGroupModes.Rating && name is byte starRating) return GeneralAppHelpers.RatingToString(starRating);
        return name.ToString();
    }

    /// <summary>
    /// Builds the Grouping submenu with one checkable entry per container in
    /// OptionViewContentTypes.AlbumGroupContainers. The entry whose GroupField equals the current
    /// AlbumGroupMode is checked.
    /// </summary>
    private static void AddGrouingItems(RadContextMenu contextMenu, RadRoutedEventHandler changeGrouping)
    {
        // Grouping
        var groupingOptionsItem = new RadMenuItem { Header = TranslationHelper.GetString("Grouping") };
        foreach (var agc in OptionViewContentTypes.AlbumGroupContainers)
        {
            // A null or empty DisplayName is shown as the translated "None". The Tag carries the
            // GroupField, so the chosen mode travels with the click to changeGrouping.
            var item = new RadMenuItem
            {
                Header = string.IsNullOrEmpty(agc.DisplayName) ? TranslationHelper.GetString("None") : agc.DisplayName,
                IsChecked = HeliumGlobal.Instance.AlbumGroupMode == agc.GroupField,
                Tag = agc.GroupField
            };
            item.Click += changeGrouping;
            groupingOptionsItem.Items.Add(item);
        }
        contextMenu.Items.Add(groupingOptionsItem);
    }

    /// <summary>
    /// Converts the current AlbumGroupMode to a grouping field name. For example, Genre gives
    /// "AlbumGenre" and ReleaseType gives "ReleaseTypeString"; any mode not listed yields an empty
    /// string.
    /// </summary>
    public static string GetGroupingField()
    {
        var mode = (int)HeliumGlobal.Instance.AlbumGroupMode;
        var enumValue = mode switch
        {
            (int)AlbumGroupModes.AddedDate => "AddedDate",
            (int)AlbumGroupModes.AlbumLetter => "AlbumLetter",
            (int)AlbumGroupModes.AlbumArtist => "AlbumArtist",
            (int)AlbumGroupModes.Collection => "AlbumCollection",
            (int)AlbumGroupModes.Genre => "AlbumGenre",
            (int)AlbumGroupModes.PartOfSeries => "PartOfSeries",
            (int)AlbumGroupModes.ReleaseType => "ReleaseTypeString",
            (int)AlbumGroupModes.Label => "AlbumLabel",
            (int)AlbumGroupModes.ReleaseYear => "ReleaseYear",
            (int)AlbumGroupModes.TotalItems => "TotalItems",
            (int)AlbumGroupModes.AlbumVersion => "AlbumVersion",
            (int)AlbumGroupModes.Rating => "Rating",
            _ => ""
        };
        return enumValue;
    }
}
