/*
 * Lets the user choose which root music explorer nodes are shown, reorder them, and open a
 * customize dialog for one of them. The constructor takes the roots from the given
 * MusicExplorerViewModel and records each root's IsChecked in order, so IsChanged can tell whether
 * any checkbox differs from that snapshot. Up/down moves use the selected item's position in the
 * list. ApplyChanges turns the final order and check states into SortOrder and IsVisible, then
 * saves through the same facade.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Helium.App.Dialogs;
using Helium.App.Helpers;
using Helium.Models;
using Helium.Models.Types;
using Helium.App.Infrastructure.Commands;

namespace Helium.App.ViewModels
{
    public class MusicBrowserOptionsViewModel
    {
        private readonly MusicExplorerViewModel _facade;

        public bool IsDirty { get; set; }
        /// <summary>
        /// One entry per root, at the index that node held in AvailableNodes when the constructor
        /// ran.
        /// </summary>
        private List<bool> _originalStates = new List<bool>();
        public MusicBrowserOptionsViewModel(MusicExplorerViewModel facade)
        {
            _facade = facade;
            ToggleVisabilityCommand = new RelayCommand(SetVisibility);
            UpCommand = new RelayCommand(MoveUp, CanMoveUp);
            DownCommand = new RelayCommand(MoveDown, CanMoveDown);
            ApplyCommand = new RelayCommand(ApplyChanges);
            // Enabled only when a node is selected and that node reports itself customizable.
            CustomizeCommand = new RelayCommand(Customize, () =>
           {
               bool exists = SelectedItem != null;
               if (exists)
               {
                   return SelectedItem.IsCustomizable;
               }

               return false;
           });

            AvailableNodes = facade.Roots;
            foreach (MusicExplorerNode node in AvailableNodes)
                _originalStates.Add(node.IsChecked);
        }

        public bool IsChanged
        {
            get
            {
                // Each node's IsChecked is compared with the snapshot entry at the same index; the
                // first difference returns true.
                for (int i = 0; i < AvailableNodes.Count; i++)
                {
                    MusicExplorerNode node = AvailableNodes[i];
                    if (node.IsChecked != _originalStates[i])
                        return true;
                }

                return false;
            }
        }

        public MusicExplorerNode SelectedItem { get; set; }

        public ObservableCollection<MusicExplorerNode> AvailableNodes { get; set; }

        public RelayCommand AddCommand { get; set; }

        public RelayCommand ToggleVisabilityCommand { get; set; }

        public RelayCommand UpCommand { get; set; }

        public RelayCommand DownCommand { get; set; }

        public RelayCommand ApplyCommand { get; set; }

        public RelayCommand CustomizeCommand { get; set; }

        public NodeType SelectedNode { get; set; }

        private void MoveUp(object obj)
        {
            if (SelectedItem == null) return;
            int index = AvailableNodes.IndexOf(SelectedItem);
            // CanMoveUp keeps the index above 0, so the target index is never negative.
            AvailableNodes.Move(index, index - 1);
        }

        private bool CanMoveUp()
        {
            if (SelectedItem == null) return false;
            var index = AvailableNodes.IndexOf(SelectedItem);
            return index > 0;
        }

        private void MoveDown(object obj)
        {
            if (SelectedItem == null) return;
            int index = AvailableNodes.IndexOf(SelectedItem);
            AvailableNodes.Move(index, index + 1);
        }

        private bool CanMoveDown()
        {
            if (SelectedItem == null) return false;
            int index = AvailableNodes.IndexOf(SelectedItem);
            return index < AvailableNodes.Count - 1;
        }

        public void ApplyChanges(object obj)
        {
            for (int i = 0; i < AvailableNodes.Count; i++)
            {
                // Position becomes sort order: the third node in the list gets SortOrder 2.
                AvailableNodes[i].SortOrder = i;
                AvailableNodes[i].IsVisible = AvailableNodes[i].IsChecked;
            }

            // Sorting by the SortOrder just assigned keeps the list order; the roots are replaced
            // and then saved.
            _facade.Roots = AvailableNodes.OrderBy(n => n.SortOrder).ToObservableCollection();
            _facade.SaveNodes();
        }

        private void SetVisibility(object obj)
        {
            var node = (MusicExplorerNode)obj;
            if (node != null)
            {
                // Any toggle marks the options dirty, even one that restores the original state;
                // IsChanged is the comparison against the snapshot.
                IsDirty = true;
                node.IsChecked = !node.IsChecked;
            }
        }

        private void Customize(object obj)
        {
            // Returns without opening the dialog when this helper flag is false.
            if (!GeneralAppHelpers.ShowUpgradeVersionDialog) return;
            CustomizeMusicBrowserNodes dlg = new CustomizeMusicBrowserNodes(SelectedItem);
            dlg.ShowDialog();
            
            // Takes the dialog's own dirty flag, replacing whatever value this property held
            // before.
            IsDirty = dlg.IsDirty;

        }
    }
}
