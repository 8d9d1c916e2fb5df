/*
 * Hosts the genre and style editor as a modal window over the main window, wired to its own
 * ManageGenreStylesVm. The list boxes get their ItemsSource set in code, and the handlers for the
 * view model's rebind callbacks reassign them each time the view model swaps in new collections.
 * Style selection is passed to the view model, which loads the genres. Genre selection is copied
 * into SelectedGenres so the view model's commands can check how many are chosen.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Helium.App.Helpers;
using Helium.App.Models.Types;
using Helium.App.UserControls;
using System.Windows;
using Helium.App.Dialogs;
using Telerik.Windows.Controls;

namespace Helium.App.Features.ManageGenreStyles;

public partial class ManageGenresWindow : ImBaseWindow
{
    private readonly ManageGenreStylesVm _vm = new();

    public ManageGenresWindow()
    {
        InitializeComponent();
        Owner = Application.Current.MainWindow;
        // Populate creates a new Styles collection, so both list boxes must be pointed at the
        // current instances before a style is reselected by name.
        _vm.RebindAction += (arg) =>
        {
            this.StylesListBox.ItemsSource = _vm.Styles;
            this.GenresListBox.ItemsSource = _vm.Genres;
            if (!string.IsNullOrEmpty(arg))
            {
                var style = _vm.Styles.FirstOrDefault(x => x.Style.Equals(arg));
                if (style != null)
                {
                    // The index matches the list box position because ItemsSource is _vm.Styles
                    // itself.
                    int index = _vm.Styles.IndexOf(style);
                    StylesListBox.SelectedIndex = index;
                    UpdateStyles(style);
                }
            }
            else if (StylesListBox.Items.Count > 0)
            {
                StylesListBox.SelectedIndex = 0;
            }
        };

        _vm.RebindActionGenre += (arg) =>
        {
            this.StylesListBox.ItemsSource = _vm.Styles;
            this.GenresListBox.ItemsSource = _vm.Genres;
            // After a genre rename no style stays selected.
            StylesListBox.SelectedIndex = -1;
        };

        DataContext = _vm;
    }

    public static void ManageGenres()
    {
        var window = new ManageGenresWindow();
        window.ShowDialog();
    }

    private void UpdateStyles(HeliumStyle style)
    {
        _vm.SelectedStyle = style;
        // The setter above has just built a new Genres collection, so the list box is rebound to
        // it.
        GenresListBox.ItemsSource = _vm.Genres;
    }

    private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // SelectedItem is null when the selection is cleared, and that null is passed on as the
        // selected style.
        var style = (HeliumStyle)((ListBox)sender).SelectedItem;
        UpdateStyles(style);
    }

    private void ManageGenresWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
        GeneralAppHelpers.RestoreWindowState(this, GetType().Name);
        // Styles are loaded only once the window is loaded, and are bound right after.
        _vm.Populate();
        StylesListBox.ItemsSource = _vm.Styles;
    }

    private void GenresListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // A fresh list is built on every change, so the view model always sees the current
        // multi-selection.
        var selected = new List<HeliumGenre>();
        foreach (var item in GenresListBox.SelectedItems)
        {
            selected.Add((HeliumGenre)item);
        }

        _vm.SelectedGenres = selected;
    }

    private void ManageGenresWindow_OnPreviewClosed(object sender, WindowPreviewClosedEventArgs e)
    {
        GeneralAppHelpers.SaveWindowState(this, GetType().FullName);
    }
}
