/*
 * Builds Telerik context menus from a per-view JSON file holding a tree of CustomContextMenuItem
 * nodes, and seeds that file from a built-in default tree for the given ContextMenuTypes value
 * when it is missing or empty. Build loads or creates the model, swaps captions that still match
 * the English defaults for the active culture's strings, and rescans the scripts folder into the
 * shared static _scriptTree. Only after that rescan does it turn each node into RadMenuItems
 * through CreateMenuItems, because the Scripts submenu is filled from _scriptTree. Every generated
 * item sends a MenuCommandArgs (Action plus optional Value) to the one ICommand the caller
 * supplies. Tags set while building let the opening handler and the Enable* methods find
 * particular items again later and refill or enable them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Windows.Controls;
using Helium.App.ContentDatasources;
using Helium.App.Helpers;
using Helium.App.Infrastructure;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.Types;
using Helium.App.ViewModels;
using Helium.Business.Interfaces;
using NeonScripting.Models;
using Telerik.Windows.Controls;

namespace Helium.App.Features.ContextMenuDesigner
{
    /// <summary>
    /// Static helper whose only mutable state is the cached script tree. Build must be called for a
    /// menu to exist; the Enable* methods then operate on a menu that Build returned, locating
    /// items through the tags assigned during construction.
    /// </summary>
    public static class ContextMenuBuilder
    {
        /// <summary>
        /// Returns a new RadContextMenu on every call; nothing is cached between calls except the
        /// script tree. jsonFilePath is both read and possibly written. contextMenuType selects the
        /// default tree. openingAction runs on every Opening event, after the scripts submenu has
        /// been refilled. closingAction runs on Closed. albumId is used only to set the initial
        /// check marks of the album collections submenu.
        /// </summary>
        public static RadContextMenu Build(string jsonFilePath, System.Windows.Input.ICommand? genericHandler, ContextMenuTypes contextMenuType, Action<RadContextMenu> openingAction, Action<RadContextMenu>? closingAction = null, int albumId = -1)
        {
            // Stays null when the file is missing, unreadable or deserializes to a JSON null; all
            // three cases fall through to the defaults below.
            List<CustomContextMenuItem>? model = null;
            // Tells "file exists but could not be read" apart from "file does not exist". When it
            // is true the defaults are used for this menu only, and the unreadable file is left
            // untouched on disk instead of being overwritten.
            bool readFailed = false;

            // A missing file skips the read entirely, leaving readFailed false so the defaults get
            // written out as a new file.
            if (File.Exists(jsonFilePath))
            {
                try
                {
                    var json = File.ReadAllText(jsonFilePath);
                    // Any exception from reading or parsing is caught below. A file containing
                    // "[]" parses to an empty list, and the check after this block treats that
                    // like a missing file.
                    model = JsonSerializer.Deserialize<List<CustomContextMenuItem>>(json);
                }
                catch
                {
                    // Only a warning is logged; the user still gets a working menu built from the
                    // defaults.
                    readFailed = true;
                    ServiceLocator.Instance.Log.Warning("Failed to read context menu JSON file: " + jsonFilePath);
                }
            }

            // Example: a file holding "[]" gives Count 0, so the defaults replace it in memory
            // and, since readFailed is false, the file is rewritten with the full default tree.
            // For an unhandled menu type GetDefaultModel returns an empty list, so "[]" is written
            // and the menu has no items.
            if (model == null || model.Count == 0)
            {
                // Default captions come out in the active culture, so a newly created file stores
                // translated captions.
                model = GetDefaultModel(contextMenuType);
                // Unless an existing file could not be read, the defaults are written back right
                // away so the file exists for the customise dialog to edit next time. A failed
                // write is only logged; the menu is still built from the in-memory defaults.
                var newJson = JsonSerializer.Serialize(model, _jsonSerializerOptions);
                try
                {
                    if (!readFailed)
                        File.WriteAllText(jsonFilePath, newJson);
                }
                catch
                {
                    ServiceLocator.Instance.Log.Warning("Failed to write context menu JSON file: " + jsonFilePath);
                }
            }
            else
            {
                // The file had items. Both default trees come from the same builder methods with
                // different string lookups, so they have the same shape and can be compared index
                // by index with the loaded tree.
                var englishDefaults = GetDefaultModelInEnglish(contextMenuType);
                var activeDefaults = GetDefaultModel(contextMenuType);
                // The file is rewritten only when at least one caption was actually replaced, so a
                // user running in English, or one whose captions are already translated, does not
                // cause a write on every Build.
                if (TranslateDefaultCaptions(model, englishDefaults, activeDefaults))
                {
                    var newJson = JsonSerializer.Serialize(model, _jsonSerializerOptions);
                    try
                    {
                        // The model here came from a successful read, so overwriting cannot
                        // clobber a file that failed to load. A failed write only loses the saved
                        // translation; the in-memory captions are still translated for this menu.
                        File.WriteAllText(jsonFilePath, newJson);
                    }
                    catch
                    {
                        ServiceLocator.Instance.Log.Warning("Failed to write context menu JSON file: " + jsonFilePath);
                    }
                }
            }

            // Must run before the loop below: BuildScriptsMenu, reached through CreateMenuItems,
            // fills its submenu from _scriptTree, and without this rescan that submenu would show
            // the previous scan or nothing.
            PrecalcScripts();

            var menu = new RadContextMenu();

            // Top-level nodes are added in file order. CreateMenuItems returns a list, but each of
            // its paths adds exactly one item, so one node maps to one top-level entry.
            foreach (var item in model)
            {
                var menuItems = CreateMenuItems(item, genericHandler, albumId);
                foreach (var menuItem in menuItems)
                {
                    menu.Items.Add(menuItem);
                }
            }

            // Runs each time the menu is about to open, so scripts added to or removed from the
            // folder after Build appear without rebuilding the whole menu.
            menu.Opening += (s, e) =>
            {
                var radMenu = (RadContextMenu)s;
                // Only BuildScriptsMenu assigns this tag. If the user's file has no Scripts entry
                // the lookup finds nothing and the rescan is skipped.
                var scriptsRoot = radMenu.Items.FindMenuItemByTag("ScriptsRootMenu");

                if (scriptsRoot != null)
                {
                    // Clearing first keeps repeated openings from stacking duplicate script
                    // entries under the same root.
                    scriptsRoot.Items.Clear();
                    // Scans the folder again instead of reusing _scriptTree, and passes the
                    // handler captured from the Build call so the new items post to the same
                    // command.
                    BuildMenuFromTree(ScanScriptTree(TalrofenHelpers.AppScriptsFolder), scriptsRoot, genericHandler!);
                }

                // Called after the scripts refill so the caller sees the final item set and can
                // enable, disable or check items just before the menu is shown.
                openingAction?.Invoke(radMenu);
            };

            // Closed, not Closing, is hooked, so closingAction runs once the menu has already been
            // dismissed.
            menu.Closed += (s, e) =>
            {
                var radMenu = (RadContextMenu)s;
                closingAction?.Invoke(radMenu);
            };

            return menu;
        }

        /// <summary>
        /// Enables the tagging tools submenu only while the track list is in edit mode. The tag
        /// comes from BuildTaggingToolsMenu, so a menu without that entry is left unchanged.
        /// </summary>
        public static void EnableTracklistItems(RadContextMenu menu, TracksVm viewModel)
        {
            var m = menu.Items.FindMenuItemByTag("TaggingToolsMenu");
            if (m != null)
            {
                m.IsEnabled = viewModel.IsEditing;
            }
        }
        
        /// <summary>
        /// Refreshes the album-specific parts of an album menu for albumId: it rebuilds the
        /// collections submenu and sets the enabled and checked state of the selection items. Each
        /// step is skipped when its item is absent, so a customised menu without those entries is
        /// safe to pass.
        /// </summary>
        public static void EnableAlbumItems(RadContextMenu menu, System.Windows.Input.ICommand? genericHandler, int albumId, bool disableSelectMenu = false, bool displayBrowseSelected = false)
        {
            // Found only when BuildAlbumCollectionsMenu took the premium path; the non-premium
            // placeholder has no tag, so nothing is rebuilt.
            var albumCollectionsItem = menu.Items.FindMenuItemByTag("AlbumCollectionsMenu");
            if (albumCollectionsItem != null)
            {
                // Rebuilt on each call because the check marks depend on the album passed here,
                // not on the albumId given to Build.
                InternalBuildAlbumCollections(albumCollectionsItem, genericHandler, albumId);
            }
            
            // These lookups use enum tags, which CreateMenuItems assigns only to items built by
            // its standard path (Tag = model.MenuAction). Example: an EnableMultiSelect node from
            // the Album defaults gets that enum as its tag and is found here.
            var browseSelected = menu.Items.FindMenuItemByTag(CustomContextMenuItemAction.BrowseSelectedAlbums);
            if (browseSelected != null)
            {
                // Browse selected is enabled only when the caller passes displayBrowseSelected as
                // true; the default false disables it.
                browseSelected.IsEnabled = displayBrowseSelected;
            }

            var selectMultiple = menu.Items.FindMenuItemByTag(CustomContextMenuItemAction.EnableMultiSelect);
            if (selectMultiple != null)
            {
                // One flag, disableSelectMenu, controls multi-select, select all and select none
                // together.
                selectMultiple.IsEnabled = !disableSelectMenu;
            }

            if (selectMultiple != null)
            {
                // The check mark reflects the global multi-select setting rather than anything
                // stored in the menu model.
                selectMultiple.IsChecked = HeliumGlobal.Instance.MultiSelectAlbums;
            }
            
            var selectAll = menu.Items.FindMenuItemByTag(CustomContextMenuItemAction.SelectAll);
            if (selectAll != null)
            {
                selectAll.IsEnabled = !disableSelectMenu;
            }
            
            var selectNone = menu.Items.FindMenuItemByTag(CustomContextMenuItemAction.SelectNone);
            if (selectNone != null)
            {
                selectNone.IsEnabled = !disableSelectMenu;
            }
        }
        
        /// <summary>
        /// Same rule as EnableTracklistItems, but reads edit mode from the MyComputer view model.
        /// </summary>
        public static void EnableMyComputerTracklistItems(RadContextMenu menu, MyComputerViewModel viewModel)
        {
            var m = menu.Items.FindMenuItemByTag("TaggingToolsMenu");
            if (m != null)
            {
                m.IsEnabled = viewModel.IsEditing;
            }
        }

        /// <summary>
        /// Indented output keeps the saved menu files readable and hand-editable; both write paths
        /// in Build share this instance.
        /// </summary>
        private static readonly JsonSerializerOptions _jsonSerializerOptions = new()
        {
            WriteIndented = true
        };

        /// <summary>
        /// Returns a new list on every call, with captions looked up in the active culture.
        /// Unlisted menu types get an empty list.
        /// </summary>
        public static List<CustomContextMenuItem> GetDefaultModel(ContextMenuTypes contextMenuType)
        {
            return contextMenuType switch
            {
                ContextMenuTypes.Tracklist => GetTrackListDefaults(k => TranslationHelper.GetString(k)),
                ContextMenuTypes.Playqueue => GetPlayQueueDefaults(k => TranslationHelper.GetString(k)),
                ContextMenuTypes.AlbumView => GetAlbumDefaults(k => TranslationHelper.GetString(k)),
                ContextMenuTypes.AlbumDetailsAlbums => GetAlbumDetailAlbumDefaults(k => TranslationHelper.GetString(k)),
                ContextMenuTypes.AlbumDetailsTracks => GetAlbumDetailTrackDefaults(k => TranslationHelper.GetString(k)),
                ContextMenuTypes.MyComputer => GetMyComputerDefaults(k => TranslationHelper.GetString(k)),
                _ => new List<CustomContextMenuItem>()
            };
        }

        /// <summary>
        /// Returns the default model built entirely from English strings, regardless of the active culture.
        /// Used by <see cref="TranslateDefaultCaptions"/> to identify which captions are still English.
        /// </summary>
        public static List<CustomContextMenuItem> GetDefaultModelInEnglish(ContextMenuTypes contextMenuType)
        {
            // Uses the same builders as GetDefaultModel, only with the English lookup, so for a
            // given type the two lists match node for node in order, nesting and actions and
            // differ only in caption text.
            return contextMenuType switch
            {
                ContextMenuTypes.Tracklist => GetTrackListDefaults(k => TranslationHelper.GetEnglishString(k)),
                ContextMenuTypes.Playqueue => GetPlayQueueDefaults(k => TranslationHelper.GetEnglishString(k)),
                ContextMenuTypes.AlbumView => GetAlbumDefaults(k => TranslationHelper.GetEnglishString(k)),
                ContextMenuTypes.AlbumDetailsAlbums => GetAlbumDetailAlbumDefaults(k => TranslationHelper.GetEnglishString(k)),
                ContextMenuTypes.AlbumDetailsTracks => GetAlbumDetailTrackDefaults(k => TranslationHelper.GetEnglishString(k)),
                ContextMenuTypes.MyComputer => GetMyComputerDefaults(k => TranslationHelper.GetEnglishString(k)),
                _ => new List<CustomContextMenuItem>()
            };
        }

        /// <summary>
        /// Walks the loaded model, comparing each node's caption against the English default.
        /// When they match but the active-culture default differs, the loaded caption is updated
        /// to the active translation and the method returns true so the caller can rewrite the file.
        /// Custom (non-default) captions are never touched.
        /// </summary>
        private static bool TranslateDefaultCaptions(
            List<CustomContextMenuItem> loaded,
            List<CustomContextMenuItem> englishDefaults,
            List<CustomContextMenuItem> activeDefaults)
        {
            // Set by any replacement at this level or, through the |= below, at any nested level.
            bool changed = false;
            // Only the positions shared by all three lists are compared. Example: a loaded list of
            // 30 nodes against defaults of 28 checks indexes 0 to 27; nodes the user added past
            // the end are never touched.
            int count = Math.Min(loaded.Count, Math.Min(englishDefaults.Count, activeDefaults.Count));
            // The match is by position, not by action. If the user moved an item, the node now at
            // index i is compared with the default caption at i, and an unmatched caption stays as
            // it is.
            for (int i = 0; i < count; i++)
            {
                var loadedNode = loaded[i];
                var englishNode = englishDefaults[i];
                var activeNode = activeDefaults[i];

                // Separators carry no caption and no children in the default trees, so they are
                // skipped.
                if (loadedNode.IsSeparator)
                    continue;

                // Translate caption if it still matches the English default
                if (!string.IsNullOrEmpty(englishNode.Caption)
                    && string.Equals(loadedNode.Caption, englishNode.Caption, StringComparison.Ordinal)
                    && !string.Equals(loadedNode.Caption, activeNode.Caption, StringComparison.Ordinal))
                {
                    // Example: the loaded caption equals the English default at this index and the
                    // active-culture default is different, so it is replaced. When the active
                    // culture is English the active and English captions are equal, the third test
                    // fails, and nothing changes.
                    loadedNode.Caption = activeNode.Caption;
                    changed = true;
                }

                // Recurse into children
                if (loadedNode.Children?.Count > 0 && englishNode.Children?.Count > 0 && activeNode.Children?.Count > 0)
                {
                    // Descends only when all three nodes have children, so a user-emptied submenu,
                    // or a loaded node whose default counterpart is a leaf, is not walked.
                    changed |= TranslateDefaultCaptions(loadedNode.Children, englishNode.Children, activeNode.Children);
                }
            }
            return changed;
        }

        /// <summary>
        /// Track list default tree; t maps a translation key to a caption. Node order and nesting
        /// here fix the index positions that TranslateDefaultCaptions compares against, so
        /// inserting or reordering items shifts which loaded captions line up with which defaults
        /// in files already saved.
        /// </summary>
        private static List<CustomContextMenuItem> GetTrackListDefaults(Func<string,string> t)
        {
            return
            [
                new() { Caption = t("SetRating"), MenuAction = CustomContextMenuItemAction.SetRating },
                new() { Caption = t("SetReleaseType"), MenuAction = CustomContextMenuItemAction.SetReleaseType },
                new() { Caption = t("SetFavourite"), MenuAction = CustomContextMenuItemAction.SetFavourite },
                new() { IsSeparator = true },
                new() { Caption = t("EditTags"), MenuAction = CustomContextMenuItemAction.EditTags },
                new() { IsSeparator = true },
                new() { Caption = t("QueueNext"), MenuAction = CustomContextMenuItemAction.QueueNext },
                new() { Caption = t("QueueLast"), MenuAction = CustomContextMenuItemAction.QueueLast },
                new() { IsSeparator = true },
                new() { Caption = t("AddToPlaylist"), MenuAction = CustomContextMenuItemAction.AddToPlaylist },
                new() { Caption = t("AddToDefaultPlaylist"), MenuAction = CustomContextMenuItemAction.AddToDefaultPlaylist },
                new() { IsSeparator = true },
                new() { Caption = t("CopyToFolder"), MenuAction = CustomContextMenuItemAction.CopyToFolder },
                new() { Caption = t("MoveToFolder"), MenuAction = CustomContextMenuItemAction.MoveToFolder },
                new() { IsSeparator = true },
                new()
                {
                    Caption = t("Explore"),
                    Children =
                    [
                        new()
                        {
                            // Nodes with children but no MenuAction, such as this one, become
                            // plain parent items without a command in CreateMenuItems; only the
                            // leaves below them send actions.
                            Caption = t("Artist"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseArtistInMusicExplorer },
                                new() { Caption = t("ArtistView"), MenuAction = CustomContextMenuItemAction.BrowseArtistInArtistView },
                                new() { Caption = t("Search"), MenuAction = CustomContextMenuItemAction.BrowseArtistInSearch }
                            ]
                        },
                        new()
                        {
                            Caption = t("Album"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseAlbumInMusicExplorer },
                                new() { Caption = t("AlbumView"), MenuAction = CustomContextMenuItemAction.BrowseAlbumInAlbumView },
                                new() { Caption = t("Search"), MenuAction = CustomContextMenuItemAction.BrowseAlbumInSearch }
                            ]
                        },
                        new()
                        {
                            Caption = t("Title"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseTitleInMusicExplorer },
                                new() { Caption = t("Search"), MenuAction = CustomContextMenuItemAction.BrowseTitleInSearch }
                            ]
                        },
                        new()
                        {
                            Caption = t("Genre"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseGenreInMusicExplorer },
                                new() { Caption = t("GenreView"), MenuAction = CustomContextMenuItemAction.BrowseGenreInGenreView }
                            ]
                        },
                        new()
                        {
                            Caption = t("Year"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseYearInMusicExplorer },
                                new() { Caption = t("YearView"), MenuAction = CustomContextMenuItemAction.BrowseYearInYearView }
                            ]
                        },
                        new()
                        {
                            Caption = t("Label"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseLabelInMusicExplorer },
                                new() { Caption = t("LabelView"), MenuAction = CustomContextMenuItemAction.BrowseLabelInLabelView }
                            ]
                        },
                        new()
                        {
                            Caption = t("Folder"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseFolderInMusicExplorer },
                                new() { Caption = t("WindowsExplorer"), MenuAction = CustomContextMenuItemAction.BrowseFolderInWindowsExplorer }
                            ]
                        }
                    ]
                },
                new() { IsSeparator = true },
                new()
                {
                    Caption = t("Rearrange"),
                    Children =
                    [
                        new() { Caption = t("MoveFirst"), MenuAction = CustomContextMenuItemAction.MoveFirst },
                        new() { Caption = t("MoveUp"), MenuAction = CustomContextMenuItemAction.MoveUp },
                        new() { Caption = t("MoveDown"), MenuAction = CustomContextMenuItemAction.MoveDown },
                        new() { Caption = t("MoveLast"), MenuAction = CustomContextMenuItemAction.MoveLast }
                    ]
                },
                new() { IsSeparator = true },
                new()
                {
                    Caption = t("TrackList"),
                    Children =
                    [
                        new() { Caption = t("SelectColumns"), MenuAction = CustomContextMenuItemAction.SelectColumns },
                        new() { Caption = t("AutosizeColumns"), MenuAction = CustomContextMenuItemAction.AutosizeColumns },
                        new() { Caption = t("ToggleEditMode"), MenuAction = CustomContextMenuItemAction.ToggleEditMode }
                    ]
                },
                new() { IsSeparator = true },
                new() { Caption = t("TaggingTools"), MenuAction = CustomContextMenuItemAction.TaggingTools },
                new() { IsSeparator = true },
                new()
                {
                    Caption = t("Advanced"),
                    Children =
                    [
                        new() { Caption = t("AddToSynchronization"), MenuAction = CustomContextMenuItemAction.AddToSynchronization },
                        new() { Caption = t("Scripts"), MenuAction = CustomContextMenuItemAction.Scripts },
                        new()
                        {
                            Caption = t("Export"),
                            Children = [
                                new() { Caption = t("ExportToM3U"), MenuAction = CustomContextMenuItemAction.ExportToM3U },
                                new() { Caption = t("ExportToM3U8"), MenuAction = CustomContextMenuItemAction.ExportToM3U8 },
                                new() { Caption = t("ExportToPLS"), MenuAction = CustomContextMenuItemAction.ExportToPLS },
                                new() { Caption = t("ExportToExcel"), MenuAction = CustomContextMenuItemAction.ExportToExcel },
                            ]
                        },
                        new() { Caption = t("AssignToVolume"), MenuAction = CustomContextMenuItemAction.AssignToVolume },
                        new() { Caption = t("ClearAssignedVolumes"), MenuAction = CustomContextMenuItemAction.ClearAssignedVolumes },
                        new() { Caption = t("UpdateFiles"), MenuAction = CustomContextMenuItemAction.UpdateFiles },
                        new() { Caption = t("ExternalApplications"), MenuAction = CustomContextMenuItemAction.ExternalApplications },
                        new() { Caption = t("MoveToAlbum"), MenuAction = CustomContextMenuItemAction.MoveToAlbum },
                        new() { Caption = t("TrackDetails"), MenuAction = CustomContextMenuItemAction.TrackDetails }
                    ]
                },
                new() { IsSeparator = true },
                new() { Caption = t("Rename"), MenuAction = CustomContextMenuItemAction.Rename },
                new() { IsSeparator = true },
                new() { Caption = t("Remove"), MenuAction = CustomContextMenuItemAction.Remove },
                new() { IsSeparator = true },
                new() { Caption = t("Properties"), MenuAction = CustomContextMenuItemAction.Properties },
                new() { IsSeparator = true },
                new() { Caption = t("CustomizeContextMenu"), MenuAction = CustomContextMenuItemAction.CustomizeContextMenu }
            ];
        }
        
        /// <summary>
        /// Play queue default tree, built under the same rules as the track list: t supplies
        /// captions, and the order fixes the positions used when translating saved captions.
        /// </summary>
        private static List<CustomContextMenuItem> GetPlayQueueDefaults(Func<string,string> t)
        {
            return new List<CustomContextMenuItem>
            {
                new() { Caption = t("SetRating"), MenuAction = CustomContextMenuItemAction.SetRating },
                new() { Caption = t("SetReleaseType"), MenuAction = CustomContextMenuItemAction.SetReleaseType },
                new() { Caption = t("SetFavourite"), MenuAction = CustomContextMenuItemAction.SetFavourite },
                new() { IsSeparator = true },
                new() { Caption = t("EditTags"), MenuAction = CustomContextMenuItemAction.EditTags },
                new() { IsSeparator = true },
                new() { Caption = t("AddToPlaylist"), MenuAction = CustomContextMenuItemAction.AddToPlaylist },
                new() { IsSeparator = true },
                new() { Caption = t("Shuffle"), MenuAction = CustomContextMenuItemAction.Shuffle },
                new() { IsSeparator = true },
                new() { Caption = t("Remove"), MenuAction = CustomContextMenuItemAction.Remove },
                new() { Caption = t("RemoveAll"), MenuAction = CustomContextMenuItemAction.RemoveAll },
                new() { IsSeparator = true },
                new()
                {
                    Caption = t("Explore"),
                    Children =
                    [
                        new()
                        {
                            // Each Explore entry is a pure container: its leaves pick which view
                            // or search receives the artist, album, title and so on.
                            Caption = t("Artist"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseArtistInMusicExplorer },
                                new() { Caption = t("ArtistView"), MenuAction = CustomContextMenuItemAction.BrowseArtistInArtistView },
                                new() { Caption = t("Search"), MenuAction = CustomContextMenuItemAction.BrowseArtistInSearch }
                            ]
                        },
                        new()
                        {
                            Caption = t("Album"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseAlbumInMusicExplorer },
                                new() { Caption = t("AlbumView"), MenuAction = CustomContextMenuItemAction.BrowseAlbumInAlbumView },
                                new() { Caption = t("Search"), MenuAction = CustomContextMenuItemAction.BrowseAlbumInSearch }
                            ]
                        },
                        new()
                        {
                            Caption = t("Title"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseTitleInMusicExplorer },
                                new() { Caption = t("Search"), MenuAction = CustomContextMenuItemAction.BrowseTitleInSearch }
                            ]
                        },
                        new()
                        {
                            Caption = t("Genre"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseGenreInMusicExplorer },
                                new() { Caption = t("GenreView"), MenuAction = CustomContextMenuItemAction.BrowseGenreInGenreView }
                            ]
                        },
                        new()
                        {
                            Caption = t("Year"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseYearInMusicExplorer },
                                new() { Caption = t("YearView"), MenuAction = CustomContextMenuItemAction.BrowseYearInYearView }
                            ]
                        },
                        new()
                        {
                            Caption = t("Label"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseLabelInMusicExplorer },
                                new() { Caption = t("LabelView"), MenuAction = CustomContextMenuItemAction.BrowseLabelInLabelView }
                            ]
                        },
                        new()
                        {
                            Caption = t("Folder"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseFolderInMusicExplorer },
                                new() { Caption = t("WindowsExplorer"), MenuAction = CustomContextMenuItemAction.BrowseFolderInWindowsExplorer }
                            ]
                        }
                    ]
                },
                new() { IsSeparator = true },
                new()
                {
                    Caption = t("Rearrange"),
                    Children =
                    [
                        new() { Caption = t("MoveUp"), MenuAction = CustomContextMenuItemAction.MoveUp },
                        new() { Caption = t("MoveDown"), MenuAction = CustomContextMenuItemAction.MoveDown }
                    ]
                },
                new() { IsSeparator = true },
                new()
                {
                    Caption = t("Tracklist"),
                    Children =
                    [
                        new() { Caption = t("SelectColumns"), MenuAction = CustomContextMenuItemAction.SelectColumns },
                        new() { Caption = t("AutoSizeColumns"), MenuAction = CustomContextMenuItemAction.AutosizeColumns },
                        new() { Caption = t("CenterActiveTrack"), MenuAction = CustomContextMenuItemAction.CenterActiveTrack },
                        new() { Caption = t("ToggleColumnFilters"), MenuAction = CustomContextMenuItemAction.ToggleColumnFilters }
                    ]
                },
                new() { IsSeparator = true },
                new() { Caption = t("Properties"), MenuAction = CustomContextMenuItemAction.Properties },
                new() { IsSeparator = true },
                new() { Caption = t("CustomizeContextMenu"), MenuAction = CustomContextMenuItemAction.CustomizeContextMenu }
            };
        }
        
        /// <summary>
        /// Album view default tree. Its AlbumCollections, EnableMultiSelect, SelectAll, SelectNone
        /// and BrowseSelectedAlbums entries are the items that EnableAlbumItems later finds and
        /// updates.
        /// </summary>
        private static List<CustomContextMenuItem> GetAlbumDefaults(Func<string,string> t)
        {
            return new List<CustomContextMenuItem>
            {
                new() { Caption = t("SetRating"), MenuAction = CustomContextMenuItemAction.SetRating },
                new() { Caption = t("SetReleaseType"), MenuAction = CustomContextMenuItemAction.SetReleaseType },
                new() { IsSeparator = true },
                new()
                {
                    Caption = t("Edit"),
                    Children =
                    [
                        new() { Caption = t("EditTags"), MenuAction = CustomContextMenuItemAction.EditTags },
                        new() { Caption = t("ChangeAlbumArtist"), MenuAction = CustomContextMenuItemAction.ChangeAlbumArtist },
                        new() { Caption = t("ChangeArtistSortOrder"), MenuAction = CustomContextMenuItemAction.ChangeArtistSortOrder },
                        new() { Caption = t("EditAlbumReview"), MenuAction = CustomContextMenuItemAction.EditAlbumReview },
                        new() { Caption = t("Rename"), MenuAction = CustomContextMenuItemAction.Rename }
                    ]
                },
                new() { IsSeparator = true },
                new() { Caption = t("QueueNext"), MenuAction = CustomContextMenuItemAction.QueueNext },
                new() { Caption = t("QueueLast"), MenuAction = CustomContextMenuItemAction.QueueLast },
                new() { IsSeparator = true },
                new() { Caption = t("AddToPlaylist"), MenuAction = CustomContextMenuItemAction.AddToPlaylist },
                new() { Caption = t("AddToDefaultPlaylist"), MenuAction = CustomContextMenuItemAction.AddToDefaultPlaylist },
                new() { IsSeparator = true },
                new() { Caption = t("AlbumCollections"), MenuAction = CustomContextMenuItemAction.AlbumCollections },
                new() { IsSeparator = true },
                new()
                {
                    Caption = t("Pictures"),
                    Children =
                    [
                        new() { Caption = t("ChangePicture"), MenuAction = CustomContextMenuItemAction.ChangePicture },
                        new() { Caption = t("DownloadPicture"), MenuAction = CustomContextMenuItemAction.DownloadPicture },
                        new() { Caption = t("PastePicture"), MenuAction = CustomContextMenuItemAction.PastePicture },
                        new() { Caption = t("ViewOriginalPicture"), MenuAction = CustomContextMenuItemAction.ViewOriginalPicture },
                        new() { Caption = t("RemovePicture"), MenuAction = CustomContextMenuItemAction.RemovePicture },
                        new() { IsSeparator = true },
                        new() { Caption = t("SaveAlbumPictureToTags"), MenuAction = CustomContextMenuItemAction.SaveAlbumPictureToTags },
                        new() { Caption = t("LoadAlbumPictureFromTags"), MenuAction = CustomContextMenuItemAction.LoadAlbumPictureFromTags }
                    ],
                },
                new() { IsSeparator = true },
                new()
                {
                    Caption = t("Explore"),
                    Children =
                    [
                        new()
                        {
                            // Nested Explore containers have no action; the leaf actions below
                            // them carry the target view.
                            Caption = t("Artist"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseArtistInMusicExplorer },
                                new() { Caption = t("ArtistView"), MenuAction = CustomContextMenuItemAction.BrowseArtistInArtistView },
                                new() { Caption = t("Search"), MenuAction = CustomContextMenuItemAction.BrowseArtistInSearch }
                            ]
                        },
                        new()
                        {
                            Caption = t("Album"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseAlbumInMusicExplorer },
                                new() { Caption = t("AlbumView"), MenuAction = CustomContextMenuItemAction.BrowseAlbumInAlbumView },
                                new() { Caption = t("Search"), MenuAction = CustomContextMenuItemAction.BrowseAlbumInSearch }
                            ]
                        },
                        new()
                        {
                            Caption = t("Genre"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseGenreInMusicExplorer },
                                new() { Caption = t("GenreView"), MenuAction = CustomContextMenuItemAction.BrowseGenreInGenreView }
                            ]
                        },
                        new()
                        {
                            Caption = t("Year"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseYearInMusicExplorer },
                                new() { Caption = t("YearView"), MenuAction = CustomContextMenuItemAction.BrowseYearInYearView }
                            ]
                        },
                        new()
                        {
                            Caption = t("Label"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseLabelInMusicExplorer },
                                new() { Caption = t("LabelView"), MenuAction = CustomContextMenuItemAction.BrowseLabelInLabelView }
                            ]
                        },
                        new()
                        {
                            Caption = t("Folder"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseFolderInMusicExplorer },
                                new() { Caption = t("WindowsExplorer"), MenuAction = CustomContextMenuItemAction.BrowseFolderInWindowsExplorer }
                            ]
                        }
                    ]
                },
                new() { IsSeparator = true },
                new()
                {
                    Caption = t("Select"),
                    Children =
                    [
                        new() { Caption = t("EnableMultiSelect"), MenuAction = CustomContextMenuItemAction.EnableMultiSelect },
                        new() { Caption = t("SelectAll"), MenuAction = CustomContextMenuItemAction.SelectAll },
                        new() { Caption = t("SelectNone"), MenuAction = CustomContextMenuItemAction.SelectNone },
                        new() { Caption = t("BrowseSelectedAlbums"), MenuAction = CustomContextMenuItemAction.BrowseSelectedAlbums }
                    ]
                },
                new() { IsSeparator = true },
                new()
                {
                    Caption = t("Advanced"),
                    Children =
                    [
                        new() { Caption = t("AddToSynchronization"), MenuAction = CustomContextMenuItemAction.AddToSynchronization },
                        new() { Caption = t("Scripts"), MenuAction = CustomContextMenuItemAction.Scripts },
                        new() { Caption = t("AssignToVolume"), MenuAction = CustomContextMenuItemAction.AssignToVolume },
                        new() { Caption = t("ClearAssignedVolumes"), MenuAction = CustomContextMenuItemAction.ClearAssignedVolumes },
                        new() { Caption = t("MoveToAlbum"), MenuAction = CustomContextMenuItemAction.MoveToAlbum },
                    ]
                },
                new() { IsSeparator = true },
                new() { Caption = t("Remove"), MenuAction = CustomContextMenuItemAction.Remove },
                new() { IsSeparator = true },
                new() { Caption = t("Properties"), MenuAction = CustomContextMenuItemAction.Properties },
                new() { IsSeparator = true },
                new() { Caption = t("Options"), MenuAction = CustomContextMenuItemAction.Options },
                new() { IsSeparator = true },
                new() { Caption = t("CustomizeContextMenu"), MenuAction = CustomContextMenuItemAction.CustomizeContextMenu }
            };
        }
        
        /// <summary>
        /// Default tree for albums on the album details page; it has no SetRating, SetReleaseType
        /// or Scripts entries, so none of those generated submenus appear unless the user adds
        /// them.
        /// </summary>
        private static List<CustomContextMenuItem> GetAlbumDetailAlbumDefaults(Func<string,string> t)
        {
            return new List<CustomContextMenuItem>
            {
                new() { Caption = t("EditTags"), MenuAction = CustomContextMenuItemAction.EditTags },
                new() { IsSeparator = true },
                new() { Caption = t("QueueNext"), MenuAction = CustomContextMenuItemAction.QueueNext },
                new() { Caption = t("QueueLast"), MenuAction = CustomContextMenuItemAction.QueueLast },
                new() { IsSeparator = true },
                new() { Caption = t("AddToPlaylist"), MenuAction = CustomContextMenuItemAction.AddToPlaylist },
                new() { IsSeparator = true },
                new()
                {
                    Caption = t("Pictures"),
                    Children =
                    [
                        new() { Caption = t("ChangePicture"), MenuAction = CustomContextMenuItemAction.ChangePicture },
                        new() { Caption = t("DownloadPicture"), MenuAction = CustomContextMenuItemAction.DownloadPicture },
                        new() { Caption = t("PastePicture"), MenuAction = CustomContextMenuItemAction.PastePicture },
                        new() { Caption = t("ViewOriginalPicture"), MenuAction = CustomContextMenuItemAction.ViewOriginalPicture },
                        new() { Caption = t("RemovePicture"), MenuAction = CustomContextMenuItemAction.RemovePicture },
                    ]
                },
                new() { IsSeparator = true },
                new()
                {
                    Caption = t("Explore"),
                    Children =
                    [
                        new()
                        {
                            // Same Explore layout as in the other trees, minus the Title branch.
                            Caption = t("Artist"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseArtistInMusicExplorer },
                                new() { Caption = t("ArtistView"), MenuAction = CustomContextMenuItemAction.BrowseArtistInArtistView },
                                new() { Caption = t("Search"), MenuAction = CustomContextMenuItemAction.BrowseArtistInSearch }
                            ]
                        },
                        new()
                        {
                            Caption = t("Album"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseAlbumInMusicExplorer },
                                new() { Caption = t("AlbumView"), MenuAction = CustomContextMenuItemAction.BrowseAlbumInAlbumView },
                                new() { Caption = t("Search"), MenuAction = CustomContextMenuItemAction.BrowseAlbumInSearch }
                            ]
                        },
                        new()
                        {
                            Caption = t("Genre"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseGenreInMusicExplorer },
                                new() { Caption = t("GenreView"), MenuAction = CustomContextMenuItemAction.BrowseGenreInGenreView }
                            ]
                        },
                        new()
                        {
                            Caption = t("Year"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseYearInMusicExplorer },
                                new() { Caption = t("YearView"), MenuAction = CustomContextMenuItemAction.BrowseYearInYearView }
                            ]
                        },
                        new()
                        {
                            Caption = t("Label"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseLabelInMusicExplorer },
                                new() { Caption = t("LabelView"), MenuAction = CustomContextMenuItemAction.BrowseLabelInLabelView }
                            ]
                        },
                        new()
                        {
                            Caption = t("Folder"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseFolderInMusicExplorer },
                                new() { Caption = t("WindowsExplorer"), MenuAction = CustomContextMenuItemAction.BrowseFolderInWindowsExplorer }
                            ]
                        }
                    ]
                },
                new() { IsSeparator = true },
                new() { Caption = t("Properties"), MenuAction = CustomContextMenuItemAction.Properties },
                new() { IsSeparator = true },
                new() { Caption = t("VisualFields"), MenuAction = CustomContextMenuItemAction.VisualFields },
                new() { IsSeparator = true },
                new() { Caption = t("CustomizeContextMenu"), MenuAction = CustomContextMenuItemAction.CustomizeContextMenu }
            };
        }
        
        /// <summary>
        /// Default tree for tracks on the album details page; its Explore submenu includes the
        /// Title branch that the album-level trees leave out.
        /// </summary>
        private static List<CustomContextMenuItem> GetAlbumDetailTrackDefaults(Func<string,string> t)
        {
            return new List<CustomContextMenuItem>
            {
                new() { Caption = t("EditTags"), MenuAction = CustomContextMenuItemAction.EditTags },
                new() { IsSeparator = true },
                new() { Caption = t("QueueNext"), MenuAction = CustomContextMenuItemAction.QueueNext },
                new() { Caption = t("QueueLast"), MenuAction = CustomContextMenuItemAction.QueueLast },
                new() { IsSeparator = true },
                new() { Caption = t("AddToPlaylist"), MenuAction = CustomContextMenuItemAction.AddToPlaylist },
                new() { IsSeparator = true },
                new() { Caption = t("CopyToFolder"), MenuAction = CustomContextMenuItemAction.CopyToFolder },
                new() { Caption = t("MoveToFolder"), MenuAction = CustomContextMenuItemAction.MoveToFolder },
                new() { IsSeparator = true },
                new()
                {
                    Caption = t("Explore"),
                    Children =
                    [
                        new()
                        {
                            // Container node; only its children send commands.
                            Caption = t("Artist"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseArtistInMusicExplorer },
                                new() { Caption = t("ArtistView"), MenuAction = CustomContextMenuItemAction.BrowseArtistInArtistView },
                                new() { Caption = t("Search"), MenuAction = CustomContextMenuItemAction.BrowseArtistInSearch }
                            ]
                        },
                        new()
                        {
                            Caption = t("Album"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseAlbumInMusicExplorer },
                                new() { Caption = t("AlbumView"), MenuAction = CustomContextMenuItemAction.BrowseAlbumInAlbumView },
                                new() { Caption = t("Search"), MenuAction = CustomContextMenuItemAction.BrowseAlbumInSearch }
                            ]
                        },
                        new()
                        {
                            Caption = t("Title"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseTitleInMusicExplorer },
                                new() { Caption = t("Search"), MenuAction = CustomContextMenuItemAction.BrowseTitleInSearch }
                            ]
                        },
                        new()
                        {
                            Caption = t("Genre"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseGenreInMusicExplorer },
                                new() { Caption = t("GenreView"), MenuAction = CustomContextMenuItemAction.BrowseGenreInGenreView }
                            ]
                        },
                        new()
                        {
                            Caption = t("Year"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseYearInMusicExplorer },
                                new() { Caption = t("YearView"), MenuAction = CustomContextMenuItemAction.BrowseYearInYearView }
                            ]
                        },
                        new()
                        {
                            Caption = t("Label"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseLabelInMusicExplorer },
                                new() { Caption = t("LabelView"), MenuAction = CustomContextMenuItemAction.BrowseLabelInLabelView }
                            ]
                        },
                        new()
                        {
                            Caption = t("Folder"),
                            Children =
                            [
                                new() { Caption = t("MusicExplorer"), MenuAction = CustomContextMenuItemAction.BrowseFolderInMusicExplorer },
                                new() { Caption = t("WindowsExplorer"), MenuAction = CustomContextMenuItemAction.BrowseFolderInWindowsExplorer }
                            ]
                        }
                    ]
                },
                new() { IsSeparator = true },
                new() { Caption = t("Rename"), MenuAction = CustomContextMenuItemAction.Rename },
                new() { IsSeparator = true },
                new() { Caption = t("Remove"), MenuAction = CustomContextMenuItemAction.Remove },
                new() { IsSeparator = true },
                new() { Caption = t("Properties"), MenuAction = CustomContextMenuItemAction.Properties },
                new() { IsSeparator = true },
                new() { Caption = t("CustomizeContextMenu"), MenuAction = CustomContextMenuItemAction.CustomizeContextMenu }
            };
        }
        
        /// <summary>
        /// MyComputer default tree. Its TaggingTools entry becomes the tagged submenu that
        /// EnableMyComputerTracklistItems enables or disables.
        /// </summary>
        private static List<CustomContextMenuItem> GetMyComputerDefaults(Func<string,string> t)
        {
            return new List<CustomContextMenuItem>
            {
                new() { Caption = t("AddToLibrary"), MenuAction = CustomContextMenuItemAction.AddToLibrary },
                new() { IsSeparator = true },
                new() { Caption = t("EditTags"), MenuAction = CustomContextMenuItemAction.EditTags },
                new() { IsSeparator = true },
                new() { Caption = t("BrowseFolderInWindowsExplorer"), MenuAction = CustomContextMenuItemAction.BrowseFolderInWindowsExplorer },
                new() { IsSeparator = true },
                new() { Caption = t("TrackList"),
                    Children =
                    [
                        new() { Caption = t("SelectColumns"), MenuAction = CustomContextMenuItemAction.SelectColumns },
                        new() { Caption = t("AutosizeColumns"), MenuAction = CustomContextMenuItemAction.AutosizeColumns },
                        new() { IsSeparator = true },
                        new() { Caption = t("ToggleEditMode"), MenuAction = CustomContextMenuItemAction.ToggleEditMode },
                    ]
                },
                new() { IsSeparator = true },
                new() { Caption = t("TaggingTools"), MenuAction = CustomContextMenuItemAction.TaggingTools },
                new() { IsSeparator = true },
                new() { Caption = t("CopyToFolder"), MenuAction = CustomContextMenuItemAction.CopyToFolder },
                new() { Caption = t("MoveToFolder"), MenuAction = CustomContextMenuItemAction.MoveToFolder },
                new() { IsSeparator = true },
                new() { Caption = t("RemovePicture"), MenuAction = CustomContextMenuItemAction.RemovePicture },
                new() { IsSeparator = true },
                new() { Caption = t("Properties"), MenuAction = CustomContextMenuItemAction.Properties },
                new() { IsSeparator = true },
                new() { Caption = t("Remove"), MenuAction = CustomContextMenuItemAction.Remove },
                new() { IsSeparator = true },
                new() { Caption = t("CustomizeContextMenu"), MenuAction = CustomContextMenuItemAction.CustomizeContextMenu }
            };
        }

        /// <summary>
        /// Turns one model node into menu items. Actions with generated content (ratings, release
        /// types, favourites, scripts, external apps, tagging tools, volume gain, automation, album
        /// collections) return early, so any Children stored for such a node in the JSON are not
        /// built. Every other node takes the standard path and recurses into its children. The
        /// returned list always holds exactly one item.
        /// </summary>
        private static List<RadMenuItem> CreateMenuItems(CustomContextMenuItem model, System.Windows.Input.ICommand? genericHandler, int albumId)
        {
            var result = new List<RadMenuItem>();

            // Handle Smart-Item overrides
            switch (model.MenuAction)
            {
                // Ratings become a fixed submenu of eleven half-star steps; see BuildRatingMenu.
                case CustomContextMenuItemAction.SetRating:
                    // Build the dynamic 0.0 - 5.0 Stars sub-menu
                    var ratingRoot = BuildRatingMenu(model, genericHandler!);
                    result.Add(ratingRoot);
                    return result;

                // The submenu is built from the release types known when Build runs.
                case CustomContextMenuItemAction.SetReleaseType:
                    // Build the dynamic release type sub-menu
                    var releaseTypeRoot = BuildReleaseTypeMenu(model, genericHandler!);
                    result.Add(releaseTypeRoot);
                    return result;

                case CustomContextMenuItemAction.SetFavourite:
                    result.Add(BuildSetFavouriteMenu(model, genericHandler!));
                    return result;

                // Builds from the cached _scriptTree; the Opening handler in Build replaces these
                // children with a fresh scan each time the menu opens.
                case CustomContextMenuItemAction.Scripts:
                    result.Add(BuildScriptsMenu(model, genericHandler!));
                    return result;                    

                // The only branch that does not pass genericHandler; the submenu is populated by
                // MenuBuilder.
                case CustomContextMenuItemAction.ExternalApplications:
                    result.Add(BuildExternalAppsMenu(model));
                    return result;
                    
                case CustomContextMenuItemAction.TaggingTools:
                    result.Add(BuildTaggingToolsMenu(model, genericHandler!));
                    return result;

                // This branch and the Automation branch use a fixed translated header, ignoring
                // any caption from the model.
                case CustomContextMenuItemAction.VolumeGain:
                    result.Add(BuildVolumeGainMenu(genericHandler!));
                    return result;
                    
                case CustomContextMenuItemAction.Automation:
                    result.Add(BuildAutomationMenu(genericHandler!));
                    return result;
                
                // albumId only sets the initial check marks; EnableAlbumItems can rebuild them for
                // another album later.
                case CustomContextMenuItemAction.AlbumCollections:
                    result.Add(BuildAlbumCollectionsMenu(genericHandler!, albumId));
                    return result;
            }

            // Standard Command Item creation
            var menuItem = new RadMenuItem
            {
                Header = model.Caption,
                Tag = model.MenuAction
            };

            // Example: { IsSeparator = true } has no action and no caption; it becomes a
            // RadMenuItem with IsSeparator set and returns before the command and children are
            // looked at.
            if (model.IsSeparator)
            {
                menuItem.IsSeparator = true;
                result.Add(menuItem);
                return result; // Separators can't have children
            }

            // Items with an action get the generic command
            if (model.MenuAction != CustomContextMenuItemAction.None)
            {
                menuItem.Command = genericHandler;
                // Value stays null for standard items; the handler has only Action to go on,
                // unlike the generated submenus, which put data in Value.
                menuItem.CommandParameter = new MenuCommandArgs { Action = model.MenuAction,
                    Value = null
                };
            }

            // Recursively add children
            if (model.Children != null)
            {
                // Each child goes through the same path, so generated submenus and separators can
                // appear at any depth. Recursion depth follows the nesting in the JSON.
                foreach (var child in model.Children)
                {
                    var childItems = CreateMenuItems(child, genericHandler, albumId);
                    foreach (var childItem in childItems)
                    {
                        menuItem.Items.Add(childItem);
                    }
                }
            }

            result.Add(menuItem);
            return result;
        }

        /// <summary>
        /// Uses the model's caption when one is set, otherwise the translated default. Children run
        /// from highest to lowest, and Value is the rating in half-star units, not the star count.
        /// </summary>
        private static RadMenuItem BuildRatingMenu(CustomContextMenuItem model, System.Windows.Input.ICommand genericHandler)
        {
            var root = new RadMenuItem
            {
                Header = string.IsNullOrEmpty(model.Caption) ? TranslationHelper.GetString("SetRating") : model.Caption
            };

            // Sub-items 5.0 down to 0.0
            for (int i = 10; i >= 0; i--)
            {
                double starValue = i / 2.0;

                // For i = 0 the header is the translated "NoRating" text rather than "0 Stars";
                // the Value sent is 0.
                var item = new RadMenuItem
                {
                    Header = starValue == 0 ? TranslationHelper.GetString("NoRating") : $"{starValue} Stars",
                    Command = genericHandler,
                    CommandParameter = new MenuCommandArgs { Action = CustomContextMenuItemAction.SetRating, Value = i }
                };

                root.Items.Add(item);
            }

            return root;
        }

        /// <summary>
        /// One child per entry in ReleaseTypeCollection, read when Build runs, in that collection's
        /// order. Value carries the entry's ReleaseType and Header its DisplayName. An empty
        /// collection leaves an empty submenu.
        /// </summary>
        private static RadMenuItem BuildReleaseTypeMenu(CustomContextMenuItem model, System.Windows.Input.ICommand genericHandler)
        {
            var root = new RadMenuItem
            {
                Header = string.IsNullOrEmpty(model.Caption) ? TranslationHelper.GetString("SetReleaseType") : model.Caption
            };

            foreach (var item in ContentDataSources.Instance.ReleaseTypeCollection)
            {
                var mi = new RadMenuItem
                {
                    Header = item.DisplayName,
                    Command = genericHandler,
                    CommandParameter = new MenuCommandArgs { Action = CustomContextMenuItemAction.SetReleaseType, Value = item.ReleaseType }
                };
                root.Items.Add(mi);
            }
            
            return root;
        }

        /// <summary>
        /// Two fixed children that send the same action with Value true and Value false, so the
        /// handler reads the Value to know whether to set or clear.
        /// </summary>
        private static RadMenuItem BuildSetFavouriteMenu(CustomContextMenuItem model, System.Windows.Input.ICommand genericHandler)
        {
            var root = new RadMenuItem
            {
                Header = string.IsNullOrEmpty(model.Caption) ? TranslationHelper.GetString("SetFavourite") : model.Caption
            };

            var setItem = new RadMenuItem
            {
                Header = TranslationHelper.GetString("SetAsFavourite"),
                Command = genericHandler,
                CommandParameter = new MenuCommandArgs { Action = CustomContextMenuItemAction.SetFavourite, Value = true }
            };
            root.Items.Add(setItem);

            var unsetItem = new RadMenuItem
            {
                Header = TranslationHelper.GetString("UnsetAsFavourite"),
                Command = genericHandler,
                CommandParameter = new MenuCommandArgs { Action = CustomContextMenuItemAction.SetFavourite, Value = false }
            };
            root.Items.Add(unsetItem);

            return root;
        }
        
        /// <summary>
        /// The tag lets the Opening handler in Build find this root and refill it. The first fill
        /// comes from _scriptTree, which PrecalcScripts has just updated.
        /// </summary>
        private static RadMenuItem BuildScriptsMenu(CustomContextMenuItem model, System.Windows.Input.ICommand genericHandler)
        {
            var root = new RadMenuItem
            {
                Header = string.IsNullOrEmpty(model.Caption) ? TranslationHelper.GetString("Scripts") : model.Caption,
                Tag = "ScriptsRootMenu"
            };
        
            BuildMenuFromTree(_scriptTree, root, genericHandler);
        
            return root;
        }
        
        /// <summary>
        /// Walks the tree depth-first in list order, so the menu mirrors the scan: within each
        /// folder, script entries come before subfolders. Folders become submenus and scripts
        /// become command items. Empty folders still produce an empty submenu.
        /// </summary>
        private static void BuildMenuFromTree(IList<ScriptsItem> tree, RadMenuItem parentItem, System.Windows.Input.ICommand genericHandler)
        {
            foreach (var item in tree)
            {
                if (item.IsFolder) // subfolder
                {
                    var folderMenuItem = new RadMenuItem
                    {
                        Header = item.Header
                    };
                    try
                    {
                        // Picks the icon from ImagesDark when UseLightTheme is true and from
                        // Images otherwise. Any failure building the image is swallowed, so the
                        // folder item is still added, just without an icon.
                        var iconPath = HeliumGlobal.Instance.UseLightTheme ? "pack://application:,,,/Helium.App;component/ImagesDark/folder.png" : "pack://application:,,,/Helium.App;component/Images/folder.png";
                        folderMenuItem.Icon = new Image { Width = 16, Height = 16, Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(iconPath, UriKind.Absolute)) };
                    }
                    catch { }
        
                    parentItem.Items.Add(folderMenuItem);
                    // Recurses so nested script folders become nested submenus.
                    BuildMenuFromTree(item.Children, folderMenuItem, genericHandler);
                }
                else
                {
                    // Each script item sends the Scripts action with a ScriptExecArgs whose
                    // Filename is the metadata file path found by ScanScriptTree.
                    var menuItem = new RadMenuItem
                    {
                        Header = item.Header,
                        Tag = 10,
                        Command = genericHandler,
                        CommandParameter = new MenuCommandArgs { Action = CustomContextMenuItemAction.Scripts, Value = new ScriptExecArgs { Filename = item.Filename } }
                    };
        
                    parentItem.Items.Add(menuItem);
                }
            }
        }
        
        /// <summary>
        /// Reloads the external applications service every time this submenu is built, so the list
        /// reflects the service's current data. MenuBuilder then adds the items; its second
        /// argument here is null.
        /// </summary>
        private static RadMenuItem BuildExternalAppsMenu(CustomContextMenuItem model)
        {
            var root = new RadMenuItem
            {
                Header = string.IsNullOrEmpty(model.Caption) ? TranslationHelper.GetString("ExternalApplications") : model.Caption
            };
            
            // Reload the external applications to ensure up-to-date data
            ServiceLocator.Instance.ExternalApplicationsService.Load();
            MenuBuilder.BuildExternalAppsMenu(root, null);
            
            return root;
        }
        
        /// <summary>
        /// The tag is what EnableTracklistItems and EnableMyComputerTracklistItems look up. Order:
        /// Extract submenu, Switch submenu, six direct commands, then the Download submenu.
        /// </summary>
        private static RadMenuItem BuildTaggingToolsMenu(CustomContextMenuItem model, System.Windows.Input.ICommand genericHandler)
        {
            var root = new RadMenuItem
            {
                Header = string.IsNullOrEmpty(model.Caption) ? TranslationHelper.GetString("TaggingTools") : model.Caption,
                Tag = "TaggingToolsMenu"
            };

            root.Items.Add(BuildExtractMenu(genericHandler));
            root.Items.Add(BuildSwitchMenu(genericHandler));

            // Every tagging tool item shares the TaggingTools action, and the TaggingToolsActions
            // value in Value tells the handler which operation to run.
            CreateAndAddItem(root, genericHandler, TranslationHelper.GetString("Apply"), CustomContextMenuItemAction.TaggingTools, TaggingToolsActions.Apply);
            CreateAndAddItem(root, genericHandler, TranslationHelper.GetString("ApplyDown"), CustomContextMenuItemAction.TaggingTools, TaggingToolsActions.ApplyDown);
            CreateAndAddItem(root, genericHandler, TranslationHelper.GetString("Replace"), CustomContextMenuItemAction.TaggingTools, TaggingToolsActions.Replace);
            CreateAndAddItem(root, genericHandler, TranslationHelper.GetString("AutoTrack"), CustomContextMenuItemAction.TaggingTools, TaggingToolsActions.AutoTrack);
            CreateAndAddItem(root, genericHandler, TranslationHelper.GetString("Capitalize"), CustomContextMenuItemAction.TaggingTools, TaggingToolsActions.Capitalize);
            CreateAndAddItem(root, genericHandler, TranslationHelper.GetString("FilenameToTag"), CustomContextMenuItemAction.TaggingTools, TaggingToolsActions.FilenameToTag);

            root.Items.Add(BuildDownloadMenu(genericHandler));

            return root;
        }

        /// <summary>
        /// Fixed submenu: two action commands and two script commands, with a RadMenuSeparatorItem
        /// between them. It is reached only through a model node whose action is Automation.
        /// </summary>
        private static RadMenuItem BuildAutomationMenu(System.Windows.Input.ICommand genericHandler)
        {
            var root = new RadMenuItem
            {
                Header = TranslationHelper.GetString("Automation")
            };

            CreateAndAddItem(root, genericHandler, TranslationHelper.GetString("EditActions"), CustomContextMenuItemAction.Automation, AutomationActions.EditActions);
            CreateAndAddItem(root, genericHandler, TranslationHelper.GetString("RunAction"), CustomContextMenuItemAction.Automation, AutomationActions.RunActions);

            // Separators in generated submenus use RadMenuSeparatorItem, whereas separators from
            // the model are RadMenuItems with IsSeparator set.
            root.Items.Add(new RadMenuSeparatorItem());

            CreateAndAddItem(root, genericHandler, TranslationHelper.GetString("RunScriptMenu"), CustomContextMenuItemAction.Automation, AutomationActions.RunScript);
            CreateAndAddItem(root, genericHandler, TranslationHelper.GetString("ShowScriptLog"), CustomContextMenuItemAction.Automation, AutomationActions.ShowScriptLog);

            return root;
        }

        /// <summary>
        /// Two commands sharing the VolumeGain action; Value selects track gain or album gain.
        /// </summary>
        private static RadMenuItem BuildVolumeGainMenu(System.Windows.Input.ICommand genericHandler)
        {
            var root = new RadMenuItem
            {
                Header = TranslationHelper.GetString("VolumeGain")
            };

            CreateAndAddItem(root, genericHandler, TranslationHelper.GetString("CalculateTrackGain"), CustomContextMenuItemAction.VolumeGain, VolumeGainActions.TrackGain);
            CreateAndAddItem(root, genericHandler, TranslationHelper.GetString("CalculateAlbumGain"), CustomContextMenuItemAction.VolumeGain, VolumeGainActions.AlbumGain);

            return root;
        }

        /// <summary>
        /// Nested under tagging tools; both items send the TaggingTools action, with the download
        /// kind in Value.
        /// </summary>
        private static RadMenuItem BuildDownloadMenu(System.Windows.Input.ICommand genericHandler)
        {
            var root = new RadMenuItem
            {
                Header = TranslationHelper.GetString("Download")
            };

            CreateAndAddItem(root, genericHandler, TranslationHelper.GetString("DownloadAlbumInfo"), CustomContextMenuItemAction.TaggingTools, TaggingToolsActions.DownloadAlbum);
            CreateAndAddItem(root, genericHandler, TranslationHelper.GetString("DownloadTrackInfo"), CustomContextMenuItemAction.TaggingTools, TaggingToolsActions.DownloadTrackInfo);

            return root;
        }

        /// <summary>
        /// Eight title and artist splitting commands, a separator, then the multiple-artists
        /// command; all send TaggingTools with the specific operation in Value.
        /// </summary>
        private static RadMenuItem BuildExtractMenu(System.Windows.Input.ICommand genericHandler)
        {
            var root = new RadMenuItem
            {
                Header = TranslationHelper.GetString("Extract")
            };

            CreateAndAddItem(root, genericHandler, TranslationHelper.GetString("ExtractTitleRemix"), CustomContextMenuItemAction.TaggingTools, TaggingToolsActions.ExtractTitleRemix);
            CreateAndAddItem(root, genericHandler, TranslationHelper.GetString("ExtractTitleSubtitle"), CustomContextMenuItemAction.TaggingTools, TaggingToolsActions.ExtractTitleSubtitle);
            CreateAndAddItem(root, genericHandler, TranslationHelper.GetString("ExtractTitleRemixSubtitle"), CustomContextMenuItemAction.TaggingTools, TaggingToolsActions.ExtractTitleRemixSubtitle);
            CreateAndAddItem(root, genericHandler, TranslationHelper.GetString("ExtractArtistDashTitle"), CustomContextMenuItemAction.TaggingTools, TaggingToolsActions.ExtractArtistDashTitle);
            CreateAndAddItem(root, genericHandler, TranslationHelper.GetString("ExtractArtistSlashTitle"), CustomContextMenuItemAction.TaggingTools, TaggingToolsActions.ExtractArtistSlashTitle);
            CreateAndAddItem(root, genericHandler, TranslationHelper.GetString("ExtractTitleDashArtist"), CustomContextMenuItemAction.TaggingTools, TaggingToolsActions.ExtractTitleDashArtist);
            CreateAndAddItem(root, genericHandler, TranslationHelper.GetString("ExtractTitleSlashArtist"), CustomContextMenuItemAction.TaggingTools, TaggingToolsActions.ExtractTitleSlashArtist);
            CreateAndAddItem(root, genericHandler, TranslationHelper.GetString("ExtractCustom"), CustomContextMenuItemAction.TaggingTools, TaggingToolsActions.ExtractCustom);
            
            root.Items.Add(new RadMenuSeparatorItem());

            CreateAndAddItem(root, genericHandler, TranslationHelper.GetString("ExtractMultipleArtists"), CustomContextMenuItemAction.TaggingTools, TaggingToolsActions.ExtractMultipleArtists);

            return root;
        }

        /// <summary>
        /// Five commands that switch the values of two fields; each sends TaggingTools with its
        /// TaggingToolsActions value.
        /// </summary>
        private static RadMenuItem BuildSwitchMenu(System.Windows.Input.ICommand genericHandler)
        {
            var root = new RadMenuItem
            {
                Header = TranslationHelper.GetString("Switch")
            };

            CreateAndAddItem(root, genericHandler, TranslationHelper.GetString("SwitchWithArtist"), CustomContextMenuItemAction.TaggingTools, TaggingToolsActions.SwitchWithArtist);
            CreateAndAddItem(root, genericHandler, TranslationHelper.GetString("SwitchWithTitle"), CustomContextMenuItemAction.TaggingTools, TaggingToolsActions.SwitchWithTitle);
            CreateAndAddItem(root, genericHandler, TranslationHelper.GetString("SwitchWithAlbum"), CustomContextMenuItemAction.TaggingTools, TaggingToolsActions.SwitchWithAlbum);
            CreateAndAddItem(root, genericHandler, TranslationHelper.GetString("SwitchWithRemix"), CustomContextMenuItemAction.TaggingTools, TaggingToolsActions.SwitchWithRemix);
            CreateAndAddItem(root, genericHandler, TranslationHelper.GetString("SwitchWithSubtitle"), CustomContextMenuItemAction.TaggingTools, TaggingToolsActions.SwitchWithSubtitle);
            
            return root;
        }

        /// <summary>
        /// The premium check happens when Build runs, so a menu built before the edition changes
        /// keeps whichever variant it got.
        /// </summary>
        private static RadMenuItem BuildAlbumCollectionsMenu(System.Windows.Input.ICommand genericHandler, int albumId)
        {
            if (!GeneralAppHelpers.IsPremiumVersion)
            {
                // The placeholder has no tag, command or children, so EnableAlbumItems cannot find
                // it and never rebuilds it.
                return new RadMenuItem() { Header = "Album collections requires Premium version"};
            }
            
            var root = new RadMenuItem
            {
                Header = TranslationHelper.GetString("AlbumCollections"),
                Tag = "AlbumCollectionsMenu"
            };
            
            // Filled through the same routine EnableAlbumItems uses, so the first build and later
            // refreshes produce the same layout.
            InternalBuildAlbumCollections(root, genericHandler, albumId);

            return root;
        }

        /// <summary>
        /// Clears and refills root: a CreateNew command, a separator, then one checkable item per
        /// album collection. Clearing first keeps repeated refreshes from duplicating entries.
        /// </summary>
        private static void InternalBuildAlbumCollections(RadMenuItem root, System.Windows.Input.ICommand? genericHandler, int albumId)
        {
            root.Items.Clear();
            
            // Value is the enum AlbumCollectionActions.CreateNew, while per-collection items send
            // an AlbumCollectionArgs, so the handler tells them apart by the type of Value.
            CreateAndAddItem(root, genericHandler!, TranslationHelper.GetString("CreateNew"), CustomContextMenuItemAction.AlbumCollections, AlbumCollectionActions.CreateNew);

            root.Items.Add(new RadMenuSeparatorItem());

            IAlbumViewBusiness viewBusiness = ServiceLocator.Instance.AlbumViewBusiness;
            
            // Collections come from the business service at call time, in its order; each one
            // costs a separate AlbumIsContainedInCollection query. With albumId -1 (Build's
            // default) the check is made for that id too.
            foreach (AlbumCollectionItem collectionItem in viewBusiness.AlbumCollectionItems)
            {
                var albumIsContainedInCollection = viewBusiness.AlbumIsContainedInCollection(albumId, collectionItem.Id);
                
                // IsSet records the membership at menu-build time, so the handler can tell whether
                // the click should add the album or remove it.
                var albumCollectionArgs = new AlbumCollectionArgs
                {
                    AlbumId = albumId,
                    CollectionId = collectionItem.Id,
                    IsSet = albumIsContainedInCollection
                };
                
                // The check mark shows current membership, using the same value as IsSet.
                CreateAndAddItem(root, genericHandler!, collectionItem.DisplayName, CustomContextMenuItemAction.AlbumCollections, albumCollectionArgs, albumIsContainedInCollection);
            }
        }

        /// <summary>
        /// Shared factory for generated command items: each wraps action and value in a new
        /// MenuCommandArgs and is appended to the end of parent, so the call order decides the
        /// visible order. Unchecked unless isChecked is passed.
        /// </summary>
        private static void CreateAndAddItem(RadMenuItem parent, System.Windows.Input.ICommand genericHandler, string header, CustomContextMenuItemAction action, object value, bool isChecked = false)
        {
            var item = new RadMenuItem
            {
                Header = header,
                Command = genericHandler,
                CommandParameter = new MenuCommandArgs { Action = action, Value = value },
                IsChecked = isChecked
            };
            parent.Items.Add(item);
        }
        
        /// <summary>
        /// Replaces the shared _scriptTree with a fresh scan. Build calls it before creating items
        /// so BuildScriptsMenu sees the current folder contents.
        /// </summary>
        private static void PrecalcScripts()
        {
            _scriptTree = ScanScriptTree(TalrofenHelpers.AppScriptsFolder);
        }
        
        /// <summary>
        /// Returns an empty list for a missing folder. Each *.json file in the folder becomes a
        /// script entry titled by its metadata's ScriptName. Files that fail to read or parse are
        /// skipped silently. Every subfolder becomes a folder entry, even when it holds no scripts.
        /// </summary>
        internal static List<ScriptsItem> ScanScriptTree(string sDir)
        {
            var list = new List<ScriptsItem>();

            if (!Directory.Exists(sDir))
                return list;

            // Metadata-Dateien im Ordner
            foreach (var file in Directory.GetFiles(sDir, "*.json"))
            {
                try
                {
                    string json = System.IO.File.ReadAllText(file);
                    // If the file holds a bare JSON null, reading ScriptName throws a
                    // NullReferenceException, which the catch below absorbs, so that file is
                    // skipped like any other unreadable one.
                    var metadata = JsonSerializer.Deserialize<NeonScriptMetadata>(json)!;

                    // Filename is the metadata .json path itself; it is non-null, which keeps
                    // IsFolder false for script entries.
                    list.Add(new (
                        metadata.ScriptName,
                        Filename: file,
                        Children: new ()
                    ));
                }
                catch
                {
                }
            }

            // Unterordner
            foreach (var sub in Directory.GetDirectories(sDir))
            {
                // Recursion follows the folder depth on disk; each level's scripts come before its
                // subfolders.
                var children = ScanScriptTree(sub);

                // A null Filename is what marks this entry as a folder, through IsFolder.
                list.Add(new (
                    Header: Path.GetFileName(sub),
                    Filename: null,
                    Children: children
                ));
            }

            return list;
        }

        /// <summary>
        /// Starts empty, so a Scripts submenu built before any scan has no children. PrecalcScripts
        /// replaces the list on each Build, and menus already built keep whatever children they
        /// were given.
        /// </summary>
        private static List<ScriptsItem> _scriptTree = new ();

        /// <summary>
        /// One node of the script tree: Header is the display text, Filename the metadata path for
        /// scripts, and Children the nested entries for folders.
        /// </summary>
        internal record ScriptsItem(string Header, string? Filename, List<ScriptsItem> Children)
        {
            /// <summary>
            /// Folder-ness is derived rather than stored, so any entry created with a null Filename
            /// is treated as a folder by BuildMenuFromTree.
            /// </summary>
            public bool IsFolder => Filename == null;
        };
    }
}
