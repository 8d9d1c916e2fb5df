/*
 * Backs an options page for editing the application toolbar: which commands it shows, in what
 * order, and with what caption and colour. The constructor reads the current default-action and
 * script names from the HeliumGlobal singleton and wires the commands. Populate must run next: it
 * copies the toolbar manager's items into ToolbarItems, builds the fixed picker list and the
 * colour list. Moving, adding and removing items changes only this copy until SaveSettings hands
 * it back to the manager. The action and script pickers, by contrast, write their choice to
 * HeliumGlobal at once.
 */
using System.Collections.ObjectModel;
using Helium.App.Classes;
using Helium.App.Dialogs;
using Telerik.Windows.Controls;
using Helium.App.Features.Scripting;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.Helpers;
using Helium.App.Models.Helpers;

namespace Helium.App.Features.Options.Toolbar;

/// <summary>
/// Every bindable property raises change notification on set except SelectedAvailableToolbarItem.
/// That property is read only when AddCommand runs, so nothing needs to observe it.
/// </summary>
public class OptionsToolbarVm : ViewModelBase
{
    #region Fields

    /// <summary>
    /// Row selected in the toolbar list; the move and remove commands act on it.
    /// </summary>
    private ToolbarItem _selecedToolbarItem;
    /// <summary>
    /// Picker entries, one per command, rebuilt by each Populate call.
    /// </summary>
    private ObservableCollection<ToolbarItem> _availableItems;
    /// <summary>
    /// Working copy of the toolbar, in display order; it stays null until Populate runs.
    /// </summary>
    private ObservableCollection<ToolbarItem> _toolbarItems;
    private ObservableCollection<ToolbarButtonColor> _colors;
    /// <summary>
    /// Display names of the three default actions and the default script. The constructor seeds
    /// them from HeliumGlobal and the select commands refresh them.
    /// </summary>
    private string _selectedAction1;
    private string _selectedAction2;
    private string _selectedAction3;
    private string _selectedScript;

    #endregion

    /// <summary>
    /// Holds every value of the ColorPreset enum, filled once in the constructor.
    /// </summary>
    public List<ColorPreset> Presets { get; set; }
    public RelayCommand SelectScriptCommand { get; }
    public RelayCommand SelectAction1Command { get; }
    public RelayCommand SelectAction2Command { get; }
    public RelayCommand SelectAction3Command { get; }
    public RelayCommand MoveUpCommand { get; }
    public RelayCommand MoveDownCommand { get; }
    public RelayCommand RemoveCommand { get; }

    /// <summary>
    /// Setting this raises a notification, but nothing in this class tells the commands to re-check
    /// whether they can run.
    /// </summary>
    public ToolbarItem SelectedToolbarItem
    {
        get { return _selecedToolbarItem; }
        set
        {
            _selecedToolbarItem = value;
            OnPropertyChanged(() => SelectedToolbarItem);
        }
    }

    public RelayCommand AddCommand { get; }

    /// <summary>
    /// A plain auto-property; AddCommand reads it when run and copies from it.
    /// </summary>
    public ToolbarItem SelectedAvailableToolbarItem { get; set; }

    public ObservableCollection<ToolbarItem> AvailableItems
    {
        get { return _availableItems; }
        set
        {
            _availableItems = value;
            OnPropertyChanged(() => AvailableItems);
        }
    }

    public ObservableCollection<ToolbarItem> ToolbarItems
    {
        get { return _toolbarItems; }
        set
        {
            _toolbarItems = value;
            OnPropertyChanged(() => ToolbarItems);
        }
    }

    public ObservableCollection<ToolbarButtonColor> Colors
    {
        get { return _colors; }
        set
        {
            _colors = value;
            OnPropertyChanged(() => Colors);
        }
    }

    public string SelectedAction1
    {
        get { return _selectedAction1; }
        set
        {
            _selectedAction1 = value;
            OnPropertyChanged(() => SelectedAction1);
        }
    }

    public string SelectedAction2
    {
        get { return _selectedAction2; }
        set
        {
            _selectedAction2 = value;
            OnPropertyChanged(() => SelectedAction2);
        }
    }

    public string SelectedAction3
    {
        get { return _selectedAction3; }
        set
        {
            _selectedAction3 = value;
            OnPropertyChanged(() => SelectedAction3);
        }
    }

    public string SelectedScript
    {
        get { return _selectedScript; }
        set
        {
            _selectedScript = value;
            OnPropertyChanged(() => SelectedScript);
        }
    }

