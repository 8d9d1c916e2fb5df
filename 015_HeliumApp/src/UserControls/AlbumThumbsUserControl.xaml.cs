/*
 * A thumbnail list of albums that turns keyboard, mouse-wheel, letter-strip and context-menu input
 * into selection, scrolling and calls to delegates set by the host. The host assigns
 * AlbumSelectedAction, BuildAlbumsMenuAction and GetAlbumByExpression, then calls ApplyTemplates
 * and SetItemSource. Type-ahead keys add to a search string and restart a timer. Each key selects
 * the match quietly, and the timer's tick commits the match by firing the selection callback and
 * scrolling. Unloading stops the timer and drops the delegates, and loading rewires the
 * double-click and timer handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Models;
using Helium.App.Models.Types;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Key = System.Windows.Input.Key;
using MouseWheelEventArgs = System.Windows.Input.MouseWheelEventArgs;
using ScrollViewer = System.Windows.Controls.ScrollViewer;
using Helium.Models;

namespace Helium.App.UserControls;

public partial class AlbumThumbsUserControl : UserControl
{
    /// <summary>
    /// Quiet period after the last type-ahead key before the search is committed. Every accepted
    /// key restarts it.
    /// </summary>
    private readonly DispatcherTimer _keyboardTimer = new() { Interval = TimeSpan.FromMilliseconds(650) };
    /// <summary>
    /// A copy taken in the ObservableCollection overload of SetItemSource and searched by letter
    /// navigation, so later changes to that collection are not seen here. The ICollectionView
    /// overload leaves it untouched.
    /// </summary>
    private List<HeliumAlbum> _albumSource;
    /// <summary>
    /// Set by an arrow key and consumed by the next RadListBoxItem_RequestBringIntoView, which lets
    /// exactly that one request through.
    /// </summary>
    private bool _isArrowNavigating;
    /// <summary>
    /// Type-ahead text built during one burst of keys. For example, pressing B then E within 650 ms
    /// gives "BE". It is cleared after the commit or when an arrow key is pressed.
    /// </summary>
    private string _keyboardSearchExpr = string.Empty;

    public AlbumThumbsUserControl()
    {
        InitializeComponent();

        // The loaded handler unsubscribes and then resubscribes this handler, so it stays attached
        // only once after repeated loads.
        _keyboardTimer.Tick += OnKeyboardTimerOnTick;

        Unloaded += UserControl_Unloaded;

        LettersUserControl.LetterSelectedAction += PerformScrollToLetter;

        if (!HeliumGlobal.Instance.HideLettersNavigation) LettersUserControl.Visibility = Visibility.Visible;
    }

    public Action<HeliumAlbum> AlbumSelectedAction { get; set; }
    public Action<HeliumAlbum, RadContextMenu> BuildAlbumsMenuAction { get; set; }
    public Func<string, HeliumAlbum> GetAlbumByExpression { get; set; }

    public bool IsGrouped { get; set; }

    /// <summary>
    /// True while type-ahead keys are arriving. It stops LookupAlbumByKeyboardSearch from firing
    /// the selection callback and scrolling on every keystroke.
    /// </summary>
    private bool IsKeyboardSearch { get; set; }

    private void PerformScrollToLetter(string s)
    {
        // Takes the first album in snapshot order whose name starts with the letter, ignoring
        // case. For example, "b" matches "Blue Train".
        var album = _albumSource.FirstOrDefault(x => x.AlbumName.StartsWith(s, StringComparison.InvariantCultureIgnoreCase));
        if (album != null)
        {
            ScrollToItemDeferred(album);
        }
    }

    /// <summary>
    ///     The ListBox uses a VirtualizingStackPanel which only realizes items that are in or near the
    ///     viewport. If we call ScrollIntoView while the list is scrolled far from the target item,
    ///     the panel cannot locate it and throws. We use a short-lived timer to retry once items
    ///     have been given time to realize at their new scroll position.
    /// </summary>
    private void ScrollToItemDeferred(HeliumAlbum album)
    {
        // Each call makes its own timer, which stops itself on its first tick and so scrolls only
        // once. Several quick calls each scroll when their own timer fires.
        var scrollTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(400) };
        scrollTimer.Tick += (_, _) =>
        {
            scrollTimer.Stop();
            // Scrolling may have been turned off by DisableScroll or by the keyboard lookup. It is
            // forced on for this one call and the previous setting is restored afterwards.
            var saved = AlbumsListBox.IsScrollIntoViewEnabled;
            AlbumsListBox.IsScrollIntoViewEnabled = true;
            AlbumsListBox.ScrollIntoView(album);
            AlbumsListBox.IsScrollIntoViewEnabled = saved;
        };
        scrollTimer.Start();
    }

    private void OnKeyboardTimerOnTick(object o, EventArgs eventArgs)
    {
        // Stopped first so the commit runs once per burst of keys.
        _keyboardTimer.Stop();
        // Clearing the flag before the lookup makes it a commit, which fires the selection
        // callback and scrolls to the match.
        IsKeyboardSearch = false;
        LookupAlbumByKeyboardSearch();
        // Reset only after the lookup, so the commit still sees the full expression and the next
        // key starts a new one.
        _keyboardSearchExpr = string.Empty;
    }

    public void UnloadContent()
    {
        AlbumsListBox.ItemsSource = null;
        LettersUserControl.Clear();
    }

    public void SetItemSource(ObservableCollection<HeliumAlbum> albums)
    {
        AlbumsListBox.ItemsSource = albums;
        _albumSource = albums.ToList();
        LettersUserControl.PopulateFromAlbums(albums.ToList());
    }

    public void SetItemSource(ICollectionView data)
    {
        // This overload does not refresh the letter strip or the letter-navigation snapshot.
        AlbumsListBox.ItemsSource = data;
    }

    /// <summary>
    ///     Scrolls the selected album into view and gives it keyboard focus.
    ///     Uses a dispatcher callback so pending layout (e.g. after a genre switch)
    ///     completes before the scroll occurs, preventing positioning errors in the
    ///     virtualised ListBox.
    /// </summary>
    public void BringSelectedToFocus()
    {
        if (AlbumsListBox.SelectedItem == null)
            return;

        var selected = AlbumsListBox.SelectedItem;

        // ContextIdle runs after pending layout and render work, so the list has its final size
        // before scrolling.
        Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, (Action)(() =>
        {
            // Skips the work if the selection changed between the request and this callback.
            if (AlbumsListBox.SelectedItem != selected)
                return;

            try
            {
                // Forces layout so containers are generated at the current position before
                // ScrollIntoView.
                AlbumsListBox.UpdateLayout();
                AlbumsListBox.ScrollIntoView(selected);
            }
            catch (InvalidOperationException ex)
            {
                // The failure is only logged. The focus attempt below still runs.
                ServiceLocator.Instance.Log.Warning($"Error in BringSelectedToFocus (ScrollIntoView): {ex.Message}");
            }

            (AlbumsListBox.ItemContainerGenerator.ContainerFromItem(AlbumsListBox.SelectedItem) as
                RadListBoxItem)?.Focus();
        }));
    }

    public void RefreshItems()
    {
        AlbumsListBox.Items.Refresh();
    }

    public void RefreshItem(HeliumAlbum album, string newImagePath)
    {
        if (!string.IsNullOrEmpty(newImagePath) && album != null)
        {
            // Only an item whose container is realized gets its image refreshed directly. The
            // Items.Refresh below then regenerates all items, including when the path is empty or
            // the album is null.
            if (AlbumsListBox.ItemContainerGenerator.ContainerFromItem(album) is RadListBoxItem radListBoxItem)
                radListBoxItem.FindVisualChilds<AlbumImageUserControlEx>()
                    .FirstOrDefault()?
                    .Refresh(newImagePath);
        }

        AlbumsListBox.Items.Refresh();
    }

    public void SetFocusToListbox()
    {
        AlbumsListBox.UpdateLayout();

        (AlbumsListBox.ItemContainerGenerator.ContainerFromItem(AlbumsListBox.SelectedItem) as
            RadListBoxItem)?.Focus();
    }

    public void ApplyTemplates()
    {
        // Skips resource lookups and template changes once the application has begun shutting
        // down.
        if (Application.Current?.Dispatcher?.HasShutdownStarted ?? false)
            return;

        var templateResource =
            HeliumGlobal.Instance.UseOptimizedAlbumTemplate ? "AlbumThumbnailTemplateSlim" : "AlbumThumbnailTemplate";

        var dt = TryFindResource(templateResource) as DataTemplate;
        var ipt = TryFindResource("AlbumThumbnailsItemsPanelTemplate") as ItemsPanelTemplate;

        AlbumsListBox.ItemsPanel = ipt;
        AlbumsListBox.ItemTemplate = dt;
    }

    public void DisableScroll()
    {
        AlbumsListBox.IsScrollIntoViewEnabled = false;
    }

    public HeliumAlbum SelectedItem()
    {
        return (HeliumAlbum)AlbumsListBox.SelectedItem;
    }

    /// <summary>
    /// Sets the model's IsSelected flag rather than the list box's own selection. Items that are
    /// not HeliumAlbum are skipped.
    /// </summary>
    public void SelectAll()
    {
        foreach (var item in AlbumsListBox.Items)
        {
            var album = item as HeliumAlbum;

            if (album != null)
                album.IsSelected = true;
        }
    }

    public void SelectNone()
    {
        foreach (var item in AlbumsListBox.Items)
        {
            var album = item as HeliumAlbum;

            if (album != null)
                album.IsSelected = false;
        }
    }

    public void SelectById(int id)
    {
        // The selection is cleared even when no album matches, and at most one item, the first
        // with the id, is added.
        AlbumsListBox.SelectedItems.Clear();

        foreach (var item in AlbumsListBox.Items)
            if (((HeliumAlbum)item).AlbumId == id)
            {
                AlbumsListBox.SelectedItems.Add(item);
                break;
            }
    }


    private void Lb_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // A null or non-album selection is passed on to the callback as null.
        var album = AlbumsListBox.SelectedItem as HeliumAlbum;

        AlbumSelectedAction?.Invoke(album);
    }

    private void Lb_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Page keys move by exactly one viewport height from the current offset. For example,
        // offset 1200 with viewport 500 goes to 700 on PageUp or 1700 on PageDown. Marking the
        // event handled stops the list box from moving the selection.
        if (e.Key == Key.PageUp || e.Key == Key.PageDown)
        {
            e.Handled = true;

            var viewer = AlbumsListBox.ChildrenOfType<ScrollViewer>().First();

            var pos = e.Key == Key.PageUp ? viewer.VerticalOffset - viewer.ViewportHeight : viewer.VerticalOffset + viewer.ViewportHeight;

            viewer.ScrollToVerticalOffset(pos);
            return;
        }

        // Arrow keys cancel any pending type-ahead and let the next bring-into-view request
        // through, so normal navigation still scrolls.
        if (e.Key == Key.Up || e.Key == Key.Down || e.Key == Key.Left || e.Key == Key.Right)
        {
            _isArrowNavigating = true;

            _keyboardTimer.Stop();
            IsKeyboardSearch = false;
            _keyboardSearchExpr = string.Empty;
            return;
        }

        // Only letters, digits and Space extend the search text. Enter is left to
        // Lb_OnKeyDown, which opens the album.
        if (e.Key is >= Key.A and <= Key.Z or >= Key.D0 and <= Key.D9 or Key.Space)
        {
            IsKeyboardSearch = true;
            _keyboardTimer.Stop();
            _keyboardTimer.Start();

            // Digit keys map to their character; letters use the Key enum name, "A".."Z".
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
                _ => e.Key.ToString()
            };

            // The lookup right after this selects the match, but because IsKeyboardSearch is true
            // it does not call Lb_OnSelectionChanged or ScrollIntoView itself.
            _keyboardSearchExpr += key;
            LookupAlbumByKeyboardSearch();
        }
    }

    private void Lb_OnKeyDown(object sender, KeyEventArgs e)
    {
        // Shift, Ctrl, Windows or Alt held down leaves Enter unhandled, so only a bare Enter opens
        // the album.
        var isAnyModifierDown = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift ||
                                (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control ||
                                (Keyboard.Modifiers & ModifierKeys.Windows) == ModifierKeys.Windows ||
                                (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt;

        if (e.Key == Key.Enter && !isAnyModifierDown)
        {
            e.Handled = true;
            ShowSelectedAlbum();
        }
    }


    private void RadContextMenuEx_OnOpening(object sender, RadRoutedEventArgs e)
    {
        if (AlbumsListBox.SelectedItem == null)
            return;

        try
        {
            var m = (RadContextMenu)e.Source;

            // The host fills the menu for the selected album. Any failure from the cast or the
            // callback is logged instead of stopping the menu from opening.
            BuildAlbumsMenuAction?.Invoke((HeliumAlbum)AlbumsListBox.SelectedItem, m);
        }
        catch (Exception ex)
        {
            ServiceLocator.Instance.Log.Warning($"Error in {nameof(RadContextMenuEx_OnOpening)}: {ex.Message}");
        }
    }

    private void Lb_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        // Replaces default wheel scrolling with a fixed step per event, whatever the size of
        // Delta. For example, a step of 150 at offset 300 goes to 150 on wheel-up.
        e.Handled = true;

        var viewer = AlbumsListBox.ChildrenOfType<ScrollViewer>().First();

        var pos = e.Delta > 0 ? viewer.VerticalOffset - HeliumGlobal.Instance.AlbumScrollStep : viewer.VerticalOffset + HeliumGlobal.Instance.AlbumScrollStep;

        viewer.ScrollToVerticalOffset(pos);
    }

    private void LookupAlbumByKeyboardSearch()
    {
        var l = AlbumsListBox;

        // A null delegate and a failed match both leave album null.
        var album = GetAlbumByExpression?.Invoke(_keyboardSearchExpr);

        /* Always scroll to an album when using the keyboard */
        l.IsScrollIntoViewEnabled = true;

        if (album != null)
        {
            l.SelectedItem = album;

            if (!IsKeyboardSearch)
            {
                // Called directly with null arguments. The handler reads SelectedItem and ignores
                // its parameters.
                Lb_OnSelectionChanged(null, null); /* Load Record Selected chain */

                l.ScrollIntoView(album);
            }
        }
        else
        {
            // On a commit without a match the callback still fires, with whatever item is
            // currently selected.
            if (!IsKeyboardSearch)
                Lb_OnSelectionChanged(null, null); /* Load Record Selected chain */
        }

        /* Turn off scrolling on selection change if done with keyboard */
        l.IsScrollIntoViewEnabled = false;
    }

    private void AlbumListboxOnMouseDoubleClick(object sender, RoutedEventArgs e)
    {
        if (AlbumsListBox.SelectedItem != null)
            ShowSelectedAlbum();
    }

    private void ShowSelectedAlbum()
    {
        var a = (HeliumAlbum)AlbumsListBox.SelectedItem;

        if (a == null)
            return;

        GeneralAppHelpers.GetMainWindow.ShowAlbumsDetails(a.AlbumId, true);
    }

    private void UserControl_Unloaded(object sender, RoutedEventArgs e)
    {
        // Removes the handler that UserContolLoaded adds, so a reload does not attach a second
        // one.
        AlbumsListBox.RemoveHandler(Control.MouseDoubleClickEvent, new RoutedEventHandler(AlbumListboxOnMouseDoubleClick));

        _keyboardTimer.Stop();
        _keyboardTimer.Tick -= OnKeyboardTimerOnTick;

        /* Release action references to prevent cross-tab delegate chains */
        AlbumSelectedAction = null;
        BuildAlbumsMenuAction = null;
        GetAlbumByExpression = null;
    }

    private void UserContolLoaded(object sender, RoutedEventArgs e)
    {
        AlbumsListBox.AddHandler(Control.MouseDoubleClickEvent, new RoutedEventHandler(AlbumListboxOnMouseDoubleClick));

        // Removing before adding keeps exactly one subscription, because the constructor already
        // subscribed and loading can happen more than once.
        _keyboardTimer.Tick -= OnKeyboardTimerOnTick;
        _keyboardTimer.Tick += OnKeyboardTimerOnTick;
    }

    /// <summary>
    ///     Suppresses the automatic RequestBringIntoView that RadListBoxItems fire when they receive
    ///     keyboard focus. Normal arrow-key navigation still scrolls (WPF's default ScrollIntoView
    ///     succeeds in that case because the target is already within the panel's realized range).
    /// </summary>
    private void RadListBoxItem_RequestBringIntoView(object sender, RequestBringIntoViewEventArgs e)
    {
        // The flag is cleared at once, so only the first request after an arrow key passes. Every
        // other request is marked handled and suppressed.
        if (_isArrowNavigating){
            _isArrowNavigating = false;
            return;
        }
        
        e.Handled = true;
    }
}
