using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using GridViewColumn = Telerik.Windows.Controls.GridViewColumn;

namespace Helium.App.UserControls
{
    /// <summary>
    /// The find bar over a track grid (play queue, track lists): the typed text selects the next row whose bound columns
    /// hold it (Enter or F3 for the next one), and the loaded cells holding it are highlighted. Escape or the close button
    /// hides the bar through the close action the page hands in.
    /// </summary>
    public class SearchBarUserControl : UserControl
    {
        private readonly TextBox _searchBox = new TextBox { MinWidth = 200, Margin = new Thickness(4, 2, 4, 2) };
        private Action _closeAction;
        private RadGridView _grid;
        private int _lastIndex = -1;

        public SearchBarUserControl()
        {
            var close = new Button { Content = "\u2715", Margin = new Thickness(2), Padding = new Thickness(4, 0, 4, 0) };
            close.Click += (s, e) => _closeAction?.Invoke();
            var panel = new DockPanel();
            DockPanel.SetDock(close, Dock.Right);
            panel.Children.Add(close);
            panel.Children.Add(_searchBox);
            Content = panel;
            _searchBox.TextChanged += (s, e) =>
            {
                _lastIndex = -1;
                SearchNext();
                _grid?.Items.Refresh();
            };
            _searchBox.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter || e.Key == Key.F3)
                {
                    e.Handled = true;
                    SearchNext();
                }
                else if (e.Key == Key.Escape)
                {
                    e.Handled = true;
                    _closeAction?.Invoke();
                }
            };
        }

        public bool IsSearchActive => !string.IsNullOrEmpty(_searchBox.Text);

        public void InitControl(Action closeAction, RadGridView grid)
        {
            _closeAction = closeAction;
            _grid = grid;
        }

        public void SetFocus()
        {
            _searchBox.Focus();
            _searchBox.SelectAll();
        }

        /// <summary>Selects and shows the next row after the last found one that holds the text, wrapping at the end.</summary>
        public void SearchNext()
        {
            if (_grid == null || !IsSearchActive) return;
            var items = _grid.Items.Cast<object>().ToList();
            for (int n = 1; n <= items.Count; n++)
            {
                int i = (_lastIndex + n) % items.Count;
                if (!RowMatches(items[i])) continue;
                _lastIndex = i;
                _grid.SelectedItem = items[i];
                _grid.ScrollIntoView(items[i]);
                return;
            }
        }

        public void Grid_CellLoaded(object sender, CellEventArgs e)
        {
            if (e.Cell is not GridViewCell cell) return;
            cell.Background = IsSearchActive && Matches(ColumnText(cell.Column, cell.Item)) ? Brushes.Gold : null;
        }

        public void Grid_CellUnloaded(object sender, CellEventArgs e)
        {
            if (e.Cell is GridViewCell cell) cell.ClearValue(BackgroundProperty);
        }

        private bool RowMatches(object item)
        {
            return Columns().Any(c => Matches(ColumnText(c, item)));
        }

        private IEnumerable<GridViewColumn> Columns()
        {
            return _grid.Columns.OfType<GridViewColumn>();
        }

        private bool Matches(string text)
        {
            return text != null && text.IndexOf(_searchBox.Text, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        /// <summary>The text of the member a bound column shows for the item (its DataMemberBinding path).</summary>
        private static string ColumnText(GridViewColumn column, object item)
        {
            string path = (column as GridViewBoundColumnBase)?.DataMemberBinding?.Path?.Path;
            if (item == null || string.IsNullOrEmpty(path)) return null;
            object value = item;
            foreach (var part in path.Split('.'))
            {
                value = value?.GetType().GetProperty(part)?.GetValue(value);
            }
            return value?.ToString();
        }
    }
}
