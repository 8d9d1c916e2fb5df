/*
 * Code-behind for an artist list: it creates its own ArtistViewVm, connects the view model's UI
 * callbacks, a letter navigation strip and a redraw event to the list box, and gives its host
 * methods for refreshing, rebinding and reading the selection. Typed keys build a prefix
 * expression that selects the first matching artist. A 650 ms timer ends each typing burst, and
 * arrow keys cancel it. Double-click, Enter and a context menu send the selected artist to the
 * main window's details view or to view model commands. Item templates are picked from settings at
 * construction and again on each redraw event.
 */
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Events;
using Helium.App.Infrastructure.Interfaces;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls;

public partial class TracksArtistUserControl
{
    private readonly ArtistViewVm _artistVm;
    /// <summary>
    /// Each typed key restarts this timer, so the search expression keeps growing while keys come
    /// less than 650 ms apart; the tick runs one final lookup and then resets the expression.
    /// </summary>
    private readonly DispatcherTimer _keyboardTimer = new() { Interval = TimeSpan.FromMilliseconds(650) };
    /// <summary>
    /// True while a typing burst is in progress; LookupArtistByKeyboardSearch moves keyboard focus
    /// to the match only when this is false, which happens on the final lookup from the timer tick.
    /// </summary>
    private bool _isKeyboardSearch;
    private string _keyboardSearchExpr = string.Empty;

    public TracksArtistUserControl()
    {
        InitializeComponent();

        _artistVm = new ArtistViewVm();

        ArtistsListBox.AddHandler(Control.MouseDoubleClickEvent, new RoutedEventHandler(ArtistOnMouseDoubleClick));

        _artistVm.UpdateBackgroundPictureAction += () =>
        {
        };

        _artistVm.SetFocusToListBoxAction += () =>
        {
            // UpdateLayout runs first so the selected item's container exists; ContainerFromItem
            // gives null for an item without a generated container, and then nothing is focused.
            ArtistsListBox.UpdateLayout();
            var listBoxItem = ArtistsListBox.ItemContainerGenerator.ContainerFromItem(ArtistsListBox.SelectedItem) as RadListBoxItem;
            listBoxItem?.Focus();
        };

        _artistVm.UpdateItemSourceAction += newImagePath =>
        {
            // The row's image control is refreshed only when a non-empty path is given and the
            // selection is an artist; Items.Refresh runs in every case, including an empty path.
            if (!string.IsNullOrEmpty(newImagePath) && ArtistsListBox.SelectedItem is HeliumArtist artist)
            {
                var listBoxItem = ArtistsListBox.ItemContainerGenerator.ContainerFromItem(artist) as RadListBoxItem;
                if (listBoxItem is not null)
                {
                    // Only the first ArtistImageUserControl found in the row's visual tree is
                    // refreshed.
                    var imageControls = listBoxItem.FindVisualChilds<ArtistImageUserControl>();
                    imageControls.FirstOrDefault()?.Refresh(newImagePath);
                }
            }
            ArtistsListBox.Items.Refresh();
        };


        // The timer is stopped first so it fires once per burst; the flag is cleared before the
        // lookup so that lookup focuses the item, and the expression is cleared afterwards so the
        // next key starts a new search.
        _keyboardTimer.Tick += (_, _) =>
        {
            _keyboardTimer.Stop();
            _isKeyboardSearch = false;
            LookupArtistByKeyboardSearch();
            _keyboardSearchExpr = string.Empty;
        };

        SetTemplates();

        ArtistsListBox.DataContext = _artistVm;

        LettersUserControl.LetterSelectedAction += PerformScrollToLetter;
        // The letter strip is made visible unless the setting hides it; otherwise its visibility
        // stays as the markup sets it.
        if (!HeliumGlobal.Instance.HideLettersNavigation)
            LettersUserControl.Visibility = Visibility.Visible;

        var bindingGroupBox = new Binding(nameof(ArtistViewVm.Letters)) { Mode = BindingMode.OneWay };
        LettersUserControl.DataContext = _artistVm;
        LettersUserControl.LettersListbox.SetBinding(ItemsControl.ItemsSourceProperty, bindingGroupBox);

        // A redraw event re-applies the templates and refreshes the items, so settings changes
        // take effect without rebuilding the control.
        ServiceLocator.Instance.EventAggregator.Subscribe<RedrawArtistViewEvent>(OnRedrawArtistView);
    }

    private void OnRedrawArtistView(RedrawArtistViewEvent data)
    {
        SetTemplates();
        ArtistsListBox?.Items.Refresh();
    }

