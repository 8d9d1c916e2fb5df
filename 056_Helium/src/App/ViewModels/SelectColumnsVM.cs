/*
 * Edits an ordered list of columns, each with a visibility flag. Commands show or hide one item or
 * all of them, move the selected items up or down, and save or load the whole list as JSON in a
 * .col file. The view supplies SelectedItems and SelectedItem, and hands in ReselectAction and
 * ScrollIntoViewAction. The move commands call these after reordering so the moved items stay
 * selected and in sight. A move can run only when the selection has room to move in that
 * direction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json;
using System.Windows;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.App.Infrastructure.Bootstrapper;
using Helium.App.Infrastructure.Commands;
using Helium.App.Models.Helpers;
using Helium.App.Models.Types;
using Telerik.Windows.Controls;

namespace Helium.App.ViewModels
{
    public class SelectColumnsVm : ViewModelBase
    {
        public Action ScrollIntoViewAction { get; set; }
        /// <summary>
        /// Receives UniqueName values rather than items or positions, so the view can find the
        /// moved columns again at their new indices.
        /// </summary>
        public Action<IEnumerable<string>> ReselectAction { get; set; }

        private ObservableCollection<ColumnItem> _itemsSource;
        public ObservableCollection<ColumnItem> ItemsSource
        {
            get { return _itemsSource; }
            set
            {
                _itemsSource = value;
                OnPropertyChanged(nameof(ItemsSource));
            }
        }

        private static Abstractions.Interfaces.IImLog Log => ServiceLocator.Instance.Log;
        /// <summary>
        /// Set from the view; the move commands and their can-execute checks read it, while
        /// ToggleCommand uses SelectedItem only.
        /// </summary>
        public ObservableCollection<ColumnItem> SelectedItems { get; set; }
        public ColumnItem SelectedItem { get; set; }

        public RelayCommand ToggleCommand { get; }
        public RelayCommand MoveUpCommand { get; }
        public RelayCommand MoveDownCommand { get; }
        public RelayCommand SelectAllCommand { get; }
        public RelayCommand SelectNoneCommand { get; }

        public RelayCommand LoadCommand { get; }
        public RelayCommand SaveCommand { get; }

        public SelectColumnsVm()
        {
            // The can-execute lambdas recompute from the current selection each time the command
            // is queried.
            MoveUpCommand = new RelayCommand(MoveUpExecute, () => CanMoveUp);
            MoveDownCommand = new RelayCommand(MoveDownExecute, () => CanMoveDown);
            ToggleCommand = new RelayCommand(ToggleExecute);

            SelectAllCommand = new RelayCommand(_ =>
            {
                foreach (var item in ItemsSource)
                    item.Visible = true;
            });

            SelectNoneCommand = new RelayCommand(_ =>
            {
                foreach (var item in ItemsSource)
                    item.Visible = false;
            });

            LoadCommand = new RelayCommand(_ =>
            {
                if (GeneralToolHelpers.OpenFileDialogNew(out var path, TalrofenHelpers.AppRootFolder,
                        "", "Columns|*.col", ".col"))
                {
                    try
                    {
                        var json = File.ReadAllText(path);
                        var columns = JsonSerializer.Deserialize<List<ColumnItem>>(json);
                        // The loaded list replaces ItemsSource as a whole, and the setter's
                        // notification makes the view rebind. A file holding JSON null makes the
                        // collection constructor throw, which lands in the catch below.
                        ItemsSource = new ObservableCollection<ColumnItem>(columns);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Cannot load columns: " + ex.Message, ex, false);
                        MessageBoxWindow.ShowMessage("Unable to load columns.", "Error");
                    }
                }
            });

            SaveCommand = new RelayCommand(_ =>
            {
                if (GeneralToolHelpers.SaveFileDialogNew(out var path, TalrofenHelpers.AppRootFolder,
                        "", "Columns|*.col", ".col"))
                {
                    try
                    {
                        // The list is written in the same ColumnItem shape that LoadCommand reads
                        // back.
                        var json = JsonSerializer.Serialize(ItemsSource.ToList());
                        File.WriteAllText(path, json);
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Cannot save columns: " + ex.Message, ex, false);
                        MessageBoxWindow.ShowMessage("Unable to save columns.", "Error");
                    }
                }
            });
        }

        private void ToggleExecute(object param)
        {
            if (SelectedItem == null)
                return;
            SelectedItem.Visible = !SelectedItem.Visible;
        }

        private bool CanMoveUp
        {
            get
            {
                if (SelectedItems == null) return false;
                var indices = new List<int>();
                foreach (var item in SelectedItems)
                {
                    // An item missing from ItemsSource gives -1 here, which makes the minimum
                    // negative and refuses the move.
                    var idx = ItemsSource.IndexOf(item);
                    indices.Add(idx);
                }

                if (indices.Count == 0) return false;

                // Example: a selection at indices 3 and 0 gives a minimum of 0, so the block
                // already touches the top and cannot move up.
                return indices.Min() > 0;
            }
        }

        private bool CanMoveDown
        {
            get
            {
                if (SelectedItems == null) return false;
                var indices = new List<int>();
                foreach (var item in SelectedItems)
                {
                    var idx = ItemsSource.IndexOf(item);
                    indices.Add(idx);
                }

                if (indices.Count == 0) return false;

                // Example: with five items and a selection at 2 and 4, the maximum 4 is not below
                // 4, so moving down is refused.
                return indices.Max() < ItemsSource.Count - 1;
            }
        }

        private void MoveUpExecute(object param)
        {
            // Select is lazy, so these names are read only when ReselectAction enumerates them,
            // after the reordering.
            var uniqueNames = SelectedItems.Select(x => x.UniqueName);
            var indices = new List<int>();
            foreach (var item in SelectedItems)
            {
                var idx = ItemsSource.IndexOf(item);
                indices.Add(idx);
            }

            // Reordering is left to the collection's MoveUp extension, which receives the selected
            // items' current positions.
            ItemsSource.MoveUp(indices);
            ReselectAction(uniqueNames);
            ScrollIntoViewAction?.Invoke();
        }

        private void MoveDownExecute(object param)
        {
            var uniqueNames = SelectedItems.Select(x => x.UniqueName);
            var indices = new List<int>();
            foreach (var item in SelectedItems)
            {
                var idx = ItemsSource.IndexOf(item);
                indices.Add(idx);
            }

            ItemsSource.MoveDown(indices);
            ReselectAction?.Invoke(uniqueNames);
            ScrollIntoViewAction();
        }
    }
}
