using System.Collections.ObjectModel;
using System.Linq;
using Helium.App.Models.Types;
using Telerik.Windows.Controls;

namespace Helium.App.UserControls
{
    /// <summary>
    /// A tree node for a collection or a volume. Checking a node pushes the state down to its
    /// children and recomputes the parent from its children.
    /// </summary>
    public class CollectionViewModel : ViewModelBase
    {
        private readonly CollectionViewModel _parent;

        /// <summary>
        /// The parent is fixed at construction, and null marks a root. It must be set before
        /// children are added, or upward updates cannot reach it.
        /// </summary>
        public CollectionViewModel(CollectionViewModel parent)
        {
            _parent = parent;
        }

        #region Properties

        public CollectionItemType ItemType { get; set; }

        public int Id { set; get; }

        private string _name;

        public string Name
        {
            get => _name;
            set => _name = value;
        }

        private bool? _isChecked;
        private bool _reentrancyCheck;
        private ObservableCollection<CollectionViewModel> _subCategories;

        public bool? IsChecked
        {
            get => _isChecked;
            set
            {
                // _reentrancyCheck stops a parent's push-down from re-entering this node while the
                // node is still mid-update.
                if (_isChecked == value) return;
                // To prevent endless loop between the parent-child checkbox on the UI
                if (_reentrancyCheck) return;
                
                // Set a flag to ensure the event is raised only from the user action and not from the DetermineCheckState event
                _reentrancyCheck = true;
                _isChecked = value;
                // Children and the parent are updated before PropertyChanged is raised, so the UI
                // sees the tree already consistent.
                UpdateCheckState();
                OnPropertyChanged("IsChecked");
                _reentrancyCheck = false;
            }
        }

        public ObservableCollection<CollectionViewModel> SubCategories
        {
            get { return _subCategories ?? (_subCategories = new ObservableCollection<CollectionViewModel>()); }
        }

        #endregion

        #region Methods

        // Update the IsChecked value of the current category, its sub-categories and its parent recursively
        // For this to work, you need to ensure that the parent is assigned before populating the sub categories
        private void UpdateCheckState()
        {
            if (SubCategories.Count > 0)
                UpdateChildrenCheckState(); // Update downwards

            if (_parent != null)
            {
                var state = _parent.DetermineCheckState(); // Update upwards
                _parent.IsChecked = state;
            }
        }

        // When updating a category, update the state of its children recurscively
        private void UpdateChildrenCheckState()
        {
            foreach (var subCategory in SubCategories)
            {
                // An indeterminate (null) state is never pushed down, so the children keep their
                // own mixed states.
                if (IsChecked != null)
                    subCategory.IsChecked = IsChecked;
            }
        }

        // Check state of the current category and parent categories is determined by the check state of its children categories
        private bool? DetermineCheckState()
        {
            // With no children both counts are 0, so a node without children reports true here.
            if (SubCategories.Count(x => x.IsChecked == true) == SubCategories.Count)
                return true;

            if (SubCategories.Count(x => x.IsChecked == false) == SubCategories.Count)
                return false;

            // Else, return null if it is indeterminate
            return null;
        }

        #endregion
    }
}