    /// <summary>
    /// Loads the working toolbar, the picker list and the colour list. Call it before any command
    /// that touches ToolbarItems, or those commands meet a null collection.
    /// </summary>
    public void Populate()
    {
        // The manager comes from the service locator, and SaveSettings resolves it the same way to
        // write back.
        var toolbarManager = ServiceLocator.Instance.Resolve<IToolbarManager>();

        // Any exception while reading the stored items is treated as unusable data. The manager is
        // reset to its defaults and read once more; a second failure propagates to the caller.
        try
        {
            // The collection expression builds a new collection. List edits here leave the
            // manager's own list alone, but both lists share the same item objects.
            ToolbarItems = [.. toolbarManager.ToolbarItems];
        }
        catch
        {
            // After the defaults are restored, the retry on the next line reads the default
            // toolbar.
            toolbarManager.DefaultInit();
            ToolbarItems = [.. toolbarManager.ToolbarItems];
        }

        // Gives one entry for each command the user may add, in the order the picker shows them.
        // Captions are translated here, so they follow the language active when Populate runs.
        var availableItems = new List<ToolbarItem>
        {
            new()
            {
                ToolbarCommand = ToolbarCommand.AddToDatabase,
                Caption = TranslationHelper.GetString("AddFilesToLibrary", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.AdvancedSearch,
                Caption = TranslationHelper.GetString("AdvancedSearch", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.AdvancedTagEditor,
                Caption = TranslationHelper.GetString("AdvancedTagEditor", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.AnalyseFiles,
                Caption = TranslationHelper.GetString("AnalyseFiles", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.ArtistsView,
                Caption = TranslationHelper.GetString("ArtistsView", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.Backup,
                Caption = TranslationHelper.GetString("Backup", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.CdRipper,
                Caption = TranslationHelper.GetString("CdRipper", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.CheckForUpdates,
                Caption = TranslationHelper.GetString("CheckForUpdatesMenu", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.ClearPlayQueue,
                Caption = TranslationHelper.GetString("ClearPlayQueue", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.ConvertFiles,
                Caption = TranslationHelper.GetString("ConvertFiles", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.CopyFiles,
                Caption = TranslationHelper.GetString("CopyFilesMenu", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.DownloadAlbumPictures,
                Caption = TranslationHelper.GetString("DownloadAlbumPicturesMenu", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.DownloadArtstPictures,
                Caption = TranslationHelper.GetString("DownloadArtistPictures", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.DuplicateFinder,
                Caption = TranslationHelper.GetString("DuplicateFinder", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.EditSubtracks,
                Caption = TranslationHelper.GetString("EditSubtracks", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.Exit,
                Caption = TranslationHelper.GetString("Exit", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.GenresView,
                Caption = TranslationHelper.GetString("GenresView", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.JoinFile,
                Caption = TranslationHelper.GetString("JoinFiles", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.LabelsView,
                Caption = TranslationHelper.GetString("LabelsView", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.LibraryManagement,
                Caption = TranslationHelper.GetString("LibraryManagement", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.Logout,
                Caption = TranslationHelper.GetString("Logout", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.ManageAlbumCollections,
                Caption = TranslationHelper.GetString("ManageAlbumCollections", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.ManageGenres,
                Caption = TranslationHelper.GetString("ManageGenresMenu", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.ManageUsers,
                Caption = TranslationHelper.GetString("ManageUsers", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.MoveFiles,
                Caption = TranslationHelper.GetString("MoveItems", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.MusicExplorer,
                Caption = TranslationHelper.GetString("MusicExplorer", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.Options,
                Caption = TranslationHelper.GetString("Options", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.ReleasesView,
                Caption = TranslationHelper.GetString("ReleasesView", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.RenameFiles,
                Caption = TranslationHelper.GetString("RenameFiles", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.Restore,
                Caption = TranslationHelper.GetString("Restore", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.RunScript,
                Caption = TranslationHelper.GetString("RunScript", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.SaveAlbumPicturesToTags,
                Caption = TranslationHelper.GetString("SaveAlbumPicturesToTags", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.SelectColumns,
                Caption = TranslationHelper.GetString("SelectColumns", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.SplitFile,
                Caption = TranslationHelper.GetString("SplitFile", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.StatisticsView,
                Caption = TranslationHelper.GetString("StatisticsView", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.TagEditor,
                Caption = TranslationHelper.GetString("TagEditor", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.ToggleVisualization,
                Caption = TranslationHelper.GetString("ToggleVisualizations", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.TracksView,
                Caption = TranslationHelper.GetString("TracksView", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.UpdateLibrary,
                Caption = TranslationHelper.GetString("UpdateLibrary", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.YearsView,
                Caption = TranslationHelper.GetString("YearsView", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.FileSync,
                Caption = TranslationHelper.GetString("FileSyncMenu", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.ToggleMultiselect,
                Caption = TranslationHelper.GetString("ToggleMultiSelectMenu", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.MoveFolder,
                Caption = TranslationHelper.GetString("MoveFolder", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.RunAction,
                Caption = TranslationHelper.GetString("RunAction", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.RunDefaultAction1,
                Caption = TranslationHelper.GetString("RunDefaultAction1", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.RunDefaultAction2,
                Caption = TranslationHelper.GetString("RunDefaultAction2", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.RunDefaultAction3,
                Caption = TranslationHelper.GetString("RunDefaultAction3", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.RunDefaultScript,
                Caption = TranslationHelper.GetString("RunDefaultScript", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.EditMultipleArtists,
                Caption = TranslationHelper.GetString("EditMultipleArtists_ENDINGDOTS", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.AutoTagWithDiscogs,
                Caption = TranslationHelper.GetString("AutoTagWithDiscogs_ENDINGDOTS", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.BrowseAndSearch,
                Caption = TranslationHelper.GetString("BrowseAndSearch", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.BrowseInWindowsExplorer,
                Caption = TranslationHelper.GetString("BrowseFolderInWindowsExplorer", StringCasing.Normal)
            },
            new()
            {
                ToolbarCommand = ToolbarCommand.FilenameToTag,
                Caption = TranslationHelper.GetString("FileNameToTag_ENDINGDOTS", StringCasing.Normal)
            }
        };
        // The plain list stays in use for the caption lookup below, while the bound collection
        // wraps its items.
        AvailableItems = new ObservableCollection<ToolbarItem>(availableItems);
        // Items with no caption of the user's (the default toolbar's) show the command's caption, as on the toolbar.
        foreach (var item in ToolbarItems.Where(x => string.IsNullOrEmpty(x.Caption)))
            item.Caption = availableItems.FirstOrDefault(x => x.ToolbarCommand == item.ToolbarCommand)?.Caption;

        // Offers seven hues, each in a base, dark and light form, giving 21 choices.
        var colors = new List<ToolbarButtonColor>
        {
            ToolbarButtonColor.Aqua,
            ToolbarButtonColor.Blue,
            ToolbarButtonColor.Green,
            ToolbarButtonColor.Grey,
            ToolbarButtonColor.Pink,
            ToolbarButtonColor.Red,
            ToolbarButtonColor.Yellow,
            ToolbarButtonColor.DarkAqua,
            ToolbarButtonColor.DarkBlue,
            ToolbarButtonColor.DarkGreen,
            ToolbarButtonColor.DarkGrey,
            ToolbarButtonColor.DarkPink,
            ToolbarButtonColor.DarkRed,
            ToolbarButtonColor.DarkYellow,
            ToolbarButtonColor.LightAqua,
            ToolbarButtonColor.LightBlue,
            ToolbarButtonColor.LightGreen,
            ToolbarButtonColor.LightGrey,
            ToolbarButtonColor.LightPink,
            ToolbarButtonColor.LightRed,
            ToolbarButtonColor.LightYellow
        };
        // Assigning this to the ObservableCollection-typed property compiles only because
        // BaseCollection derives from it.
        Colors = new Telerik.Windows.Diagrams.Core.BaseCollection<ToolbarButtonColor>(colors);
    }

    /// <summary>
    /// Writes the edited toolbar back to the manager and persists it; until this runs, moves, adds
    /// and removes exist only in this view model.
    /// </summary>
    public void SaveSettings()
    {
        // Takes a snapshot first, so the manager gets its own collection, and later edits here do
        // not reorder or resize it.
        var toolbarItems = ToolbarItems.ToList();

        var toolbarManager = ServiceLocator.Instance.Resolve<IToolbarManager>();
        // Replaces the manager's list whole rather than merging, so removed items vanish from it
        // too.
        toolbarManager.ToolbarItems = new ObservableCollection<ToolbarItem>(toolbarItems);
        toolbarManager.SaveData();
    }

    /// <summary>
    /// Allows a move up only for a selected item that is not already first.
    /// </summary>
    private bool CanMoveUp()
    {
        if (SelectedToolbarItem == null)
        {
            return false;
        }

        // For an item not found in the list, IndexOf gives -1, which also yields false. For
        // example, index 0 gives false and index 2 gives true.
        return _toolbarItems.IndexOf(SelectedToolbarItem) > 0;
    }

    /// <summary>
    /// Allows a move down only while the selected item is not last.
    /// </summary>
    private bool CanMoveDown()
    {
        if (SelectedToolbarItem == null)
        {
            return false;
        }
        // With 5 items the last index is 4; 4 < 4 is false, so a move is refused, while index 3 is
        // allowed.
        return _toolbarItems.IndexOf(SelectedToolbarItem) < _toolbarItems.Count - 1;
    }

    /// <summary>
    /// Sets up the displayed names, the preset list and every command, but not the toolbar lists,
    /// which wait for Populate.
    /// </summary>
    public OptionsToolbarVm()
    {
        // These values are only names for display; the matching template ids stay in HeliumGlobal
        // and change only through the select commands below.
        SelectedAction1 = HeliumGlobal.Instance.SelectedToolbarAction1Name;
        SelectedAction2 = HeliumGlobal.Instance.SelectedToolbarAction2Name;
        SelectedAction3 = HeliumGlobal.Instance.SelectedToolbarAction3Name;
        SelectedScript = HeliumGlobal.Instance.SelectedToolbarScriptName;

        // Enum.GetValues yields boxed values, and each one is cast back to ColorPreset before it
        // is stored.
        var presets = new List<ColorPreset>();
        foreach (var p in Enum.GetValues(typeof(ColorPreset)))
        {
            presets.Add((ColorPreset)p);
        }
        Presets = presets;

        // The move commands pass a one-element index list to the collection's MoveUp or MoveDown
        // helper. CanMoveUp and CanMoveDown guard them against a missing selection.
        MoveUpCommand = new RelayCommand(o =>
        {
            // The index is looked up again at run time, so it matches the list's current order
            // rather than the one from when the item was selected.
            var index = ToolbarItems.IndexOf(SelectedToolbarItem);
            ToolbarItems.MoveUp(new List<int> {index});
        }, CanMoveUp);

        MoveDownCommand = new RelayCommand(o =>
        {
            var index = ToolbarItems.IndexOf(SelectedToolbarItem);
            ToolbarItems.MoveDown(new List<int> {index});
        }, CanMoveDown);

        // Removes the selected object from the working list. The removal reaches the stored
        // toolbar only after SaveSettings.
        RemoveCommand = new RelayCommand(o => { ToolbarItems.Remove(SelectedToolbarItem); },
            () => { return SelectedToolbarItem != null; });

        // Adds a new item built from the selected picker entry. Nothing checks for an existing
        // entry, so one command can appear on the toolbar more than once.
        AddCommand = new RelayCommand(o =>
        {
            // Creates a fresh object, so later caption or colour edits on the toolbar row leave
            // the picker entry unchanged. New buttons start blue with the picker's translated
            // caption.
            ToolbarItems.Add(new ToolbarItem
            {
                ToolbarCommand = SelectedAvailableToolbarItem.ToolbarCommand,
                ToolbarButtonColor = ToolbarButtonColor.Blue,
                Caption = SelectedAvailableToolbarItem.Caption
            });
        }, () => { return SelectedAvailableToolbarItem != null; });

        // Each of the three action commands opens the action-manager template dialog and stores
        // the chosen template's description and id for its own slot.
        SelectAction1Command = new RelayCommand(o =>
        {
            // A null result leaves the shown name and the stored settings as they were.
            var template = LoadTemplateDialog.LoadFullTemplate(TemplateType.ActionManager);
            if (template != null)
            {
                SelectedAction1 = template.Description;
                // Writes straight to HeliumGlobal, so the choice applies without SaveSettings and
                // stays even if the toolbar edits are abandoned.
                HeliumGlobal.Instance.SelectedToolbarAction1Name = template.Description;
                HeliumGlobal.Instance.SelectedToolbarAction1Id = template.TemplateId;
            }
        }, () => { return true; });

        // Fills slot 2 the same way slot 1 is filled above.
        SelectAction2Command = new RelayCommand(o =>
        {
            var template = LoadTemplateDialog.LoadFullTemplate(TemplateType.ActionManager);
            if (template != null)
            {
                SelectedAction2 = template.Description;
                HeliumGlobal.Instance.SelectedToolbarAction2Name = template.Description;
                HeliumGlobal.Instance.SelectedToolbarAction2Id = template.TemplateId;
            }
        }, () => { return true; });

        // Fills slot 3 the same way slot 1 is filled above.
        SelectAction3Command = new RelayCommand(o =>
        {
            var template = LoadTemplateDialog.LoadFullTemplate(TemplateType.ActionManager);
            if (template != null)
            {
                SelectedAction3 = template.Description;
                HeliumGlobal.Instance.SelectedToolbarAction3Name = template.Description;
                HeliumGlobal.Instance.SelectedToolbarAction3Id = template.TemplateId;
            }
        }, () => { return true; });

        // The script command opens the script chooser, which returns the file name and passes the
        // title back through the out parameter.
        SelectScriptCommand = new RelayCommand(o =>
        {
            // The file name and title are stored exactly as the window returns them. The result
            // gets no null test before it is written.
            var filename = SelectScriptWindow.RunScript(out string title);
            // Like the action choices, this goes straight to HeliumGlobal instead of waiting for
            // SaveSettings.
            HeliumGlobal.Instance.SelectedToolbarScript = filename;
            HeliumGlobal.Instance.SelectedToolbarScriptName = title;
            SelectedScript = title;
        }, () => { return true; });
    }
}
