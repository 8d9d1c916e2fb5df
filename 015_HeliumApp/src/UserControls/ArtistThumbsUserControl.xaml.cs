/*
 * Shows a scrollable grid of artist thumbnails and turns user input into selection, navigation and
 * scrolling. SetItemSource binds the given collection to the list box, feeds the letter bar and
 * keeps a private copy of the list that PerformScrollToLetter searches. Typed letters, digits and
 * spaces build a search expression that is resolved through GetArtistByExpression on every key. It
 * is resolved once more when the 650 ms timer fires after the last key, and only that last lookup
 * notifies the host and scrolls. Selection, context-menu building and lookup go through callbacks
 * set by the host, which are cleared on unload.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.Services;
using Helium.Audio.Analysis;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls;

/// <summary>
///     Interaction logic for ArtistThumbsUserControl.xaml
/// </summary>
public partial class ArtistThumbsUserControl
{
    /// <summary>
    /// True while keys are still arriving; during that time lookups only change the selection, and
    /// notifying the host waits for the timer tick.
    /// </summary>
    private bool IsKeyboardSearch { get; set; }

    /// <summary>
    /// Restarted on each accepted key, so it fires 650 ms after the last keystroke and ends the
    /// search.
    /// </summary>
    private readonly DispatcherTimer _keyboardTimer = new()
    {
        Interval = TimeSpan.FromMilliseconds(650)
    };

    /// <summary>
    /// Characters typed in one burst, e.g. "B", "E", "A" within 650 ms of each other give "BEA". It
    /// is reset after the final lookup in KeyboardTimerTick.
    /// </summary>
    private string _keyboardSearchExpr = string.Empty;

    /// <summary>
    /// Copy taken in SetItemSource and searched in list order by PerformScrollToLetter, so letter
    /// jumps need SetItemSource to have run first.
    /// </summary>
    private List<HeliumArtist> _artistsSource;

    /// <summary>
    /// Receives the list box's current selection, which is null when nothing is selected.
    /// </summary>
    public System.Action<HeliumArtist> ArtistSelectedAction { get; set; }

    public System.Action<HeliumArtist, RadContextMenu> BuildArtistsMenuAction { get; set; }

    /// <summary>
    /// Maps the typed expression to an artist, or null when nothing matches.
    /// </summary>
    public System.Func<string, HeliumArtist> GetArtistByExpression { get; set; }

    public ArtistThumbsUserControl()
    {
        InitializeComponent();
        // Initialize the DispatcherTimer for handling the keyboard search
        _keyboardTimer.Tick += KeyboardTimerTick;
        Unloaded += UserControl_Unloaded;

        // The letter bar calls back with the chosen letter as a string.
        LettersUserControl.LetterSelectedAction += PerformScrollToLetter;

        // Shown only when the global setting does not hide it; otherwise the visibility set in
        // XAML stays.
        if (!HeliumGlobal.Instance.HideLettersNavigation)
        {
            LettersUserControl.Visibility = Visibility.Visible;
        }
    }

    /// <summary>
    /// Finds the first artist whose name starts with the letter, ignoring case, and scrolls to it
    /// without changing the selection; with no match nothing happens.
    /// </summary>
    private void PerformScrollToLetter(string s)
    {
        var artist = _artistsSource
            .FirstOrDefault(x => x.ArtistName.StartsWith(s, StringComparison.InvariantCultureIgnoreCase));
        if (artist != null)
        {
            ScrollToItemDeferred(artist);
        }
    }

    /// <summary>
    /// Scrolls to an item after the UI has finished rebuilding.
    /// </summary>
    private void ScrollToItemDeferred(HeliumArtist artist)
    {
        // Delay scroll until after the itemsSource change has settled
        var scrollTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(400) };
        // Each call gets its own timer, stopped on its first tick so the scroll runs once.
        scrollTimer.Tick += (_, _) =>
        {
            scrollTimer.Stop();

            // Re-enable auto-scrolling for this single scroll
            var wasEnabled = ArtistsListBox.IsScrollIntoViewEnabled;
            // Scrolling is switched on only here because LookupArtistByKeyboardSearch leaves
            // IsScrollIntoViewEnabled false; restoring the old value keeps later selection changes
            // from jumping the view.
            ArtistsListBox.IsScrollIntoViewEnabled = true;
            ArtistsListBox.ScrollIntoView(artist);
            ArtistsListBox.IsScrollIntoViewEnabled = wasEnabled;
        };
        scrollTimer.Start();
    }

    /// <summary>
    /// Clearing IsKeyboardSearch before the lookup makes this final lookup notify the host and
    /// scroll; clearing the expression afterwards makes the next key start a new search.
    /// </summary>
    private void KeyboardTimerTick(object sender, EventArgs e)
    {
        _keyboardTimer.Stop();
        IsKeyboardSearch = false;
        LookupArtistByKeyboardSearch();
        _keyboardSearchExpr = string.Empty;
    }

    /// <summary>
    /// Only detaches the items and clears the letter bar; the private copy in _artistsSource stays.
    /// </summary>
    public void UnloadContent()
    {
        ArtistsListBox.ItemsSource = null;
        LettersUserControl.Clear();
    }

    public void SetItemSource(ObservableCollection<HeliumArtist> artists)
    {
        // The list copy does not follow later changes to the collection, while the list box stays
        // bound to the live collection.
        _artistsSource = artists.ToList();
        ArtistsListBox.ItemsSource = artists;
        LettersUserControl.PopulateFromArtists(artists.ToList());
    }

    public void RefreshItems()
    {
        ArtistsListBox.Items.Refresh();
    }

    public void RefreshItem(HeliumArtist artist, string newImagePath)
    {
        // The image is updated only when a path and an artist are given and the artist's container
        // is generated; the list is refreshed in every case.
        if (!string.IsNullOrEmpty(newImagePath) && artist != null)
        {
            if (ArtistsListBox.ItemContainerGenerator.ContainerFromItem(artist) is RadListBoxItem container)
            {
                container.FindVisualChilds<ArtistImageUserControl>()
                    .FirstOrDefault()
                    ?.Refresh(newImagePath);
            }
        }

        ArtistsListBox.Items.Refresh();
    }

    /// <summary>
    /// Sets keyboard focus to the artist listbox so that keyboard navigation works immediately.
    /// </summary>
    public void SetFocusToListbox()
    {
        // Forcing layout lets ContainerFromItem find the selected item's container; with no
        // selection or no container, focus is not changed.
        ArtistsListBox.UpdateLayout();
        (ArtistsListBox.ItemContainerGenerator.ContainerFromItem(ArtistsListBox.SelectedItem) as RadListBoxItem)
            ?.Focus();
    }

    public void ApplyTemplates()
    {
        // Guard against late calls during shutdown or after control unload
        if (Application.Current?.Dispatcher?.HasShutdownStarted ?? false)
        {
            return;
        }

        var thumbTemplateName = HeliumGlobal.Instance.UseOptimizedAlbumTemplate
            ? "ArtistThumbnailTemplateSlim"
            : "ArtistThumbnailTemplate";


        // TryFindResource yields null when the key is missing, and the list box then gets a null
        // template or panel.
        var t = TryFindResource(thumbTemplateName) as DataTemplate;

        var ipt = TryFindResource("ArtistThumbnailsItemsPanelTemplate") as ItemsPanelTemplate;

        ArtistsListBox.ItemsPanel = ipt;
        ArtistsListBox.ItemTemplate = t;
    }

    public HeliumArtist SelectedArtist()
    {
        return (HeliumArtist)ArtistsListBox.SelectedItem;
    }


    /// <summary>
    /// Also called directly with null arguments by LookupArtistByKeyboardSearch; it forwards
    /// whatever is selected at that moment.
    /// </summary>
    private void Lb_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var da = ArtistsListBox.SelectedItem as HeliumArtist;

        if (ArtistSelectedAction != null)
        {
            ArtistSelectedAction(da);
        }

    }

    /// <summary>
    /// The mouse wheel scrolling is handled elsewhere. Here this handles keyboard keys
    /// </summary>
    private void Lb_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Page keys move by one viewport height, e.g. offset 1200 and viewport 500 give 700 for
        // PageUp and 1700 for PageDown.
        if (e.Key == Key.PageDown || e.Key == Key.PageUp)
        {
            e.Handled = true;

            // First throws if the list box template contains no ScrollViewer.
            var scrollViewer = ArtistsListBox.ChildrenOfType<ScrollViewer>().First();

            // Scroll one viewport up or down
            var newOffset = e.Key == Key.PageUp
                ? scrollViewer.VerticalOffset - scrollViewer.ViewportHeight
                : scrollViewer.VerticalOffset + scrollViewer.ViewportHeight;

            scrollViewer.ScrollToVerticalOffset(newOffset);
        }
        else if (e.Key != Key.System && e.Key != Key.Enter)
        {
            // Letters come out upper case from the enum name, e.g. Key.B gives "B"; number-pad
            // digits, punctuation and other keys map to null and are ignored.
            var key = e.Key switch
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
                >= Key.A and <= Key.Z => e.Key.ToString(),
                _ => null
            };

            if (key == null)
            {
                return;
            }

            // Stop then Start restarts the 650 ms countdown from this key.
            IsKeyboardSearch = true;
            _keyboardTimer.Stop();
            _keyboardTimer.Start();

            _keyboardSearchExpr += key;
            LookupArtistByKeyboardSearch();
        }
    }

    private void Lb_OnKeyDown(object sender, KeyEventArgs e)
    {
        // Enter opens the artist's details only when no Ctrl, Shift, Alt or Windows modifier is
        // held.
        var shiftCtrlCheck = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control
                             || (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift
                             || (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt
                             || (Keyboard.Modifiers & ModifierKeys.Windows) == ModifierKeys.Windows;

        if (e.Key == Key.Enter && !shiftCtrlCheck)
        {
            e.Handled = true;
            ShowSelectedArtist();
        }
    }

    /// <summary>
    /// The menu is filled only when an artist is selected; errors from the host's builder are
    /// logged as warnings and not rethrown.
    /// </summary>
    private void RadContextMenuEx_OnOpening(object sender, Telerik.Windows.RadRoutedEventArgs e)
    {
        if (ArtistsListBox.SelectedItem == null)
        {
            return;
        }

        try
        {
            var contextMenu = (RadContextMenu)e.Source;

            BuildArtistsMenuAction?.Invoke((HeliumArtist)ArtistsListBox.SelectedItem, contextMenu);
        }
        catch (Exception ex)
        {
            ServiceLocator.Instance.Log.Warning("Error in RadContextMenuEx_OnOpening: " + ex.Message);
        }
    }

    private void Lb_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        // Every wheel event is consumed, and each one moves a fixed AlbumScrollStep whatever the
        // size of the delta; a positive delta scrolls up.
        e.Handled = true;

        // Get the ScrollViewer from the inner container
        var scrollViewer = ArtistsListBox.ChildrenOfType<ScrollViewer>().First();

        // Calculate the new offset manually based on the wheel delta
        var scrollAmount = e.Delta > 0
            ? scrollViewer.VerticalOffset - HeliumGlobal.Instance.AlbumScrollStep
            : scrollViewer.VerticalOffset + HeliumGlobal.Instance.AlbumScrollStep;

        // Scroll to the new offset
        scrollViewer.ScrollToVerticalOffset(scrollAmount);
    }

    private void LookupArtistByKeyboardSearch()
    {
        var lb = ArtistsListBox;
        var artist = GetArtistByExpression?.Invoke(_keyboardSearchExpr);
        // Enabled only around the selection change so the list box scrolls to the new item, then
        // disabled again at the end.
        lb.IsScrollIntoViewEnabled = true;
        if (artist != null)
        {
            lb.SelectedItem = artist;

            // While typing only the selection moves; the lookup from the timer tick also notifies
            // the host and scrolls explicitly.
            if (!IsKeyboardSearch)
            {
                // Immediate scroll, because MUST be done whie typing
                Lb_OnSelectionChanged(null, null);
                lb.ScrollIntoView(artist);
            }
        }
        else
        {
            // Deselect
            if (!IsKeyboardSearch)
            {
                Lb_OnSelectionChanged(null, null);
            }
        }

        lb.IsScrollIntoViewEnabled = false;
    }

    private void ArtistListboxOnMouseDoubleClick(object sender, RoutedEventArgs e)
    {
        if (ArtistsListBox.SelectedItem == null)
        {
            return;
        }

        ShowSelectedArtist();
    }

    private void ShowSelectedArtist()
    {
        var artist = (HeliumArtist)ArtistsListBox.SelectedItem;

        // Opens the details view in the main window by the artist's id.
        GeneralAppHelpers.GetMainWindow.ShowArtistDetails(artist.ArtistId, true);
    }

    private void UserContolLoaded(object sender, RoutedEventArgs e)
    {
        // Use "AddHandler" for thumbnail doubleclick!, because otherwise we don't reach the ArtistImageUserControl that gets clicked, and sees this event as "handled" and doesn't bubble up
        ArtistsListBox.AddHandler(MouseDoubleClickEvent, new RoutedEventHandler(ArtistListboxOnMouseDoubleClick));
    }

    /// <summary>
    /// Clearing the callbacks drops the references to the host's delegates; the timer is stopped
    /// and its handler detached so it cannot fire after unload.
    /// </summary>
    private void UserControl_Unloaded(object sender, RoutedEventArgs e)
    {
        ArtistSelectedAction = null;
        BuildArtistsMenuAction = null;
        GetArtistByExpression = null;

        _keyboardTimer.Stop();
        _keyboardTimer.Tick -= KeyboardTimerTick;

        ArtistsListBox.RemoveHandler(MouseDoubleClickEvent, new RoutedEventHandler(ArtistListboxOnMouseDoubleClick));
    }

    private void LetterButtonClick(object sender, RoutedEventArgs e)
    {
        if (sender is not RadRadioButton lb)
        {
            return;
        }

        // The letter is carried in the button's Tag.
        var s = lb.Tag as string;

        PerformScrollToLetter(s);
    }
}
