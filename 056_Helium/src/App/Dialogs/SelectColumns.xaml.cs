using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Helium.App.Helpers;
using Helium.App.Models;
using Helium.App.Models.Types;
using Helium.App.UserControls;
using Helium.App.ViewModels;
using Telerik.Windows.Controls;

namespace Helium.App.Dialogs
{
    /// <summary>
    ///  SelectColumns is a dialog that shows all the columns that are available for the user to choose from.
    ///  It uses the SelectColumnsVm class as its ViewModel.
    ///  The Up and Down buttons are used to reorder the columns.
    /// </summary>
    public partial class SelectColumns
    {
        private bool _addCdGrouping;
        /// <summary>
        /// Keystrokes less than 650 ms apart build one search expression; a longer pause ends it.
        /// </summary>
        private readonly DispatcherTimer _keyboardTimer = new() { Interval = TimeSpan.FromMilliseconds(650) };
        private string KeyboardSearchExpr { get; set; }
        private bool AlbumDetailsMode { get; set; }
        private readonly SelectColumnsVm _vm = new();

        /// <summary>
        /// SelectColumns is a dialog that shows all the columns that are available for the user to choose from.
        /// It uses the SelectColumnsVm class as its ViewModel.
        /// The Up and Down buttons are used to reorder the columns.
        /// </summary>
        public SelectColumns()
        {
            InitializeComponent();
            Owner = (System.Windows.Controls.ContentControl)Application.Current.MainWindow;
            // Row reordering is on by default; SetAlbumDetailsMode turns it off again.
            RowReorderBehavior.SetIsEnabled(RadGridView, true, _ => { });
            DataContext = _vm;

            _vm.ScrollIntoViewAction += () => { RadGridView.ScrollIntoView(RadGridView.SelectedItem); };
            // Selection is restored by UniqueName, so this works even when the items are new
            // instances. An id with no match in ItemsSource is skipped. Items are added to the
            // current selection, which is not cleared first.
            _vm.ReselectAction += uniques =>
            {
                foreach (var unique in uniques)
                {
                    var item = _vm.ItemsSource.FirstOrDefault(x => x.UniqueName == unique);
                    if (item != null) RadGridView.SelectedItems.Add(item);
                }
            };

            _keyboardTimer.Tick += (_, _) =>
            {
                // Stopping first makes the tick fire once per pause. Clearing afterwards makes the
                // next keystroke start a new search.
                _keyboardTimer.Stop();
                LookupItemByKeyboardSearch();
                KeyboardSearchExpr = string.Empty;
            };
        }

        /// <summary>
        /// Called from elsewhere to set the dialog to album details mode.
        /// </summary>
        public void SetAlbumDetailsMode()
        {
            // Must be called before Populate, because Populate and GetResult branch on this flag.
            // In this mode only widths can be edited; every way of reordering (buttons, drag,
            // columns, rows) is disabled.
            AlbumDetailsMode = true;
            WidthColumn.IsVisible = true;
            RadGridView.IsReadOnly = false;
            RadGridView.AllowDrop = false;
            RadGridView.CanUserReorderColumns = false;
            UpButton.Visibility = Visibility.Collapsed;
            DownButton.Visibility = Visibility.Collapsed;
            AlbInfoWidth.Visibility = Visibility.Visible;
            AlbInfoWidthText.Visibility = Visibility.Visible;
            RowReorderBehavior.SetIsEnabled(RadGridView, false, _ => { });
        }

        private void LookupItemByKeyboardSearch()
        {
            // Case-insensitive prefix match in the current culture. The first match in list order
            // wins, and items with a null DisplayName are skipped.
            var item = _vm.ItemsSource.FirstOrDefault(x => x.DisplayName != null && x.DisplayName.StartsWith(KeyboardSearchExpr, true, CultureInfo.CurrentCulture));
            if (item != null) // find the item that starts with the search expression
            {
                RadGridView.SelectedItem = item;
                RadGridView.ScrollIntoView(RadGridView.SelectedItem);
            }
        }

