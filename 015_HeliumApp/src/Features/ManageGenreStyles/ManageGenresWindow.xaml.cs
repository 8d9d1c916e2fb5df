/*
 * Provides the code-behind for the genre management dialog, owning a ManageGenreStylesVm that it
 * also sets as DataContext. It fills both list boxes by assigning ItemsSource directly whenever
 * the view model asks for a rebind. On Loaded it restores the window state and populates styles.
 * Choosing a style pushes it into the view model and refreshes the genre list, and choosing genres
 * copies them into SelectedGenres. ManageGenres shows the window modally and publishes an event
 * once it closes.
 */
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Helium.App.UserControls;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace Helium.App.Features.ManageGenreStyles;

/// <summary>
/// Interaction logic for ManageGenresWindow.xaml
/// </summary>
public partial class ManageGenresWindow : ImBaseWindow
{
    private readonly ManageGenreStylesVm _vm = new ManageGenreStylesVm();
    public ManageGenresWindow()
    {
        InitializeComponent();
        Owner = System.Windows.Application.Current.MainWindow;

        // A non-empty name selects that style and loads its genres, while an empty one selects
        // index 0, which fires Selector_OnSelectionChanged to do the same.
        _vm.RebindAction += arg =>
        {
            StylesListBox.ItemsSource = _vm.Styles;
            GenresListBox.ItemsSource = _vm.Genres;

            if (!string.IsNullOrEmpty(arg))
            {
                var style = _vm.Styles.FirstOrDefault(x => x.Style.Equals(arg));
                if (style != null)
                {
                    var index = _vm.Styles.IndexOf(style);
                    StylesListBox.SelectedIndex = index;
                    UpdateStyles(style);
                }
            }
            else
            {
                if (StylesListBox.Items.Count > 0)
                {
                    StylesListBox.SelectedIndex = 0;
                }
            }
        };

        // Setting SelectedIndex to -1 clears the style selection, and the genre list stays empty
        // because Genres was set to null.
        _vm.RebindActionGenre += arg =>
        {
            StylesListBox.ItemsSource = _vm.Styles;
            GenresListBox.ItemsSource = _vm.Genres;
            StylesListBox.SelectedIndex = -1;

        };
        DataContext = _vm;
    }

    public static void ManageGenres()
    {
        var window = new ManageGenresWindow();
        // ShowDialog blocks until the window closes, so the refresh event follows all edits.
        window.ShowDialog();
        // The genre view reloads the genres and styles edited here.
        ServiceLocator.Instance.EventAggregator.Publish(new RefreshGenreViewEvent());
    }

    private void UpdateStyles(HeliumStyle style)
    {
        _vm.SelectedStyle = style;
        GenresListBox.ItemsSource = _vm.Genres;
    }
    private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // SelectedItem is null when the selection is cleared, and that null style is passed on to
        // the view model.
        var selectedStyle = (HeliumStyle) ((ListBox) sender).SelectedItem;

        UpdateStyles(selectedStyle);
    }

    private void ManageGenresWindow_OnLoaded(object sender, RoutedEventArgs e)
    {
        GeneralAppHelpers.RestoreWindowState(this, GetType().Name);
        _vm.Populate();
        StylesListBox.ItemsSource = _vm.Styles;
    }

    private void GenresListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var items = new List<HeliumGenre>();
        // Copies SelectedItems into a new list, so the view model holds its own snapshot.
        foreach (HeliumGenre f in GenresListBox.SelectedItems)
        {
            items.Add(f);
        }
        _vm.SelectedGenres = items;
    }

    private void ManageGenresWindow_OnPreviewClosed(object sender, WindowPreviewClosedEventArgs e)
    {
        GeneralAppHelpers.SaveWindowState(this, GetType().FullName!);
    }
}