    private void PerformScrollToLetter(string s)
    {
        // Takes the first artist, in current list order, whose name starts with the letter,
        // ignoring case with the invariant culture; "m" matches a name starting "M". With no match
        // nothing scrolls.
        var artist = _artistVm.Artists.FirstOrDefault(x => x.ArtistName.StartsWith(s, StringComparison.InvariantCultureIgnoreCase));
        if (artist is not null)
            ScrollToItemDeferred(artist);
    }

    private void ScrollToItemDeferred(HeliumArtist artist)
    {
        // Each call gets its own one-shot timer, so the scroll runs 400 ms later on the
        // dispatcher, and several quick calls each scroll in turn.
        var scrollTimer = new DispatcherTimer
        {
            Interval = TimeSpan.FromMilliseconds(400)
        };

        scrollTimer.Tick += (_, __) =>
        {
            scrollTimer.Stop();

            // ScrollIntoView is enabled just for this call, and the previous setting is put back
            // afterwards.
            var autoScroll = ArtistsListBox.IsScrollIntoViewEnabled;
            ArtistsListBox.IsScrollIntoViewEnabled = true;
            ArtistsListBox.ScrollIntoView(artist);
            ArtistsListBox.IsScrollIntoViewEnabled = autoScroll;
        };

        scrollTimer.Start();
    }

    public bool FilterActive => _artistVm.FilterActive;

    public List<HeliumArtist> SelectedArtists()
    {
        // With multi-select on and at least one artist checked, only the checked artists are
        // returned; otherwise every artist in the view model's list is returned, not the single
        // selected one.
        if (HeliumGlobal.Instance.MultiSelectArtists)
        {
            var selectedArtists = _artistVm.Artists.Where(x => x.IsSelected).ToList();
            if (selectedArtists.Count > 0) return selectedArtists;
        }
        return _artistVm.Artists.ToList();
    }

    public async Task RefreshWithFilter()
    {
        // Only the text filter is cleared; IsFavourite and RatingFilter keep whatever values were
        // last set.
        _artistVm.FilterString = string.Empty;
        await _artistVm.RefreshWithFilterUsingDetailIdsAsync();
    }

    public async Task RefreshWithFilterArtistsAsync(string filterString, bool isFavourite, double ratingFilter)
    {
        _artistVm.FilterString = filterString;
        _artistVm.IsFavourite = isFavourite;
        _artistVm.RatingFilter = ratingFilter;
        await _artistVm.RefreshWithFilterUsingDetailIdsAsync();
    }

    public void Rebind()
    {
        // ItemsSource is assigned directly, so the list shows the view model's current Artists and
        // Letters collections even if they have been replaced by new instances.
        ArtistsListBox.ItemsSource = _artistVm.Artists;
        LettersUserControl.LettersListbox.ItemsSource = _artistVm.Letters;
    }

    public void BindInterfaces(IRefresh refresher, ISelectFile selectFile)
    {
        _artistVm.BindInterfaces(refresher, selectFile);
    }

    public void OnArtistImagePasted(ArtistImagePastedEvent data)
    {
        // An empty path makes the item-source callback only refresh the items; focus then goes
        // back to the selected row, and the view scrolls to the pasted artist by name if its id is
        // in the current list.
        _artistVm.UpdateBackgroundPictureAction();
        _artistVm.UpdateItemSourceAction?.Invoke(string.Empty);
        _artistVm.SetFocusToListBoxAction?.Invoke();

        var item = _artistVm.Artists.FirstOrDefault(x => x.ArtistId == data.ArtistId);
        if (item is null) return;
        _artistVm.ScrollToArtistAction?.Invoke(item.ArtistName);
    }

    public async Task UpdateArtists(List<HeliumTrack> tracks)
    {
        // The set removes duplicates; tracks with detail ids 5, 5 and 7 pass {5, 7} to the view
        // model.
        var detailIds = new HashSet<int>();
        try
        {
            foreach (var track in tracks)
            {
                detailIds.Add(track.DetailId);
            }

            var task = _artistVm.GetArtistIdsFromDetailIds(detailIds);

            await task;

            // The list is pointed at the updated Artists collection through the UI-thread helper.
            GeneralAppHelpers.InvokeOnUiThread(() => { ArtistsListBox.ItemsSource = _artistVm.Artists; });
        }
        catch (Exception e)
        {
            // A failure is logged as a warning and swallowed, and the list keeps its previous
            // source.
            ServiceLocator.Instance.Log.Warning("Error in UpdateArtists: " + e.Message);
        }
    }

