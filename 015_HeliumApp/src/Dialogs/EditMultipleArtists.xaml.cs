/*
 * Edits a MultipleArtists value as grid rows of artist and command held by EditMultipleArtistsVm.
 * Assigning MultipleArtists fills the view model, and GetResult reads back from it after the OK
 * button sets DialogResult to true. Finished combo-box edits write the typed text into the row,
 * add it to the "TE_COMMANDS" or "TE_ARTIST" suggestion list and optionally capitalize artists.
 * The extract button splits the first item's artist into several artist and command rows and locks
 * the first one. The MultipleArtists property must be set before extraction, since that handler
 * reads its Count.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Helium.Abstractions.Models;
using Helium.App.ContentDatasources;
using Helium.App.Helpers;
using Helium.App.Types;
using Helium.App.UserControls;
using Helium.App.ViewModels;
using Helium.Core.Utils;
using Helium.Models;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Helium.App.Dialogs
{
    /// <summary>
    /// Interaction logic for EditMultipleArtists.xaml
    /// </summary>
    public partial class EditMultipleArtists : ImBaseWindow
    {
        /// <summary>
        /// Raised only around the CommitEdit in GridView_OnSelectedCellsChanged so that
        /// GridView_OnCellEditEnded skips that commit.
        /// </summary>
        private bool _avoidEndEdit;
        private MultipleArtists _multipleArtists;

        public MultipleArtists MultipleArtists
        {
            get => _multipleArtists;
            // The _vm field initializer has run before any caller can reach this setter, so
            // Populate always has a view model.
            set
            {
                _multipleArtists = value;
                _vm.Populate(_multipleArtists);
            }
        }

        /// <summary>
        /// The result is built by the view model from the current rows, not taken from the value
        /// assigned to MultipleArtists.
        /// </summary>
        public MultipleArtists GetResult => _vm.GetResult;

        private readonly EditMultipleArtistsVm _vm = new EditMultipleArtistsVm();

        public EditMultipleArtists()
        {
            InitializeComponent();
            // AutomationManager is static, so this Telerik setting applies beyond this window.
            AutomationManager.AutomationMode = AutomationMode.Disabled;

            Owner = (ContentControl)Application.Current.MainWindow;

            var keyboardCommandProvider = new TagEditorKeyboardCommandProvider(GridView)
            {
                DeleteCommand = RadGridViewCommands.Delete
            };

            GridView.KeyboardCommandProvider = keyboardCommandProvider;

            _vm.GridView = GridView;

            DataContext = _vm;
            GridView.DataContext = _vm;
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void EditMultipleArtists_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Refreshing on load shows rows that Populate added before the window appeared.
            GridView.Items.Refresh();
        }

        private void GridView_OnBeginningEdit(object sender, GridViewBeginningEditRoutedEventArgs e)
        {
            e.Cancel = false;
            // The index is -1 when the row has no generated container; editing then goes ahead
            // unchecked.
            int rowIndex = GridView.ItemContainerGenerator.IndexFromContainer(e.Row);

            if (rowIndex == -1) return;

            // The grid row index is used directly on Items, so this relies on the grid showing
            // Items in their own order.
            var item = _vm.Items[rowIndex];

            // Only the first cell is guarded: on a locked row it cannot be edited, while the other
            // cells stay editable.
            if (e.Row.Cells[0] == e.Cell)
            {
                e.Cancel = item.Locked;
            }
        }

        private void GridView_OnCellEditEnded(object sender, GridViewCellEditEndedEventArgs e)
        {
            if (_avoidEndEdit) return;

            if (e.EditingElement is RadComboBox)
            {
                var cb = e.EditingElement as RadComboBox;

                if (e.Cell.Column.UniqueName == "Command")
                {
                    // The combo's Text is used rather than its selected item, so values typed that
                    // are not in the list are also stored.
                    var selectedValue = cb.Text;
                    ContentDataSources.Instance.AddToList("TE_COMMANDS", selectedValue);
                    ((EditMultipleArtistItem)e.Cell.DataContext).Command = selectedValue;
                }
                else if (e.Cell.Column.UniqueName == "Artist")
                {
                    var selectedValue = cb.Text;

                    // The TE_ARTIST capitalization type is applied only while the capitalizer is
                    // active and the value is not null.
                    if (HeliumGlobal.Instance.CapitalizerActive && selectedValue != null)
                    {
                        selectedValue = ServiceLocator.Instance.WordReplacerCapitalizer.Process(
                            selectedValue,
                            CapitalizationFieldSettings.Instance.GetCapitalizationType("TE_ARTIST"));
                    }

                    ContentDataSources.Instance.AddToList("TE_ARTIST", selectedValue);
                    ((EditMultipleArtistItem)e.Cell.DataContext).Artist = selectedValue;
                }
            }
        }

        private void ExtractButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            // Only the first item's artist is split; with no items nothing happens.
            if (MultipleArtists.Count <= 0) return;

            var extractHelper = new ExtractArtistHelper(new ExtractArtistListHandler(ServiceLocator.Instance.Resolve<Abstractions.Interfaces.IExtractArtistSettings>()));
            extractHelper.PerformExtraction(MultipleArtists.GetItem(0).Artist);

            // If a single artist is found, the existing rows are left untouched.
            if (extractHelper.HasMultipleArtists == false) return;

            _vm.Items.Clear();

            // CommandList[i] is paired with ArtistList[i]; three artists found give three rows,
            // the first of them locked.
            for (int i = 0; i < extractHelper.ArtistList.Count; i++)
            {
                ContentDataSources.Instance.AddToList(
                    "TE_COMMANDS",
                    extractHelper.CommandList[i]);

                var artistToAdd = extractHelper.ArtistList[i];

                if (HeliumGlobal.Instance.CapitalizerActive)
                {
                    artistToAdd = ServiceLocator.Instance.WordReplacerCapitalizer.Process(artistToAdd,
                        CapitalizationFieldSettings.Instance.GetCapitalizationType("TE_ARTIST"));
                }

                ContentDataSources.Instance.AddToList(
                  "TE_ARTIST",
                 artistToAdd);

                _vm.Items.Add(new EditMultipleArtistItem
                {
                    Artist = artistToAdd,
                    Command = extractHelper.CommandList[i],
                    Locked = i == 0
                });
            }
        }

        private void GridView_OnSelectedCellsChanged(object sender, GridViewSelectedCellsChangedEventArgs e)
        {
            // Moving to another cell mid-edit commits the row, and the raised flag stops that
            // commit from writing combo text or adding it to suggestion lists.
            if (GridView.RowInEditMode != null)
            {
                _avoidEndEdit = true;
                GridView.CommitEdit();
                _avoidEndEdit = false;
            }
        }
    }
}
