/*
 * Shows a modal picker for an album, an artist or tracks, and returns what the user chose, or null
 * when cancelled. Each static Select method builds a window, sets its mode, shows it and reads the
 * selection from the list box for that mode. Selections in the MiniMe control copy its current
 * items into the view model. Filter edits are applied 650 ms after the last change. Letters,
 * digits and spaces typed into a list build up a prefix, and 650 ms after the last key the first
 * album or artist whose name starts with that prefix is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Helium.App.Helpers;
using Helium.App.Models.Types;
using Helium.Models;
using Helium.App.UserControls;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Primitives;

namespace Helium.App.Features.SelectItemWindow;

public partial class SelectItemWindow : ImBaseWindow
{
    /// <summary>
    /// Set by each accepted key press. The timer tick clears it before running the lookup.
    /// </summary>
    private bool IsKeyboardSearch { get; set; }
    private string KeyboardSearchExpr { get; set; }
    private readonly SelectItemWindowViewModel _vm = new();
    /// <summary>
    /// Each accepted key restarts this timer, so the lookup runs once, 650 ms after the last key.
    /// </summary>
    private readonly DispatcherTimer _keyboardTimer = new() { Interval = TimeSpan.FromMilliseconds(650) };
    /// <summary>
    /// Static, so every SelectItemWindow shares it: a Filter change in any window cancels the
    /// pending delayed filter of any other.
    /// </summary>
    private static CancellationTokenSource _cts;

    public SelectItemWindow()
    {
        InitializeComponent();

        // AutomationManager is set through its type, so this turns Telerik automation peers off
        // for the whole process, not only for this window.
        AutomationManager.AutomationMode = AutomationMode.Disabled;
        Owner = Application.Current.MainWindow;
        // Stopping first makes the tick fire once per typing burst. Clearing the prefix afterwards
        // makes the next key start a new search.
        _keyboardTimer.Tick += (_, _) =>
        {
            _keyboardTimer.Stop();
            IsKeyboardSearch = false;
            LookupAlbumByKeyboardSearch();
            KeyboardSearchExpr = string.Empty;
        };
    }

    private void ImBaseWindow_Loaded(object sender, RoutedEventArgs baseEvent)
    {
        GeneralAppHelpers.RestoreWindowState(this, GetType().Name);

        // Debounce: each Filter change cancels the previous delay. For example, typing "a" and
        // then "b" within 650 ms cancels the wait for "a", so ApplyFilter runs only once, for
        // "ab".
        _vm.PropertyChanged += async (_, e) =>
        {
            if (e.PropertyName == nameof(SelectItemWindowViewModel.Filter))
            {
                _cts?.Cancel();
                _cts = new CancellationTokenSource();
                var token = _cts.Token;

                try
                {
                    await Task.Delay(650, token);

                    // Also covers a cancel that arrives after the delay has finished but before
                    // this continuation runs on the dispatcher.
                    if (!token.IsCancellationRequested)
                        _vm.ApplyFilter();
                }
                catch (TaskCanceledException)
                {
                }
            }
        };

        DataContext = _vm;
    }

    private void ImBaseWindow_Closed(object sender, WindowClosedEventArgs e)
    {
        GeneralAppHelpers.SaveWindowState(this, GetType().Name);
    }

    /// <summary>
    /// Filter is assigned before ShowDialog, and so before Loaded subscribes the debounce handler.
    /// This assignment therefore starts no delayed ApplyFilter from this window.
    /// </summary>
    public static HeliumAlbum SelectAlbum(string initialFilter = null, int excludeAlbumId = -1)
    {
        var dlg = new SelectItemWindow();
        dlg._vm.Filter = initialFilter;
        dlg._vm.ExcludeAlbumId = excludeAlbumId;
        dlg.SetMode(MiniMeModes.Albums, null);
        dlg.Header = TranslationHelper.GetString("SelectAlbum");
        // ShowDialog returns a nullable bool. Only true yields a selection; a cancel, a close, or
        // an item that is not a HeliumAlbum gives null.
        return dlg.ShowDialog() == true ? dlg.RadListBox.SelectedItem as HeliumAlbum : null;
    }

    public static HeliumArtist SelectArtist()
    {
        var dlg = new SelectItemWindow();
        dlg.SetMode(MiniMeModes.Artists, null);
        dlg.Header = TranslationHelper.GetString("SelectArtist");
        return dlg.ShowDialog() == true ? dlg.ArtistRadListBox.SelectedItem as HeliumArtist : null;
    }

    public static List<HeliumTrack> SelectTracks()
    {
        var dlg = new SelectItemWindow();
        dlg.SetMode(MiniMeModes.Tracks, null);
        dlg.Header = TranslationHelper.GetString("SelectTracks");
        // A confirmed dialog returns a list, which is empty if nothing was selected. A cancelled
        // one returns null, so callers can tell the two apart.
        if (dlg.ShowDialog() == true)
        {
            var list = new List<HeliumTrack>();
            foreach (var item in dlg.TracksRadListBox.SelectedItems)
                list.Add(item as HeliumTrack);
            return list;
        }
        else
            return null;
    }

    public void SetMode(MiniMeModes mode, IEnumerable<HeliumAlbum> albums)
    {
        _vm.Mode = mode;
        // The second argument is true only when albums is non-null and holds at least one item.
        MiniMe.SetMode(mode, albums != null && albums.Any(), false, false);

        // Each handled mode shows exactly one of the three list boxes. Any other mode leaves their
        // visibility unchanged.
        switch (mode)
        {
            case MiniMeModes.Albums:
                RadListBox.Visibility = Visibility.Visible;
                ArtistRadListBox.Visibility = Visibility.Collapsed;
                TracksRadListBox.Visibility = Visibility.Collapsed;
                break;
            case MiniMeModes.Artists:
                RadListBox.Visibility = Visibility.Collapsed;
                ArtistRadListBox.Visibility = Visibility.Visible;
                TracksRadListBox.Visibility = Visibility.Collapsed;
                break;
            case MiniMeModes.Tracks:
                RadListBox.Visibility = Visibility.Collapsed;
                ArtistRadListBox.Visibility = Visibility.Collapsed;
                TracksRadListBox.Visibility = Visibility.Visible;
                break;
        }
    }

    private void RadListBox_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) { }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    private void MiniMe_SelectionChanged(NodeType nodeType)
    {
        // ToList hands the view model a snapshot rather than the MiniMe collection itself.
        switch (MiniMe.ViewModel.Mode)
        {
            case MiniMeModes.Albums:
                _vm.UpdateAlbums(MiniMe.ViewModel.Albums.ToList());
                break;
            case MiniMeModes.Artists:
                _vm.UpdateArtists(MiniMe.ViewModel.Artists.ToList());
                break;
            case MiniMeModes.Tracks:
                _vm.UpdateTracks(MiniMe.ViewModel.Tracks.ToList());
                break;
        }
    }

    private void Lb_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
    {
        // The event is marked handled before the mode check, so in Tracks mode the wheel does
        // nothing at all.
        e.Handled = true;
        var svr = _vm.Mode switch
        {
            MiniMeModes.Albums => RadListBox.ChildrenOfType<ScrollViewer>().First(),
            MiniMeModes.Artists => ArtistRadListBox.ChildrenOfType<ScrollViewer>().First(),
            _ => null
        };

        if (svr == null)
            return;

        // The scroll moves one unit per event in the wheel's direction, whatever the size of
        // Delta.
        if (e.Delta > 0)
            svr.ScrollToVerticalOffset(svr.VerticalOffset - 1);
        else
            svr.ScrollToVerticalOffset(svr.VerticalOffset + 1);
    }

    private void RadListBox_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Only letters, digits and Space are typed; other keys, such as arrows or Alt-modified
        // keys (Key.System), neither restart the timer nor extend the prefix.
        if (e.Key is not (>= Key.A and <= Key.Z or >= Key.D0 and <= Key.D9 or Key.Space))
        {
            return;
        }

        // Stop followed by Start restarts the 650 ms interval. For example, B then E within 650 ms
        // builds "BE".
        IsKeyboardSearch = true;
        _keyboardTimer.Stop();
        _keyboardTimer.Start();

        string s;
        var key = e.Key;

        // Digit keys are mapped by hand because their enum names are "D0" to "D9".
        // Key.D1.ToString() would add "D1" instead of "1".
        switch (key)
        {
            case Key.D0:
                s = "0";
                break;
            case Key.D1:
                s = "1";
                break;
            case Key.D2:
                s = "2";
                break;
            case Key.D3:
                s = "3";
                break;
            case Key.D4:
                s = "4";
                break;
            case Key.D5:
                s = "5";
                break;
            case Key.D6:
                s = "6";
                break;
            case Key.D7:
                s = "7";
                break;
            case Key.D8:
                s = "8";
                break;
            case Key.D9:
                s = "9";
                break;
            case Key.Space:
                s = " ";
                break;
            default:
                // Letters add their enum name, "A"…"Z".
                s = e.Key.ToString();
                break;
        }
        KeyboardSearchExpr += s;
    }

    private void LookupAlbumByKeyboardSearch()
    {
        if (_vm.Mode == MiniMeModes.Albums)
        {
            // Matches case-insensitively under the current culture. An empty prefix matches the
            // first album.
            var selAlb = _vm.Albums.FirstOrDefault(x => x.AlbumName.StartsWith(KeyboardSearchExpr, true, System.Globalization.CultureInfo.CurrentCulture));
            RadListBox.IsScrollIntoViewEnabled = true;
            if (selAlb != null)
            {
                RadListBox.SelectedItem = selAlb;
                if(!IsKeyboardSearch)
                    RadListBox_OnSelectionChanged(null, null);
            }
            else if(!IsKeyboardSearch)
                RadListBox_OnSelectionChanged(null, null);

            RadListBox.IsScrollIntoViewEnabled = false;
        }
        else if(_vm.Mode == MiniMeModes.Artists)
        {
            // Artists use the same rule on ArtistName. Tracks mode has no lookup.
            var selAlb = _vm.Artists.FirstOrDefault(x => x.ArtistName.StartsWith(KeyboardSearchExpr, true, System.Globalization.CultureInfo.CurrentCulture));
            ArtistRadListBox.IsScrollIntoViewEnabled = true;
            if (selAlb != null)
            {
                ArtistRadListBox.SelectedItem = selAlb;
            }

            ArtistRadListBox.IsScrollIntoViewEnabled = false;
        }
    }

    private void Select_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
        Close();
    }

}
