/*
 * Shows the duplicate artist finder as a modal window bound to DuplicateArtistFinderVm. A search
 * starts as soon as the window loads, and all grid groups are expanded each time the grid loads
 * data. The other handlers close drop-down menus after clicks and open the compare window for the
 * selected rows, using the first selected row as the source.
 */
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.UserControls;
using System;
using System.Linq;
using System.Windows;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace Helium.App.Features.DuplicateArtistFinder
{
    public partial class DuplicateArtistFinderWindow : ImBaseWindow
    {
        private readonly DuplicateArtistFinderVm _vm = new();

        public DuplicateArtistFinderWindow()
        {
            InitializeComponent();
            Owner = Application.Current.MainWindow;
            DataContext = _vm;
            // A no-op callback, so the view model's animation calls do nothing here.
            _vm.SetAnimationState = _ => { };
        }

        public static void Open()
            => new DuplicateArtistFinderWindow().ShowDialog();

        private async void DuplicateArtistFinderWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            await _vm.InternalFindAsync();
        }

        private void ArtistGrid_OnDataLoaded(object? sender, EventArgs e) => ArtistGrid.ExpandAllGroups();

        /// <summary>
        /// Closes the drop-down whether the click came from a menu item inside it or from the
        /// button itself.
        /// </summary>
        private void DDButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
            RadDropDownButton? dropDown = (e.Source as RadMenuItem)?.ParentOfType<RadDropDownButton>();
            dropDown ??= e.Source as RadDropDownButton;
            if (dropDown != null)
            {
                dropDown.IsOpen = false;
            }

            if (e.Source is RadDropDownButton sourceButton)
            {
                sourceButton.IsOpen = false;
            }
        }

        private void MenuBase_OnItemClick(object? sender, RadRoutedEventArgs e)
        {
            RadDropDownButton? dropDown = (e.Source as RadMenuItem)?.ParentOfType<RadDropDownButton>();
            if (dropDown != null)
            {
                dropDown.IsOpen = false;
            }
        }

        private void CompareArtists_Click(object? sender, RadRoutedEventArgs e)
        {
            ToolsMenu.IsOpen = false;

            var selected = _vm.MatchItems.Where(x => x.IsSelected).ToList();
            if (selected.Count == 0)
            {
                MessageBoxWindow.ShowMessage("No artists selected", "");
                return;
            }

            // first selected becomes the base (source)
            var first = selected.First();
            // Drops every row with the source's id, so a repeated selection of the same artist
            // does not count. Selected ids 5, 5 and 7 give source 5 and rest [7]. Ids 5 and 5
            // leave rest empty and show the message below.
            var rest = selected.Where(x => x.ArtistId != first.ArtistId).ToList();

            if (rest.Count == 0)
            {
                MessageBoxWindow.ShowMessage("Select at least two artists to compare", "");
                return;
            }

            CompareArtistsWindow.CompareArtists(first.ArtistId, rest.Select(x => x.ArtistId).ToList());
        }
    }
}