        /// <summary>
        /// Populates the vm's ItemsSource with the given items and set the visible state of the columns.
        /// The items are sorted by the DisplayIndex property.
        /// </summary>
        /// <param name="items"></param>
        /// <param name="addCdGrouping"></param>
        public void Populate(List<ColumnItem> items, bool addCdGrouping = false)
        {
            var newItems = new List<ColumnItem>();
            // Visibility does not affect position here, only DisplayIndex does. Indices are
            // renumbered to 0..n-1 on the caller's own items, e.g. 3, 7, 9 become 0, 1, 2.
            if (AlbumDetailsMode)
            {
                // sort the items from index 0 and onwards (but don't change the ui order due to no reordering possible in this mode)
                var sorted = new List<ColumnItem>(items).OrderBy(x => x.DisplayIndex).ToList();
                newItems.AddRange(sorted);
                for (var i = 0; i < newItems.Count; i++) newItems[i].DisplayIndex = i;
            }
            else
            {
                // normal list album list columns
                var ordered = new List<ColumnItem>(items).OrderBy(x => x.DisplayIndex).ToList();
                // Visible columns go first, then hidden ones, and each group keeps its
                // DisplayIndex order. E.g. A(0, shown), B(1, hidden), C(2, shown) becomes A0, C1,
                // B2.
                var visibleColumns = ordered.Where(x => x.Visible).ToList();
                var hiddenColumns = ordered.Where(x => !x.Visible).ToList();
                newItems.AddRange(visibleColumns);
                newItems.AddRange(hiddenColumns);
                for (var i = 0; i < newItems.Count; i++) newItems[i].DisplayIndex = i;
            }

            // Kept only so GetResult can append the CD column.
            _addCdGrouping = addCdGrouping;
            _vm.ItemsSource = new ObservableCollection<ColumnItem>(newItems);
        }

        /// <summary>
        /// Returns the result when used for Album Details from column selection mode. Will rebalance the DISPLAY INDEX ordering.
        /// </summary>
        /// <returns></returns>
        public List<ColumnItem> GetResultAlbumDetails()
        {
            var resultItems = new List<ColumnItem>();
            var index = 0;
            foreach (var item in _vm.ItemsSource)
            {
                // New ColumnItems are returned, so callers never share instances with the grid.
                // Order is the current list order, with no visible/hidden split.
                resultItems.Add(new ColumnItem
                {
                    Visible = item.Visible,
                    ColumnName = item.ColumnName,
                    DisplayName = item.DisplayName,
                    DisplayIndex = index,
                    UniqueName = item.UniqueName,
                    Width = item.Width
                });
                index++;
            }

            var newItems1 = new List<ColumnItem>();
            newItems1.AddRange(resultItems);
            for (var i = 0; i < newItems1.Count; i++) newItems1[i].DisplayIndex = i;
            return newItems1;
        }

        /// <summary>
        /// Returns the result, from the current RadGridView. Will rebalance the DISPLAY INDEX ordering.
        /// </summary>
        /// <returns></returns>
        public List<ColumnItem> GetResult()
        {
            if (AlbumDetailsMode)
                return GetResultAlbumDetails();

            var resultItems = new List<ColumnItem>();
            var index = 0;
            foreach (var item in _vm.ItemsSource)
            {
                resultItems.Add(new ColumnItem
                {
                    Visible = item.Visible,
                    ColumnName = item.ColumnName,
                    DisplayName = item.DisplayName,
                    DisplayIndex = index,
                    UniqueName = item.UniqueName,
                    Width = item.Width
                });
                index++;
            }

            // Get the visible and hidden items. Place hidden items at the end (collapsed).
            var trues = resultItems.Where(x => x.Visible).ToList();
            var falses = resultItems.Where(x => !x.Visible).ToList();
            // CdColumn is never in ItemsSource, so the user cannot see or toggle it. It is added
            // only when Populate asked for it, always hidden and with width 42. Because it comes
            // after every hidden item, it always gets the last DisplayIndex.
            if (_addCdGrouping)
                falses.Add(new ColumnItem
                {
                    UniqueName = "CdColumn",
                    Visible = false,
                    Width = 42,
                    DisplayName = string.Empty,
                    ColumnName = "CdColumn"
                });

            var newItems1 = new List<ColumnItem>();
            newItems1.AddRange(trues);
            newItems1.AddRange(falses);
            // E.g. shown A, C, hidden B, plus CdColumn gives A0, C1, B2, CdColumn3.
            for (var i = 0; i < newItems1.Count; i++) newItems1[i].DisplayIndex = i;
            return newItems1;
        }

