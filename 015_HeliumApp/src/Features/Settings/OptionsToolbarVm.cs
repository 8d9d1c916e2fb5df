/*
 * Backs a settings page where the user builds the application's toolbar. Populate loads the
 * current toolbar from the IToolbarManager service into an editable collection and fills a fixed
 * catalogue of commands and button colours. The move, remove and add commands then change only
 * that local collection. SaveSettings pushes the edited list back to the manager and saves it.
 * Populate must run before any command executes, because ToolbarItems is null until then.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Classes;
using Helium.App.Helpers;
using Helium.App.Models.Helpers;
using Telerik.Windows.Controls;
using Telerik.Windows.Diagrams.Core;

namespace Helium.App.Features.Settings
{
    /// <summary>
    /// View model whose public collections and selections are bound by the settings view; each
    /// settable property except SelectedAvailableToolbarItem raises change notification through the
    /// ViewModelBase expression overload.
    /// </summary>
    public class OptionsToolbarVm : ViewModelBase
    {
        /// <summary>
        /// Toolbar entry currently selected in the edited list; MoveUp, MoveDown and Remove act on
        /// it.
        /// </summary>
        private ToolbarItem _selecedToolbarItem;
        /// <summary>
        /// Catalogue of commands that can be placed on the toolbar, rebuilt on every Populate call.
        /// </summary>
        private ObservableCollection<ToolbarItem> _availableItems;
        /// <summary>
        /// Working copy of the toolbar being edited; it stays separate from the manager's
        /// collection until SaveSettings.
        /// </summary>
        private ObservableCollection<ToolbarItem> _toolbarItems;
        /// <summary>
        /// Button colours offered to the user.
        /// </summary>
        private ObservableCollection<ToolbarButtonColor> _colors;

        /// <summary>
        /// Each of these commands has an availability check that depends on the selected toolbar
        /// item, so none can execute when nothing is selected.
        /// </summary>
        public RelayCommand MoveUpCommand { get; }
        public RelayCommand MoveDownCommand { get; }
        public RelayCommand RemoveCommand { get; }

        /// <summary>
        /// Setting this notifies the view, and the move and remove commands read it on their next
        /// availability check.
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
        /// Catalogue entry chosen for adding; it is a plain auto-property, so changing it in code
        /// raises no change notification.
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

        /// <summary>
        /// Loads the editing state: the current toolbar from the service, the full command
        /// catalogue and the colour list, replacing any previous collections and notifying the view
        /// of each.
        /// </summary>
        public void Populate()
        {
            // The manager is resolved on each call rather than stored, and SaveSettings resolves
            // it again.
            var tbManager = ServiceLocator.Instance.Resolve<IToolbarManager>();
            // ToList takes a snapshot, so later edits here leave the manager's own collection
            // untouched until SaveSettings replaces it.
            ToolbarItems = new ObservableCollection<ToolbarItem>(tbManager.ToolbarItems.ToList());
            // Fixed catalogue of every command the user may add, each paired with a caption looked
            // up by resource key; it is not filtered against the current toolbar, so commands
            // already on it remain listed.
            var available = new List<ToolbarItem>()
            {
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.AddToDatabase,
                    Caption = TranslationHelper.GetString("AddFilesToLibrary")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.AdvancedSearch,
                    Caption = TranslationHelper.GetString("AdvancedSearch")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.AdvancedTagEditor,
                    Caption = TranslationHelper.GetString("AdvancedTagEditor")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.AnalyseFiles,
                    Caption = TranslationHelper.GetString("AnalyseFiles")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.ArtistsView,
                    Caption = TranslationHelper.GetString("ArtistsView")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.Backup,
                    Caption = TranslationHelper.GetString("Backup")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.CdRipper,
                    Caption = TranslationHelper.GetString("CdRipper")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.CheckForUpdates,
                    Caption = TranslationHelper.GetString("CheckForUpdatesMenu")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.ClearPlayQueue,
                    Caption = TranslationHelper.GetString("ClearPlayQueue")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.ConvertFiles,
                    Caption = TranslationHelper.GetString("ConvertFiles")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.CopyFiles,
                    Caption = TranslationHelper.GetString("CopyFilesMenu")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.DownloadAlbumPictures,
                    Caption = TranslationHelper.GetString("DownloadAlbumPicturesMenu")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.DownloadArtstPictures,
                    Caption = TranslationHelper.GetString("DownloadArtistPictures")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.DuplicateFinder,
                    Caption = TranslationHelper.GetString("DuplicateFinder")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.EditSubtracks,
                    Caption = TranslationHelper.GetString("EditSubtracks")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.Exit,
                    Caption = TranslationHelper.GetString("Exit")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.GenresView,
                    Caption = TranslationHelper.GetString("GenresView")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.JoinFile,
                    Caption = TranslationHelper.GetString("JoinFiles")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.LabelsView,
                    Caption = TranslationHelper.GetString("LabelsView")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.LibraryManagement,
                    Caption = TranslationHelper.GetString("LibraryManagement")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.Logout,
                    Caption = TranslationHelper.GetString("Logout")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.ManageAlbumCollections,
                    Caption = TranslationHelper.GetString("ManageAlbumCollections")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.ManageGenres,
                    Caption = TranslationHelper.GetString("ManageGenresMenu")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.ManageUsers,
                    Caption = TranslationHelper.GetString("ManageUsers")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.MoveFiles,
                    Caption = TranslationHelper.GetString("MoveItems")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.MusicExplorer,
                    Caption = TranslationHelper.GetString("MusicExplorer")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.Options,
                    Caption = TranslationHelper.GetString("Options")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.ReleasesView,
                    Caption = TranslationHelper.GetString("ReleasesView")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.RenameFiles,
                    Caption = TranslationHelper.GetString("RenameFiles")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.Restore,
                    Caption = TranslationHelper.GetString("Restore")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.RunScript,
                    Caption = TranslationHelper.GetString("RunScript")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.SaveAlbumPicturesToTags,
                    Caption = TranslationHelper.GetString("SaveAlbumPicturesToTags")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.SelectColumns,
                    Caption = TranslationHelper.GetString("SelectColumns")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.SplitFile,
                    Caption = TranslationHelper.GetString("SplitFile")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.StatisticsView,
                    Caption = TranslationHelper.GetString("StatisticsView")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.TagEditor,
                    Caption = TranslationHelper.GetString("TagEditor")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.ToggleVisualization,
                    Caption = TranslationHelper.GetString("ToggleVisualizations")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.TracksView,
                    Caption = TranslationHelper.GetString("TracksView")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.UpdateLibrary,
                    Caption = TranslationHelper.GetString("UpdateLibrary")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.YearsView,
                    Caption = TranslationHelper.GetString("YearsView")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.FileSync,
                    Caption = TranslationHelper.GetString("FileSyncMenu")
                },
                new ToolbarItem()
                {
                    ToolbarCommand = ToolbarCommand.ToggleMultiselect,
                    Caption = TranslationHelper.GetString("ToggleMultiSelectMenu")
                }
            };
            // Wrapping the list replaces any catalogue from an earlier Populate call and raises
            // AvailableItems change notification.
            AvailableItems = new ObservableCollection<ToolbarItem>(available);

            // The seven colours a toolbar button can take; AddCommand always starts new buttons at
            // Blue.
            var colors = new List<ToolbarButtonColor>()
            {
                ToolbarButtonColor.Aqua,
                ToolbarButtonColor.Blue,
                ToolbarButtonColor.Green,
                ToolbarButtonColor.Grey,
                ToolbarButtonColor.Pink,
                ToolbarButtonColor.Red,
                ToolbarButtonColor.Yellow
            };
            // The property type is ObservableCollection, so the BaseCollection instance assigned
            // here must derive from it for this line to compile.
            Colors = new BaseCollection<ToolbarButtonColor>(colors);           
        }

        /// <summary>
        /// Commits the edited toolbar: the manager receives a fresh collection built from the
        /// current order of ToolbarItems, and only then is SaveData called, so the saved data
        /// reflects that order.
        /// </summary>
        public void SaveSettings()
        {
            // Copying first means the manager never holds the same collection instance the view is
            // editing, so further edits after saving do not leak into it.
            List<ToolbarItem> selected = ToolbarItems.ToList();
            var tbManager = ServiceLocator.Instance.Resolve<IToolbarManager>();
            tbManager.ToolbarItems = new ObservableCollection<ToolbarItem>(selected);
            tbManager.SaveData();
        }

        /// <summary>
        /// Availability check for MoveUpCommand, true only when the selected item sits below the
        /// first position; for example, an item at index 0 returns false and one at index 2 returns
        /// true.
        /// </summary>
        private bool CanMoveUp()
        {
            // A null selection disables the command before IndexOf is reached, which also keeps
            // the move action from receiving index -1.
            if (SelectedToolbarItem == null) return false;
            return (_toolbarItems.IndexOf(SelectedToolbarItem) > 0);
        }

        /// <summary>
        /// Availability check for MoveDownCommand, true only while the selected item is above the
        /// last position; with three items, index 2 gives 2 &lt; 2, which is false.
        /// </summary>
        private bool CanMoveDown()
        {
            if (SelectedToolbarItem == null) return false;
            return (_toolbarItems.IndexOf(SelectedToolbarItem) < (_toolbarItems.Count - 1));
        }

        /// <summary>
        /// Every ColorPreset value, filled once in the constructor for the view to offer as a
        /// choice.
        /// </summary>
        public List<ColorPreset> Presets { get; set; }
        public OptionsToolbarVm()
        {
            // Enum.GetValues yields each defined ColorPreset value, so adding a member to the enum
            // makes it appear here without further changes.
            var list = new List<ColorPreset>();
            foreach (ColorPreset style in Enum.GetValues(typeof(ColorPreset)))
            {
                list.Add(style);
            }
            Presets = list;

            // The action looks up the selected item's current index and passes it as a one-element
            // list to the collection's MoveUp extension, relying on CanMoveUp to rule out index 0
            // and a null selection.
            MoveUpCommand = new RelayCommand(o => { int index = ToolbarItems.IndexOf(SelectedToolbarItem); ToolbarItems.MoveUp(new List<int>() { index }); }, CanMoveUp);
            // Mirrors MoveUpCommand using MoveDown; CanMoveDown keeps the last item from being
            // moved.
            MoveDownCommand = new RelayCommand(o => { int index = ToolbarItems.IndexOf(SelectedToolbarItem); ToolbarItems.MoveDown(new List<int>() { index }); }, CanMoveDown);
            // Removes the selected item from the working copy only; SelectedToolbarItem still
            // refers to the removed object afterwards, and the manager keeps the item until
            // SaveSettings.
            RemoveCommand = new RelayCommand(o => { ToolbarItems.Remove(SelectedToolbarItem); }, () => SelectedToolbarItem != null);
            // Appends the chosen catalogue entry as a new button at the end of the toolbar;
            // nothing prevents adding the same command more than once.
            AddCommand = new RelayCommand(o =>
            {
                    // A new ToolbarItem is built rather than reusing the catalogue instance, so
                    // each toolbar button is a separate object whose colour can change
                    // independently, and the catalogue entry stays unchanged. Only the command and
                    // caption are copied, and the colour starts at Blue.
                    ToolbarItems.Add(new ToolbarItem()
                    {
                        ToolbarCommand = SelectedAvailableToolbarItem.ToolbarCommand,
                        ToolbarButtonColor = ToolbarButtonColor.Blue,
                        Caption = SelectedAvailableToolbarItem.Caption
                    });
            }, () => SelectedAvailableToolbarItem != null);
        }
    }
}
