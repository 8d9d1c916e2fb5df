/*
 * A WPF dialog that edits a list of artist and command pairs in a Telerik grid bound to its view
 * model. Assigning MultipleArtists fills the view model, and GetResult or GetResultVisual read it
 * back after the OK button closes the dialog with DialogResult true. Finished combo box edits
 * record the typed text in the TE_COMMANDS or TE_ARTIST content lists and write it to the row,
 * capitalizing artists when the capitalizer is on. The extract button splits the first artist into
 * several rows and locks the first of them. A selection change commits any open edit while a flag
 * makes the edit-ended handler skip its work.
 */
using System;
using System.Linq;
using System.Windows;
using Helium.Abstractions.Interfaces.Helpers;
using Helium.Abstractions.Models;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Types;
using Helium.App.UserControls;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Helium.App.Features.Editing
{
    /// <summary>
    ///     Interaction logic for EditMultipleArtists.xaml
    /// </summary>
    public partial class EditMultipleArtists
    {
        /// <summary>
        /// Serves as the data context for both the window and the grid, and its Items are looked up
        /// by row container index in GridView_OnBeginningEdit.
        /// </summary>
        private readonly EditMultipleArtistsVm _vm = new EditMultipleArtistsVm();
        /// <summary>
        /// True only while GridView_OnSelectedCellsChanged runs CommitEdit, so that
        /// GridView_OnCellEditEnded returns without processing that commit.
        /// </summary>
        private bool _avoidEndEdit;

        private MultipleArtists _multipleArtists;

        public EditMultipleArtists()
        {
            InitializeComponent();

            AutomationManager.AutomationMode = AutomationMode.Advanced;

            Owner = Application.Current.MainWindow;

            var commandprovider = new NeonKeyboardCommandProvider(GridView)
                                  {DeleteCommand = RadGridViewCommands.Delete};

            GridView.KeyboardCommandProvider = commandprovider;

            _vm.IsLight = HeliumGlobal.Instance.UseLightTheme;
            _vm.GridView = GridView;

            DataContext = _vm;
            GridView.DataContext = _vm;
        }

        /// <summary>
        /// The extract handler reads Count from this value, so it needs to be assigned before that
        /// button can be clicked.
        /// </summary>
        public MultipleArtists MultipleArtists
        {
            set
            {
                _multipleArtists = value;
                _vm.Populate(_multipleArtists);
            }
            get => _multipleArtists;
        }

        public MultipleArtists GetResult => _vm.GetResult;

        public string GetResultVisual => _vm.GetResultVisual;

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void EditMultipleArtists_OnLoaded(object sender, RoutedEventArgs e)
        {
            GridView.Items.Refresh();
        }

        private void GridView_OnBeginningEdit(object sender, GridViewBeginningEditRoutedEventArgs e)
        {
            e.Cancel = false;

            // Returns -1 when the row is not a generated container, and the lookup below assumes
            // container order matches the order of _vm.Items.
            var index = GridView.ItemContainerGenerator.IndexFromContainer(e.Row);

            if (index != -1)
            {
                var row = _vm.Items[index];

                // Only the first column is guarded, so a locked row blocks edits to that cell
                // while its other cells stay editable.
                if (e.Row.Cells[0] == e.Cell)
                {
                    e.Cancel = row.Locked;
                }
            }
        }

        private void GridView_OnCellEditEnded(object sender, GridViewCellEditEndedEventArgs e)
        {
            if (_avoidEndEdit)
            {
                return;
            }

            if (e.EditingElement is RadComboBox radComboBox)
            {
                if (e.Cell.Column.UniqueName == "Command")
                {
                    // The combo box Text is used instead of its selection, so a value typed freely
                    // by the user is kept.
                    var command = radComboBox.Text;

                    ContentDatasources.ContentDataSources.Instance.AddToList("TE_COMMANDS", command);

                    ((EditMultipleArtistItem) e.Cell.DataContext).Command = command;
                }

                else if (e.Cell.Column.UniqueName == "Artist")
                {
                    var artist = radComboBox.Text;

                    // The capitalizer runs only when it is switched on globally and the text is
                    // non-null.
                    if (HeliumGlobal.Instance.CapitalizerActive && artist != null)
                    {
                        artist = ServiceLocator.Instance.WordReplacerCapitalizer.Process(artist,
                            CapitalizationFieldSettings.Instance.GetCapitalizationType("TE_ARTIST"));
                    }

                    ContentDatasources.ContentDataSources.Instance.AddToList("TE_ARTIST", artist);

                    ((EditMultipleArtistItem) e.Cell.DataContext).Artist = artist;
                }
            }
        }

        private void ExtractButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            if (MultipleArtists.Count <= 0)
            {
                return;
            }

            var helper = ServiceLocator.Instance.Resolve<IExtractArtistHelper>();

            // Uses the current first grid row so that user edits are the ones split, and falls
            // back to the source's first item when the grid is empty.
            var firstArtist = _vm.Items.Any()
                ? _vm.Items.First().Artist
                : MultipleArtists.GetItem(0).Artist;

            helper.PerformExtraction(firstArtist);

            if (!helper.HasMultipleArtists)
            {
                return;
            }

            // Rows are replaced only when the extraction found more than one artist.
            _vm.Items.Clear();

            // CommandList is indexed with the same i, so it needs at least as many entries as
            // ArtistList.
            for (var i = 0; i < helper.ArtistList.Count; i++)
            {
                ContentDatasources.ContentDataSources.Instance.AddToList("TE_COMMANDS", helper.CommandList[i]);

                var articst = helper.ArtistList[i];

                if (HeliumGlobal.Instance.CapitalizerActive)
                {
                    articst = ServiceLocator.Instance.WordReplacerCapitalizer.Process(articst, CapitalizationFieldSettings.Instance.GetCapitalizationType("TE_ARTIST"));
                }

                ContentDatasources.ContentDataSources.Instance.AddToList("TE_ARTIST", articst);

                // For three extracted artists, row 0 is locked and rows 1 and 2 stay fully
                // editable.
                _vm.Items.Add(new EditMultipleArtistItem
                              {
                                  Artist = articst,
                                  Command = helper.CommandList[i],
                                  Locked = i == 0
                              });
            }
        }

        private void GridView_OnSelectedCellsChanged(object sender, GridViewSelectedCellsChangedEventArgs e)
        {
            // Kill longstanding bug in Telerik. When you request EndEdit at an occurence where another cell request EndEdit. 
            if (GridView.RowInEditMode != null)
            {
                // Raised around CommitEdit so the edit-ended event from this commit is ignored.
                _avoidEndEdit = true;
                GridView.CommitEdit();
                _avoidEndEdit = false;
            }
        }
    }
}
