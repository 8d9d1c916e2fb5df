/*
 * Shows artists as thumbnails in a Telerik list box and adds letter jumps, type-ahead search,
 * paging and wheel scrolling. The host supplies three delegates: one hears about selection, one
 * fills the context menu and one maps typed text to an artist. SetItemSource must run before
 * letter navigation, because letter lookups read the snapshot it stores. Each typed key adds to a
 * search string and restarts a 650 ms timer. While keys keep coming, matches are only selected.
 * When the timer fires, the search runs once more, notifies the host, scrolls to the match and
 * clears the string. Unloading clears the host delegates and stops the timer.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.Core.Utils;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls;

public partial class ArtistThumbsUserControl : UserControl
{
    /// <summary>
    /// Receives the selected item as HeliumArtist, or null when nothing is selected; the final
    /// keyboard lookup also calls it directly.
    /// </summary>
    public Action<HeliumArtist?> ArtistSelectedAction { get; set; }
    /// <summary>
    /// Receives the selected artist and the menu being opened so the host can fill it; not called
    /// when nothing is selected.
    /// </summary>
    public Action<HeliumArtist, RadContextMenu> BuildArtistsMenuAction { get; set; }
    /// <summary>
    /// Maps the typed text to an artist; a null result, or no delegate at all, counts as no match.
    /// </summary>
    public Func<string?, HeliumArtist> GetArtistByExpression { get; set; }
    /// <summary>
    /// True while keys are still arriving, which stops LookupArtistByKeyboardSearch from notifying
    /// the host or scrolling.
    /// </summary>
    private bool IsKeyboardSearch { get; set; }
    /// <summary>
    /// Each key restarts this timer, so "A" then "B" typed within 650 ms becomes one search for
    /// "AB".
    /// </summary>
    private readonly DispatcherTimer _keyboardTimer = new() { Interval = TimeSpan.FromMilliseconds(650) };
    private string _keyboardSearchExpr = string.Empty;

    public ArtistThumbsUserControl()
    {
        this.InitializeComponent();
        _keyboardTimer.Tick += KeyboardTimerTick;
        this.Unloaded += UserControl_Unloaded;
        // Letters are hidden unless the global setting allows them, but the jump handler is
        // attached in every case.
        LettersUserControl.LetterSelectedAction += PerformScrollToLetter;
        if (!HeliumGlobal.Instance.HideLettersNavigation)
        {
            LettersUserControl.Visibility = Visibility.Visible;
        }
    }

    void PerformScrollToLetter(string s)
    {
        // Takes the first artist, in SetItemSource order, whose name starts with the letter,
        // ignoring case; for example "b" matches "Beatles" before "Bjork" when Beatles is listed
        // first.
        var artist = _artistsSource.FirstOrDefault(x => x.ArtistName.StartsWith(s, StringComparison.InvariantCultureIgnoreCase));
        if (artist != null)
        {
            ScrollToItemDeferred(artist);
        }
    }

    private void ScrollToItemDeferred(HeliumArtist artist)
    {
        // Each call gets its own timer, which stops itself inside the tick, so the scroll runs
        // once about 400 ms later on the dispatcher.
        DispatcherTimer scrollTimer = new() { Interval = TimeSpan.FromMilliseconds(400) };
        scrollTimer.Tick += (_, _) =>
        {
            scrollTimer.Stop();
            // Scroll-into-view is enabled just for this call and then put back, because the
            // keyboard lookup leaves it off.
            var scrollEnabled = ArtistsListBox.IsScrollIntoViewEnabled;
            ArtistsListBox.IsScrollIntoViewEnabled = true;
            ArtistsListBox.ScrollIntoView(artist);
            ArtistsListBox.IsScrollIntoViewEnabled = scrollEnabled;
        };
        scrollTimer.Start();
    }

    private void KeyboardTimerTick(object? sender, EventArgs e)
    {
        _keyboardTimer.Stop();
        // The flag is cleared before this last lookup so that it notifies the host and scrolls;
        // the string is emptied only afterwards, so the next key starts a new search.
        IsKeyboardSearch = false;
        LookupArtistByKeyboardSearch();
        _keyboardSearchExpr = string.Empty;
    }

    public void UnloadContent()
    {
        ArtistsListBox.ItemsSource = null;
        LettersUserControl.Clear();
    }

    List<HeliumArtist> _artistsSource;
    public void SetItemSource(ObservableCollection<HeliumArtist> artists)
    {
        // The bound ObservableCollection passes later changes to the list box, but letter lookups
        // and the letter bar keep this copy until SetItemSource is called again.
        _artistsSource = artists.ToList();
        ArtistsListBox.ItemsSource = artists;
        LettersUserControl.PopulateFromArtists(artists.ToList());
    }

    public void RefreshItems()
    {
        ArtistsListBox.Items.Refresh();
    }

    public void RefreshItem(HeliumArtist artist, string? newImagePath)
    {
        if (!string.IsNullOrEmpty(newImagePath) && artist != null)
        {
            // ContainerFromItem returns null for items with no generated container, so off-screen
            // thumbnails only get the Items.Refresh below.
            if (ArtistsListBox.ItemContainerGenerator.ContainerFromItem(artist) is RadListBoxItem item)
            {
                item.FindVisualChilds<ArtistImageUserControl>().FirstOrDefault()?.Refresh(newImagePath);
            }
        }
        ArtistsListBox.Items.Refresh();
    }

    public void SetFocusToListbox()
    {
        // Forces layout so the selected item's container exists before it is looked up; without a
        // container, focus does not move.
        ArtistsListBox.UpdateLayout();
        if (ArtistsListBox.ItemContainerGenerator.ContainerFromItem(ArtistsListBox.SelectedItem) is RadListBoxItem selectedAlbumRadListBoxItem) selectedAlbumRadListBoxItem.Focus();
    }

    public void ApplyTemplates()
    {
        if (Application.Current?.Dispatcher?.HasShutdownStarted == true) return;
        // The global setting picks the slim or the full template; TryFindResource gives null for a
        // missing key, and that null is assigned as is.
        string templateKey = HeliumGlobal.Instance.UseOptimizedAlbumTemplate ? "ArtistThumbnailTemplateSlim" : "ArtistThumbnailTemplate";
        var artistThumbnailTemplate = TryFindResource(templateKey) as DataTemplate;
        var artistThumbnailsItemsPanelTemplate = TryFindResource("ArtistThumbnailsItemsPanelTemplate") as ItemsPanelTemplate;
        ArtistsListBox.ItemsPanel = artistThumbnailsItemsPanelTemplate;
        ArtistsListBox.ItemTemplate = artistThumbnailTemplate;
    }

    public HeliumArtist? SelectedArtist()
    {
        return (HeliumArtist?)ArtistsListBox.SelectedItem;
    }

    private void Lb_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var selectedArtist = ArtistsListBox.SelectedItem as HeliumArtist;
        ArtistSelectedAction?.Invoke(selectedArtist);
    }

    private void Lb_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.PageUp || e.Key == Key.PageDown)
        {
            // Page keys scroll by one viewport height instead of moving the selection; for
            // example, at offset 1000 with a 300 viewport, PageUp goes to 700.
            e.Handled = true;
            var scroll = ArtistsListBox.ChildrenOfType<ScrollViewer>().First();
            double pos = e.Key == Key.PageUp ? scroll.VerticalOffset - scroll.ViewportHeight : scroll.VerticalOffset + scroll.ViewportHeight;
            scroll.ScrollToVerticalOffset(pos);
            return;
        }

        // Enter is left to Lb_OnKeyDown. Only letters, digits and Space are typed; a letter adds
        // its enum name, so Key.A adds "A".
        if (e.Key is >= Key.A and <= Key.Z or >= Key.D0 and <= Key.D9 or Key.Space)
        {
            IsKeyboardSearch = true;
            _keyboardTimer.Stop();
            // Stop then Start gives a full 650 ms window again after every key.
            _keyboardTimer.Start();
            string charFromKey = e.Key switch
            {
                Key.D0 => "0",
                Key.D1 => "1",
                Key.D2 => "2",
                Key.D3 => "3",
                Key.D4 => "4",
                Key.D5 => "5",
                Key.D6 => "6",
                Key.D7 => "7",
                Key.D8 => "8",
                Key.D9 => "9",
                Key.Space => " ",
                _ => e.Key.ToString()
            };
            _keyboardSearchExpr += charFromKey;
            // Selects a match while the user types but, with the flag set, neither scrolls nor
            // notifies the host.
            LookupArtistByKeyboardSearch();
        }
    }

    private void Lb_OnKeyDown(object sender, KeyEventArgs e)
    {
        // Any modifier counts, not just Control; Enter opens the details only when no modifier is
        // held.
        bool control = Keyboard.Modifiers.HasFlag(ModifierKeys.Control)
                       || Keyboard.Modifiers.HasFlag(ModifierKeys.Shift)
                       || Keyboard.Modifiers.HasFlag(ModifierKeys.Windows)
                       || Keyboard.Modifiers.HasFlag(ModifierKeys.Alt);

        if (e.Key == Key.Enter && !control)
        {
            e.Handled = true;
            ShowSelectedArtist();
        }
    }

    private void RadContextMenuEx_OnOpening(object? sender, Telerik.Windows.RadRoutedEventArgs e)
    {
        if (ArtistsListBox.SelectedItem == null)
        {
            return;
        }

        // Errors from the cast or from the host's builder are logged as warnings and do not escape
        // the menu-opening event.
        try
        {
            var menu = (RadContextMenu)e.Source;
            BuildArtistsMenuAction?.Invoke((HeliumArtist)ArtistsListBox.SelectedItem, menu);
        }
        catch (Exception ex)
        {
            ServiceLocator.Instance.Log.Warning($"Error in {nameof(RadContextMenuEx_OnOpening)}: {ex.Message}");
        }
    }

    private void Lb_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        // Only the wheel's direction is used: a positive Delta moves up by AlbumScrollStep, a
        // negative one moves down by the same amount.
        e.Handled = true;
        var scroll = ArtistsListBox.ChildrenOfType<ScrollViewer>().First();
        double pos = e.Delta > 0 ? scroll.VerticalOffset - HeliumGlobal.Instance.AlbumScrollStep : scroll.VerticalOffset + HeliumGlobal.Instance.AlbumScrollStep;
        scroll.ScrollToVerticalOffset(pos);
    }

    private void LookupArtistByKeyboardSearch()
    {
        var lb = ArtistsListBox;
        var fAlb = GetArtistByExpression?.Invoke(_keyboardSearchExpr);
        lb.IsScrollIntoViewEnabled = true;
        if (fAlb != null)
        {
            lb.SelectedItem = fAlb;
            // During typing only the selection moves; the final lookup adds the host callback and
            // the scroll.
            if (!IsKeyboardSearch)
            {
                Lb_OnSelectionChanged(null, null);
                lb.ScrollIntoView(fAlb);
            }
        }
        else
        {
            // A final lookup that finds nothing still reports the current selection, which is left
            // unchanged.
            if (!IsKeyboardSearch)
            {
                Lb_OnSelectionChanged(null, null);
            }
        }
        // Scroll-into-view always ends off; ScrollToItemDeferred turns it on only for its own
        // call.
        lb.IsScrollIntoViewEnabled = false;
    }

    private void ArtistListboxOnMouseDoubleClick(object sender, RoutedEventArgs e)
    {
        if (ArtistsListBox.SelectedItem != null)
        {
            ShowSelectedArtist();
        }
    }

    private void ShowSelectedArtist()
    {
        HeliumArtist selectedArtist = (HeliumArtist)ArtistsListBox.SelectedItem;
        GeneralAppHelpers.GetMainWindow.ShowArtistDetails(selectedArtist.ArtistId, true);
    }

    private void UserContolLoaded(object sender, RoutedEventArgs e)
    {
        // The handler added here is removed on Unloaded; RemoveHandler matches it because the new
        // delegate has the same method and target.
        ArtistsListBox.AddHandler(MouseDoubleClickEvent, new RoutedEventHandler(ArtistListboxOnMouseDoubleClick));
    }

    private void UserControl_Unloaded(object sender, RoutedEventArgs e)
    {
        // Once unloaded, the host must assign the delegates again before the control is used.
        ArtistSelectedAction = null;
        BuildArtistsMenuAction = null;
        GetArtistByExpression = null;
        _keyboardTimer.Stop();
        _keyboardTimer.Tick -= KeyboardTimerTick;
        ArtistsListBox.RemoveHandler(MouseDoubleClickEvent, new RoutedEventHandler(ArtistListboxOnMouseDoubleClick));
    }

    private void LetterButtonClick(object sender, RoutedEventArgs e)
    {
        if (sender is not RadRadioButton rb)
        {
            return;
        }

        // Each letter button's Tag holds the prefix that is passed to the letter search.
        var s = rb.Tag as string;
        PerformScrollToLetter(s);
    }
}
