/*
 * Edits the ordered list of node types that makes up one music explorer node's structure,
 * alongside a pool of types not yet used. The constructor fills both lists and removes
 * already-used types from the pool, so each type sits in only one list. Add and remove move a type
 * between the lists, and up/down reorder the chosen list by SelectedIndex. Applying compares the
 * node's old structure with the edited one to set ExpandLevel and NeedsRefresh, then stores the
 * new list on the node and closes the active window.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Helium.App.Helpers;
using Helium.Models;
using Helium.Models.Types;
using Telerik.Windows.Controls;
using System.Windows;
using Helium.App.Infrastructure.Commands;

namespace Helium.App.ViewModels
{
    public class CustomizeMusicBrowserNodesViewModel : ViewModelBase
    {
        /// <summary>
        /// The node being edited; its Structure is read at construction and replaced on apply.
        /// </summary>
        private readonly MusicExplorerNode _selectedNode;
        private int selectedIndex;

        public bool IsDirty { get; set; }
        public CustomizeMusicBrowserNodesViewModel(MusicExplorerNode node)
        {
            _selectedNode = node;
            AvailableNodes = MusicExplorerSettings.Instance.GetNodeTypes().ToObservableCollection();
            SelectedChildNodes = node.Structure.ToObservableCollection();

            // Types already in the structure are taken out of the pool; a type not found in the
            // pool is skipped.
            foreach (var item in SelectedChildNodes)
            {
                var index = AvailableNodes.IndexOf(item);
                if (index != -1) AvailableNodes.Remove(item);
            }

            AddCommand = new RelayCommand(AddChildNode, CanAddChildNode);
            RemoveCommand = new RelayCommand(RemoveChildNode, CanRemoveChildNode);
            UpCommand = new RelayCommand(MoveUp, CanMoveUp);
            DownCommand = new RelayCommand(MoveDown, CanMoveDown);
            ApplyCommand = new RelayCommand(ApplyChanges);

            // Cleared here so that only a difference found at apply time sets it again.
            _selectedNode.NeedsRefresh = false;
        }

        public ObservableCollection<NodeType> SelectedItems { get; set; }

        public ObservableCollection<NodeType> AvailableNodes { get; set; }

        public RelayCommand AddCommand { get; set; }

        public RelayCommand RemoveCommand { get; set; }

        public RelayCommand UpCommand { get; set; }

        public RelayCommand DownCommand { get; set; }

        public RelayCommand ApplyCommand { get; set; }

        public ObservableCollection<NodeType> SelectedChildNodes { get; set; }

        public NodeType SelectedNode { get; set; }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                selectedIndex = value;
                OnPropertyChanged(() => SelectedIndex);
            }
        }

        private void MoveUp(object obj)
        {
            // Runs only when CanMoveUp allowed it; with SelectedIndex 2 the item moves to 1, and
            // the index is lowered to 1 so the selection follows it.
            SelectedChildNodes.Move(SelectedIndex, SelectedIndex - 1);
            SelectedIndex--;
        }

        private bool CanMoveUp()
        {
            return SelectedIndex > 0;
        }

        private void MoveDown(object obj)
        {
            SelectedChildNodes.Move(SelectedIndex, SelectedIndex + 1);
            SelectedIndex++;
        }

        private bool CanMoveDown()
        {
            // With three items, indexes 0 and 1 can move down and index 2 cannot.
            return SelectedIndex < SelectedChildNodes.Count - 1;
        }

        public void ApplyChanges(object obj)
        {
            IsDirty = true;
            // Must run before the next line, because it compares the node's current Structure with
            // the edited list.
            updateSelectedNodeDetails();
            _selectedNode.Structure = SelectedChildNodes.ToList();
            // Closes whichever window is active, which is the dialog hosting this view model; if
            // no window is active, nothing is closed.
            Window dlg = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
            if (dlg != null) dlg.Close();
        }

        /// <summary>
        /// Marks the first level that differs. Old [A,B,C] and new [A,C] differ at index 1, which
        /// gives ExpandLevel 2. If one list matches the start of the other, the first index past
        /// the shorter one is marked. Two empty lists mark nothing.
        /// </summary>
        private void updateSelectedNodeDetails()
        {
            if (!SelectedChildNodes.Any() && !_selectedNode.Structure.Any()) return;

            for (int i = 0; i < Math.Max(_selectedNode.Structure.Count, SelectedChildNodes.Count); i++)
            {
                try
                {
                    // A position matches only when it exists in both lists and holds the same
                    // type; the first mismatch sets the two values below, and the return then ends
                    // the loop.
                    if (i < _selectedNode.Structure.Count && i < SelectedChildNodes.Count && _selectedNode.Structure[i] == SelectedChildNodes[i]) continue;
                    _selectedNode.ExpandLevel = i + 1;
                    _selectedNode.NeedsRefresh = true;
                }
                catch { }

                return;
            }
        }

        private void RemoveChildNode(object obj)
        {
            if (obj == null) return;
            var structure = (NodeType)obj;
            SelectedChildNodes.Remove(structure);
            AvailableNodes.Add(structure);
            // Re-sorting builds a new collection instance, so the property change is raised for
            // the view to bind to it.
            var list = AvailableNodes.ToList();
            AvailableNodes = list.OrderBy(i => i).ToObservableCollection();
            OnPropertyChanged(() => AvailableNodes);
        }

        private bool CanRemoveChildNode()
        {
            // Checks only that the chosen list is not empty; RemoveChildNode itself ignores a null
            // parameter.
            return SelectedChildNodes.Any();
        }

        private void AddChildNode(object obj)
        {

            if (obj == null) return;
            var structure = (NodeType)obj;
            // New types are appended at the end of the structure.
            SelectedChildNodes.Add(structure);
            AvailableNodes.Remove(structure);
       
        }

        private bool CanAddChildNode()
        {
            return AvailableNodes.Count > 0;
        }
    }
}