    private void ArtistOnMouseDoubleClick(object sender, RoutedEventArgs e)
    {
        if (_artistVm.SelectedArtist is not null)
            GeneralAppHelpers.GetMainWindow.ShowArtistDetails(_artistVm.SelectedArtist.ArtistId, true);
    }

    private void ArtistsListBox_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        // The wheel event is marked handled and replaced: each event moves the vertical offset by
        // 1, up for positive Delta and down otherwise, so the step is one scroll unit whatever the
        // wheel delta.
        e.Handled = true;
        var scrollViewer = ArtistsListBox.ChildrenOfType<ScrollViewer>().First();
        if (e.Delta > 0)
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - 1);
        else
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + 1);
    }

    private void ArtistsListBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
    {
        // True when Shift, Ctrl, Alt or the Windows key is held, alone or together.
        var anyModifierKeyPressed = (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift
                                    || (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control
                                    || (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt
                                    || (Keyboard.Modifiers & ModifierKeys.Windows) == ModifierKeys.Windows;

        // Enter without modifiers opens the artist's details, the same as a double-click, and is
        // marked handled.
        if (e.Key == Key.Enter && !anyModifierKeyPressed)
        {
            e.Handled = true;
            if (_artistVm.SelectedArtist is not null)
                GeneralAppHelpers.GetMainWindow.ShowArtistDetails(_artistVm.SelectedArtist.ArtistId, true);
            return;
        }

        // Arrow keys cancel any pending search and turn scroll-into-view back on; they are not
        // marked handled, so the list box still moves its selection.
        if (e.Key == Key.Up ||
            e.Key == Key.Down ||
            e.Key == Key.Left ||
            e.Key == Key.Right)
        {
            _keyboardTimer.Stop();
            _isKeyboardSearch = false;
            _keyboardSearchExpr = string.Empty;
            ArtistsListBox.IsScrollIntoViewEnabled = true;
            return;
        }

        // Key combinations with modifiers are left to the list box.
        if (anyModifierKeyPressed)
            return;

        // handle number keys
        if (e.Key is >= Key.A and <= Key.Z or >= Key.D0 and <= Key.D9 or Key.Space)
        {
            // Digit keys map to their digit and Space to a blank; letter keys use Key.ToString, so
            // Key.M gives "M", and the lookup ignores case.
            var keyText = e.Key switch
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
                _ => e.Key == Key.Space ? " " : e.Key.ToString()
            };

            // Typing "r" then "o" within 650 ms builds "RO" and looks up after each key; 650 ms
            // after the last key the tick runs a final lookup with focus and clears "RO".
            _isKeyboardSearch = true;
            _keyboardTimer.Stop();
            _keyboardTimer.Start();
            _keyboardSearchExpr += keyText;

            LookupArtistByKeyboardSearch();
        }
    }

    private void LookupArtistByKeyboardSearch()
    {
        if (_artistVm.Artists is null)
            return;

        // Matching uses the sort-order field when UseSortOrder is set and the name otherwise, as a
        // case-insensitive current-culture prefix; the first artist in list order wins.
        var artist = HeliumGlobal.Instance.UseSortOrder
            ? _artistVm.Artists.FirstOrDefault(x => x.ArtistSortOrder.StartsWith(_keyboardSearchExpr, true, System.Globalization.CultureInfo.CurrentCulture))
            : _artistVm.Artists.FirstOrDefault(x => x.ArtistName.StartsWith(_keyboardSearchExpr, true, System.Globalization.CultureInfo.CurrentCulture));

        // With no match the current selection is left alone.
        if (artist is null)
            return;

        // Scroll-into-view is on only while the selection is set, so the match is brought into
        // view, and it is switched off again at the end.
        ArtistsListBox.IsScrollIntoViewEnabled = true;
        ArtistsListBox.SelectedItem = artist;

        if (!_isKeyboardSearch)
        {
            ArtistsListBox.UpdateLayout();
            (ArtistsListBox.ItemContainerGenerator.ContainerFromItem(artist) as RadListBoxItem)?.Focus();
        }

        ArtistsListBox.IsScrollIntoViewEnabled = false;
    }

    private void ArtistsListBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // The cast gives null when nothing is selected, which clears the view model's selection.
        _artistVm.SelectedArtist = (HeliumArtist)ArtistsListBox.SelectedItem;
    }

    private void ArtistsRadContextMenuEx_OnOpening(object sender, RadRoutedEventArgs e)
    {
        var radContextMenu = (RadContextMenu)e.Source;
        if (radContextMenu is not null)
        {
            try
            {
                // The right-clicked row becomes the selection before the menu is built; a click
                // outside any row falls back to the current selection, and with no artist selected
                // no menu items are built.
                var item = radContextMenu.GetClickedElement<RadListBoxItem>()?.Content as HeliumArtist;

                if (item is not null)
                {
                    ArtistsListBox.SelectedItem = item;
                    _artistVm.SelectedArtist = item;
                }
                else
                    _artistVm.SelectedArtist = (HeliumArtist)ArtistsListBox.SelectedItem;

                if (_artistVm.SelectedArtist is not null)
                    MenuBuilder.BuildArtistsMenu(radContextMenu, ArtistRadMenuItem_OnClick, true, true);
            }
            catch (Exception exception)
            {
                ServiceLocator.Instance.Log.Warning("Error in ArtistsRadContextMenuEx_OnOpening: " + exception.Message);
            }
        }
    }

    private async void ArtistRadMenuItem_OnClick(object sender, RadRoutedEventArgs e)
    {
        // The view model's selection is preferred over the list box's; the cached artist is looked
        // up by id for the browse actions.
        var artist = _artistVm.SelectedArtist ?? (HeliumArtist)ArtistsListBox.SelectedItem;
        if (artist is null)
            return;

        var artistId = artist.ArtistId;
        var heliumArtist = ServiceLocator.Instance.ArtistViewBusiness.GetArtistByIdFromCache(artistId);

        // The menu items carry their Eum code as a boxed int.
        switch ((MenuBuilder.Eum)(int)((RadMenuItem)sender).Tag)
        {
            // Artist commands receive the artist id, the selection commands receive null, and a
            // null command is skipped.
            case MenuBuilder.Eum.ArtistChangePicture:
                _artistVm.ChangeArtistPictureCommand?.Execute(artistId);
                break;

            case MenuBuilder.Eum.ArtistViewOriginal:
                _artistVm.ViewOriginalCommand?.Execute(artistId);
                break;

            case MenuBuilder.Eum.ArtistEdit:
                _artistVm.EditArtistCommand?.Execute(artistId);
                break;

            case MenuBuilder.Eum.ArtistDownloadImage:
                _artistVm.DownloadArtistPictureCommand?.Execute(artistId);
                break;

            case MenuBuilder.Eum.ArtistDeleteImage:
                _artistVm.ClearArtistPictureCommand?.Execute(artistId);
                break;

            case MenuBuilder.Eum.EditRename:
                _artistVm.RenameArtistCommand?.Execute(artistId);
                break;

            case MenuBuilder.Eum.PasteImage:
                GeneralAppHelpers.PerformPasteArtistImage(artistId);
                break;

            case MenuBuilder.Eum.BrowseMusicExplorer:
                await GeneralAppHelpers.BrowseArtistInMusicExplorer(heliumArtist);
                break;

            case MenuBuilder.Eum.BrowseArtistView:
                await GeneralAppHelpers.BrowseArtistInArtistView(heliumArtist);
                break;

            case MenuBuilder.Eum.BrowseSearch:
                await GeneralAppHelpers.BrowseArtistInSearch(heliumArtist);
                break;

            case MenuBuilder.Eum.ToggleMultiSelect:
                _artistVm.ToggleMultiSelectCommand?.Execute(null);
                break;

            case MenuBuilder.Eum.SelectAll:
                _artistVm.SelectAllArtistsCommand?.Execute(null);
                break;

            case MenuBuilder.Eum.SelectNone:
                _artistVm.SelectNoneArtistsCommand?.Execute(null);
                break;

            // Tags matching none of these cases do nothing.
            default:
                break;
        }
    }

    private void SetTemplates()
    {
        var app = System.Windows.Application.Current;
        // Returns early once the application dispatcher has begun shutting down.
        if (app?.Dispatcher?.HasShutdownStarted == true) return;

        // The template choice follows UseOptimizedAlbumTemplate; a resource that TryFindResource
        // cannot find is set as null.
        var templateName = HeliumGlobal.Instance.UseOptimizedAlbumTemplate ? "ArtistThumbnailTemplateSlim" : "ArtistThumbnailTemplate";
        var dataTemplate = TryFindResource(templateName) as DataTemplate;
        var itemPanelTemplate = TryFindResource("ArtistThumbnailsItemsPanelTemplate") as ItemsPanelTemplate;
        ArtistsListBox.ItemContainerStyle = TryFindResource("RadListBoxItemStyle") as Style;
        ArtistsListBox.ItemsPanel = itemPanelTemplate;
        ArtistsListBox.ItemTemplate = dataTemplate;
        ArtistsListBox.Background = StyleHelper.MainBgBrush;
    }
}