        private void OKButton_OnClick(object sender, RoutedEventArgs e)
        {
            // The width is saved only when the spinner is shown (album details mode). A cleared
            // spinner leaves the setting unchanged, and the cast drops any fraction.
            if (AlbInfoWidth.Visibility == Visibility.Visible)
                if (AlbInfoWidth.Value != null)
                    HeliumGlobal.Instance.AlbumInfoWidth = (int)AlbInfoWidth.Value.Value;

            DialogResult = true;
            Close();
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Space toggles the selected items. The grid's preview handler does not mark Space
            // handled, so it also adds " " to the search expression.
            if (e.Key == Key.Space) _vm.ToggleCommand.Execute(null);
        }

        private void SelectColumns_OnClosed(object sender, WindowClosedEventArgs e)
        {
            GeneralAppHelpers.SaveWindowState(this, GetType().Name);
        }

        private void SelectColumns_OnLoaded(object sender, RoutedEventArgs e)
        {
            GeneralAppHelpers.RestoreWindowState(this, GetType().Name);
            // The spinner starts from the saved global value, even in modes where it stays hidden.
            AlbInfoWidth.Value = HeliumGlobal.Instance.AlbumInfoWidth;
        }

        private void RadGridView_OnLayoutUpdated(object sender, EventArgs e)
        {
        }

        private void RadGridView_OnColumnReordered(object sender, GridViewColumnEventArgs e)
        {
        }

        private void RadGridView_OnSelectionChanged(object sender, SelectionChangeEventArgs e)
        {
            List<ColumnItem> removeList = new();
            // The VM's commands work on these copies. The cast assumes every row is a ColumnItem.
            _vm.SelectedItem = (ColumnItem)RadGridView.SelectedItem;
            foreach (var item in RadGridView.SelectedItems) removeList.Add(item as ColumnItem);
            _vm.SelectedItems = new ObservableCollection<ColumnItem>(removeList);
        }

        private void RadGridView_OnKeyDown(object sender, KeyEventArgs e)
        {
            // disable keyboard cell navigation
            var modifierPressed = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control ||
                                  (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt ||
                                  (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift ||
                                  (Keyboard.Modifiers & ModifierKeys.Windows) == ModifierKeys.Windows;
            // Only a bare Enter is swallowed. With Ctrl, Alt, Shift or Windows held, the grid
            // handles it.
            if (e.Key == Key.Enter && !modifierPressed)
                e.Handled = true;
        }

        private void RadGridView_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // #region keyboard SEARCH
            if (e.Key == Key.System) return; // exclude this key
            // Restarting on every key means the tick fires 650 ms after the last keystroke, not
            // the first.
            _keyboardTimer.Stop(); // always reset the "astro" index timer for each keystroke
            _keyboardTimer.Start();

            // temp store as string
            var key = e.Key == Key.Space ? " " : e.Key.ToString();

            // Key names come from Key.ToString(), so letters match as typed, but e.g. digit keys
            // append "D1".
            KeyboardSearchExpr += key; // add the key input to the expression
            // The lookup runs on every keystroke, so the selection follows typing without waiting
            // for the timer.
            LookupItemByKeyboardSearch();
            // #endregion keyboard search
        }


        private void RadGridView_BeginningEdit(object sender, GridViewBeginningEditRoutedEventArgs e)
        {
            if (e.Row == null)
                return;
            if (e.Cell == null)
                return;
            var item = (ColumnItem)e.Row.Item;
            // Fav and Rating rows can never be edited. Any other row gets Cancel reset to false.
            e.Cancel = item.UniqueName is "FavColumn" or "RatingColumn";
        }
    }
}
